// Part of the agsXMPP stand-in (see Jid.cs): an XML element, and the typed stanzas it parses to.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.disco;
using agsXMPP.protocol.iq.vcard;

namespace agsXMPP.Xml.Dom
{
    public class Element
    {
        public string TagName;
        public string Namespace;
        public string Value;
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public List<Element> ChildNodes = new List<Element>();

        public Element(string tagName, string ns)
        {
            TagName = tagName;
            Namespace = ns;
        }

        public void AddChild(Element e)
        {
            ChildNodes.Add(e);
        }

        public string GetAttribute(string name)
        {
            string value;
            return Attributes.TryGetValue(name, out value) ? value : null;
        }

        public void SetAttribute(string name, string value)
        {
            if (value == null)
                Attributes.Remove(name);
            else
                Attributes[name] = value;
        }

        public Element SelectSingleElement(string tagName)
        {
            return ChildNodes.Find(e => e.TagName == tagName);
        }

        XElement ToXml(string parentNs)
        {
            // An element whose Namespace is null takes its parent's, so a child built with null
            // gets no xmlns of its own when written.
            string ns = Namespace ?? parentNs;
            XElement x = new XElement(XName.Get(TagName, ns), Attributes.Select(a => new XAttribute(a.Key, a.Value)));
            if (Value != null)
                x.Add(Value);
            foreach (Element child in ChildNodes)
                x.Add(child.ToXml(ns));
            return x;
        }

        public override string ToString()
        {
            return ToXml("jabber:client").ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Only these tag and namespace pairs become typed objects, and "iq" does so in any
        /// namespace; everything else stays a plain Element, so a cast such as "as IQ" on it gives
        /// null.
        /// </summary>
        static Element Create(string tagName, string ns)
        {
            if (tagName == "iq")
                return new IQ();
            if (ns == DiscoItems.NS)
                return tagName == "query" ? new DiscoItems() : tagName == "item" ? new DiscoItem() : new Element(tagName, ns);
            if (ns == "vcard-temp")
                return tagName == "vCard" ? new Vcard() : tagName == "PHOTO" ? new Photo() : new Element(tagName, ns);
            return new Element(tagName, ns);
        }

        /// <summary>
        /// Reads the next whole element at the reader's depth and stops on its end tag, so a
        /// network stream is not read past it. Returns null at the end of the stream.
        /// </summary>
        public static Element Read(XmlReader reader)
        {
            Stack<Element> open = new Stack<Element>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        Element e = Create(reader.LocalName, reader.NamespaceURI);
                        bool empty = reader.IsEmptyElement;
                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Prefix != "xmlns" && reader.Name != "xmlns")
                                e.Attributes[reader.LocalName] = reader.Value;
                        }
                        if (open.Count > 0)
                            open.Peek().AddChild(e);
                        if (!empty)
                            open.Push(e);
                        else if (open.Count == 0)
                            return e;
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        if (open.Count > 0)
                            open.Peek().Value += reader.Value;
                        break;
                    case XmlNodeType.EndElement:
                        // An end tag that closes no element opened here, such as the server's
                        // closing stream tag, makes Read give null, as at the end of input.
                        if (open.Count == 0)
                            return null;
                        Element done = open.Pop();
                        if (open.Count == 0)
                            return done;
                        break;
                }
            }
            return null;
        }
    }
}
