// Part of the agsXMPP stand-in (see Jid.cs): the IQ stanza.
using System;
using System.Threading;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.client
{
    public enum IqType
    {
        get,
        set,
        result,
        error
    }

    public class IQ : Element
    {
        static int lastId;

        public IQ() : base("iq", "jabber:client")
        {
        }

        public IQ(IqType type, Jid from, Jid to) : this()
        {
            Type = type;
            From = from;
            To = to;
        }

        public IqType Type
        {
            get { return (IqType)Enum.Parse(typeof(IqType), GetAttribute("type")); }
            set { SetAttribute("type", value.ToString()); }
        }

        public Jid From
        {
            get { return GetAttribute("from") == null ? null : new Jid(GetAttribute("from")); }
            set { SetAttribute("from", value == null ? null : value.ToString()); }
        }

        public Jid To
        {
            get { return GetAttribute("to") == null ? null : new Jid(GetAttribute("to")); }
            set { SetAttribute("to", value == null ? null : value.ToString()); }
        }

        public string Id
        {
            get { return GetAttribute("id"); }
        }

        public Element Query
        {
            get { return SelectSingleElement("query"); }
        }

        public iq.vcard.Vcard Vcard
        {
            get { return SelectSingleElement("vCard") as iq.vcard.Vcard; }
        }

        public void GenerateId()
        {
            // Every IQ in the process draws its id from one counter that is raised atomically, so
            // requests sent from different threads still get distinct ids for reply matching.
            SetAttribute("id", "ada_" + Interlocked.Increment(ref lastId));
        }
    }
}
