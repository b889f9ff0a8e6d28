// Part of the agsXMPP stand-in (see Jid.cs): vcard-temp (XEP-0054) and its photo.
using System;
using System.Drawing;
using System.IO;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.vcard
{
    public class Vcard : Element
    {
        public Vcard() : base("vCard", "vcard-temp")
        {
        }

        public Photo Photo
        {
            get { return SelectSingleElement("PHOTO") as Photo; }
        }
    }

    public class Photo : Element
    {
        public Photo() : base("PHOTO", "vcard-temp")
        {
        }

        public Image Image
        {
            get
            {
                Element binval = SelectSingleElement("BINVAL");
                if (binval == null || binval.Value == null)
                    return null;
                // Base64 or image data that cannot be read throws here rather than giving null.
                return new Bitmap(new MemoryStream(Convert.FromBase64String(binval.Value.Trim())));
            }
        }
    }
}
