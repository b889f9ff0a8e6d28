/*
 * Keeps string settings keyed "section/name" in an XML file in the user's ADA application-data
 * folder, alongside an in-memory contact list. The constructor loads the file if it exists.
 * GetSetting and SetSetting read and change the map, and Save writes the whole map back. Avatars
 * are read from the Avatars subfolder, which GetConfigurationFolder creates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ADAShared
{
    public class DataSet
    {
        private string file;
        private Dictionary<string, string> settings = new Dictionary<string, string>();
        // The signed-on user's contacts: bare JID to name.
        public Dictionary<string, string> Contacts = new Dictionary<string, string>();

        public DataSet(string fileName)
        {
            file = Path.Combine(GetConfigurationFolder(Environment.SpecialFolder.ApplicationData), fileName);
            if (File.Exists(file))
            {
                foreach (XElement setting in XElement.Load(file).Elements("setting"))
                {
                    // Each setting element's text becomes the value for its name attribute; a
                    // repeated name keeps the last value.
                    settings[(string)setting.Attribute("name")] = setting.Value;
                }
            }
        }

        public static string GetConfigurationFolder(Environment.SpecialFolder folder)
        {
            string path = Path.Combine(Environment.GetFolderPath(folder), "ADA");
            // Creating Avatars also creates the ADA folder, and does nothing when both already
            // exist.
            Directory.CreateDirectory(Path.Combine(path, "Avatars"));
            return path;
        }

        public string GetSetting(string section, string name)
        {
            string value;
            // For example, GetSetting("ADA", "Port") reads the key "ADA/Port"; a missing key gives
            // "".
            return settings.TryGetValue(section + "/" + name, out value) ? value : "";
        }

        public void SetSetting(string section, string name, string value)
        {
            lock (settings)
            {
                settings[section + "/" + name] = value;
            }
        }

        public void Save()
        {
            lock (settings)
            {
                new XElement("settings", settings.Select(s => new XElement("setting", new XAttribute("name", s.Key), s.Value))).Save(file);
            }
        }

        public Image LoadAvatar(string bareJid)
        {
            string avatar = Path.Combine(GetConfigurationFolder(Environment.SpecialFolder.ApplicationData), "Avatars", bareJid + ".avatar");
            if (!File.Exists(avatar))
            {
                return null;
            }
            // The file is read into memory first, so the bitmap does not keep the avatar file
            // open.
            return new Bitmap(new MemoryStream(File.ReadAllBytes(avatar)));
        }
    }
}
