/*
 * Keeps one XMPP client session for the signed-on user and reports each stage through
 * ConnectionStateChanged. Open stores the password and calls Connect, which builds a fresh
 * XmppClientConnection from the Address, Server and Port user settings. On sign-on it records the
 * bound JID, starts service discovery, and asks for the vCard and the roster; the roster reply
 * fills the shared contact list. When the stream closes after a successful sign-on and Reconnect
 * still holds, a pool thread waits five seconds and connects again. Requests for the ada service
 * go out as set IQs to Statics.ADAServer.
 */
using System.Collections.Generic;
using System.Threading;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.disco;
using agsXMPP.protocol.iq.vcard;
using agsXMPP.Xml.Dom;
using ADA.Settings;
using ADAShared.Objects;

namespace ADA.Connections
{
    public class Connection
    {
        /// <summary>
        /// Replaced by each Connect, so XMPP_OnClose can ignore closes raised by an earlier
        /// instance.
        /// </summary>
        public XmppClientConnection XMPP;
        /// <summary>
        /// Read from the Address setting before connecting, then replaced by the server-bound JID
        /// on sign-on.
        /// </summary>
        public Jid Address;
        /// <summary>
        /// Set by Open and cleared by Close; XMPP_OnClose and the delayed retry reconnect only
        /// while it holds.
        /// </summary>
        public bool Reconnect = false;
        /// <summary>
        /// Cleared on each Connect; Program forwards calls only while it holds.
        /// </summary>
        public bool ADAServiceAvailable = false;
        public ConnectState State = ConnectState.Disconnected;
        public event ConnectionStateHandler ConnectionStateChanged;
        private string password;
        /// <summary>
        /// Only Open clears it, so once any sign-on has succeeded, a later attempt that closes
        /// before signing on is still retried.
        /// </summary>
        private bool authenticated;
        /// <summary>
        /// Reset by each Connect; a refused password stops the retry loop.
        /// </summary>
        private bool authFailed;

        /// <summary>
        /// State is stored before the event is raised, so handlers that read State see the new
        /// value.
        /// </summary>
        public void SetConnectionState(object source, ConnectState state)
        {
            State = state;
            Statics.DebugOut("Connection state: " + state);
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(source, state);
            }
        }

        /// <summary>
        /// The password is kept so that retries in Connect can sign on again without asking for it.
        /// </summary>
        public void Open(string password)
        {
            this.password = password;
            Reconnect = true;
            authenticated = false;
            Connect();
        }

        private void Connect()
        {
            ADAServiceAvailable = false;
            authFailed = false;
            // Settings are read on every attempt, so edits to Address, Server or Port take effect
            // on the next reconnect.
            Address = new Jid(UserSettings.GetVariable("Address").Value);
            XMPP = new XmppClientConnection();
            XMPP.Server = Address.Server;
            XMPP.Username = Address.User;
            XMPP.Password = password;
            string server = UserSettings.GetVariable("Server").Value;
            // An empty Server setting becomes null, leaving the choice of host to the client
            // library rather than passing an empty host name.
            XMPP.ConnectServer = server == "" ? null : server;
            int port;
            // A missing or non-numeric Port, such as "" or "abc", falls back to 5222, the standard
            // XMPP client port.
            XMPP.Port = int.TryParse(UserSettings.GetVariable("Port").Value, out port) ? port : 5222;
            XMPP.OnLogin += new ObjectHandler(XMPP_OnLogin);
            XMPP.OnAuthError += new XmppElementHandler(XMPP_OnAuthError);
            XMPP.OnClose += new ObjectHandler(XMPP_OnClose);
            // Raised before Open, so listeners see Connecting before any login or close event
            // follows.
            SetConnectionState(this, ConnectState.Connecting);
            XMPP.Open();
        }

        /// <summary>
        /// Reconnect is cleared and the close handler removed first, so the close started here is
        /// not taken for a lost connection. The state becomes Disconnected even when no client
        /// exists.
        /// </summary>
        public void Close()
        {
            Reconnect = false;
            if (XMPP != null)
            {
                XMPP.OnClose -= new ObjectHandler(XMPP_OnClose);
                XMPP.Close();
            }
            SetConnectionState(this, ConnectState.Disconnected);
        }

