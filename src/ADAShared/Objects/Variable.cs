/*
 * A named string setting whose value starts empty; subclasses may redefine Value.
 */
namespace ADAShared.Objects
{
    public class Variable
    {
        public string Name;
        private string value = "";

        public virtual string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
