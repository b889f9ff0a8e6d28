/*
 * The stages a Connection passes through and the handler told of each change.
 */
namespace ADA.Connections
{
    public enum ConnectState
    {
        Disconnected,
        Connecting,
        Authenticated,
        Reconnecting
    }

    public delegate void ConnectionStateHandler(object source, ConnectState state);
}
