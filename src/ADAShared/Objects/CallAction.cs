/*
 * The action to take on a call, sent to the ada service together with the call's id.
 */
namespace ADAShared.Objects
{
    public class CallAction
    {
        public string Action;
    }
}
