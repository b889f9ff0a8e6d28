// Part of the agsXMPP stand-in (see Jid.cs): service discovery items (XEP-0030).
using System.Linq;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.disco
{
    public class DiscoItems : Element
    {
        public const string NS = "http://jabber.org/protocol/disco#items";

        public DiscoItems() : base("query", NS)
        {
        }

        public DiscoItem[] GetDiscoItems()
        {
            // Only children that Element.Read built as DiscoItem are counted, which needs an item
            // tag in the disco#items namespace.
            return ChildNodes.OfType<DiscoItem>().ToArray();
        }
    }

    public class DiscoItem : Element
    {
        public DiscoItem() : base("item", DiscoItems.NS)
        {
        }

        public Jid Jid
        {
            get { return GetAttribute("jid") == null ? null : new Jid(GetAttribute("jid")); }
        }
    }

    public class DiscoManager
    {
        XmppClientConnection connection;

        public DiscoManager(XmppClientConnection connection)
        {
            this.connection = connection;
        }

        public void DisoverItems(Jid to, IqCB cb, object data)
        {
            IQ iq = new IQ(IqType.get, connection.MyJID, to);
            iq.GenerateId();
            iq.AddChild(new DiscoItems());
            connection.Send(iq, cb, data);
        }
    }
}