        private void XMPP_OnLogin(object sender)
        {
            authenticated = true;
            // The server may bind a resource, so the JID after sign-on replaces the one taken from
            // settings.
            Address = XMPP.MyJID;
            SetConnectionState(this, ConnectState.Authenticated);

            ConnectionInitialize initialize = new ConnectionInitialize();
            new DiscoManager(XMPP).DisoverItems(new Jid(XMPP.Server), new IqCB(initialize.OnDiscoServerResult), null);

            // A request with no recipient is answered for the user's own account, so this fetches
            // the user's own vCard.
            Send(IqType.get, null, new Vcard(), new IqCB(ConnectionInitialize.VcardRetreived));
            Send(IqType.get, null, new Element("query", "jabber:iq:roster"), new IqCB(RosterRetrieved));
        }

        /// <summary>
        /// Replaces Statics.Data.Contacts wholesale with a map from each roster item's JID to its
        /// name, or to the JID itself when the item has no name. For example, jid "a@host" with no
        /// name maps to "a@host". A repeated JID keeps the last item, and an error reply or an
        /// empty query leaves the old list in place.
        /// </summary>
        private void RosterRetrieved(object sender, IQ iq, object data)
        {
            if (iq.Type != IqType.result || iq.Query == null)
            {
                return;
            }
            Dictionary<string, string> contacts = new Dictionary<string, string>();
            foreach (Element item in iq.Query.ChildNodes)
            {
                contacts[item.GetAttribute("jid")] = item.GetAttribute("name") ?? item.GetAttribute("jid");
            }
            Statics.Data.Contacts = contacts;
        }

        private void XMPP_OnAuthError(object sender, Element e)
        {
            authFailed = true;
            Statics.DebugOut("Authentication failed: " + e);
        }

        /// <summary>
        /// A lost connection is tried again while Reconnect holds; a refused password or a
        /// connection never signed on ends in Disconnected.
        /// </summary>
        private void XMPP_OnClose(object sender)
        {
            // Ignores a close from a connection that a later Connect has already replaced.
            if (sender != XMPP)
            {
                return;
            }
            if (!Reconnect || !authenticated || authFailed)
            {
                SetConnectionState(this, ConnectState.Disconnected);
                return;
            }
            SetConnectionState(this, ConnectState.Reconnecting);
            // The wait runs on a pool thread so the close callback returns at once. After five
            // seconds the retry is skipped if Close ran or another Connect replaced XMPP in the
            // meantime.
            ThreadPool.QueueUserWorkItem(delegate
            {
                Thread.Sleep(5000);
                if (Reconnect && sender == XMPP)
                {
                    Connect();
                }
            });
        }

        public void SendIq(IQ iq, IqCB cb, object data)
        {
            XMPP.Send(iq, cb, data);
        }

        /// <summary>
        /// Sends the variable to the ada service in its settings element.
        /// </summary>
        public void Update(Variable variable)
        {
            SettingsManager manager = new SettingsManager();
            // The constructor fills the element with every RemoteSettings variable; clearing them
            // first means only the variable passed in is sent.
            manager.ChildNodes.Clear();
            manager.Add(variable);
            SendToService(manager);
        }

        public void SendCallAction(Call call, CallAction action)
        {
            // The call's Id tells the service which call is meant, and action.Action says what to
            // do with it.
            Element element = new Element("callaction", "urn:ada:callaction");
            element.SetAttribute("action", action.Action);
            element.SetAttribute("call", call.Id);
            SendToService(element);
        }

        private void SendToService(Element payload)
        {
            Send(IqType.set, Statics.ADAServer, payload, new IqCB(ServiceResult));
        }

        /// <summary>
        /// Each IQ gets a fresh id so that its reply can be matched to cb. The sender is the JID
        /// bound at sign-on, so this needs a signed-on connection.
        /// </summary>
        private void Send(IqType type, Jid to, Element payload, IqCB cb)
        {
            IQ iq = new IQ(type, XMPP.MyJID, to);
            iq.GenerateId();
            iq.AddChild(payload);
            SendIq(iq, cb, null);
        }

        /// <summary>
        /// Only error replies are logged; successful results are ignored.
        /// </summary>
        private void ServiceResult(object sender, IQ iq, object data)
        {
            if (iq.Type == IqType.error)
            {
                Statics.DebugOut("ServiceResult", iq);
            }
        }

        /// <summary>
        /// The hash becomes the text of the photo element inside a vcard-temp:x:update presence,
        /// which announces the user's current avatar.
        /// </summary>
        public void SendMyPresence(string hash)
        {
            Element presence = new Element("presence", "jabber:client");
            Element update = new Element("x", "vcard-temp:x:update");
            Element photo = new Element("photo", null);
            photo.Value = hash;
            update.AddChild(photo);
            presence.AddChild(update);
            XMPP.Send(presence);
        }
    }
}
