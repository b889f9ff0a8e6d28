namespace ADAShared.Objects
{
    public class DragDropObject
    {
        // The object being dragged.
        public object Data;
    }
}
