namespace ADAShared.Objects
{
    public class Call
    {
        // The id the ada service knows the call by.
        public string Id;
    }
}
