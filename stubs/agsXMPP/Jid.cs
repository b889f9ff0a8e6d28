// Stand-in for agsXMPP, an XMPP client library that NuGet does not serve: a small working client
// written from ADA's calls (stream, SASL PLAIN, bind, session, IQ callbacks, presence).
namespace agsXMPP
{
    public delegate void IqCB(object sender, protocol.client.IQ iq, object data);
    public delegate void ObjectHandler(object sender);
    public delegate void XmppElementHandler(object sender, Xml.Dom.Element e);

    public class Jid
    {
        public string User;
        public string Server;
        public string Resource;

        public Jid(string jid)
        {
            int slash = jid.IndexOf('/');
            if (slash >= 0)
            {
                Resource = jid.Substring(slash + 1);
                jid = jid.Substring(0, slash);
            }
            int at = jid.IndexOf('@');
            if (at >= 0)
            {
                User = jid.Substring(0, at);
                jid = jid.Substring(at + 1);
            }
            Server = jid;
        }

        public string Bare
        {
            get { return User == null ? Server : User + "@" + Server; }
        }

        public override string ToString()
        {
            return Resource == null ? Bare : Bare + "/" + Resource;
        }
    }
}
