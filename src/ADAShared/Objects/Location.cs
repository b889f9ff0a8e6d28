/*
 * Which settings page a user setting belongs to.
 */
namespace ADAShared.Objects
{
    public enum Location
    {
        initialization,
        servers,
        vars,
        license
    }
}
