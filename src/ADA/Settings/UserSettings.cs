/*
 * Holds the client's own settings as VariablePro entries under the "ADA" section of the global
 * settings file. Load rebuilds the list and reads each value from DataGlobal; SaveSettings writes
 * every value back under its SaveName and saves the file. Location groups the entries by settings
 * page, and only Server, Port, Context and Channel are marked user-editable.
 */
using System.Collections.Generic;
using ADAShared.Objects;

namespace ADA.Settings
{
    public static class UserSettings
    {
        public static List<VariablePro> Variables = new List<VariablePro>();

        public static void Load()
        {
            // Clearing first lets Load run again without duplicating entries. Values not yet saved
            // are replaced by the stored ones.
            Variables.Clear();
            Add("Address", "", false, Location.initialization, null);
            Add("Password", "", false, Location.initialization, null);
            Add("PasswordRemember", "", false, Location.initialization, null);
            Add("ConnectAuto", "", false, Location.initialization, null);
            Add("DeskbarLeft", "", false, Location.initialization, null);
            Add("DeskbarTop", "", false, Location.initialization, null);
            Add("LicenseFullName", "Full Name", false, Location.license, null);
            Add("LicenseCompany", "Company", false, Location.license, null);
            Add("LicenseKey", "License Key", false, Location.license, null);
            Add("Server", "Server", true, Location.servers, "The XMPP server to connect to; empty uses the address's domain.");
            Add("Port", "Port", true, Location.servers, "The XMPP client port; empty uses 5222.");
            Add("Context", "Context", true, Location.vars, "The PBX dial context.");
            Add("Channel", "Channel", true, Location.vars, "The PBX channel of your phone.");
        }

        private static void Add(string name, string displayName, bool editable, Location location, string toolTip)
        {
            VariablePro variable = new VariablePro();
            variable.Name = name;
            variable.SaveName = name;
            variable.DisplayName = displayName;
            variable.UserEditable = editable;
            variable.Location = location;
            variable.ToolTip = toolTip;
            // A setting that was never saved reads as "", which is what GetSetting returns for a
            // missing key.
            variable.Value = ADAShared.Statics.DataGlobal.GetSetting("ADA", name);
            Variables.Add(variable);
        }

        public static VariablePro GetVariable(string name)
        {
            // Names must match exactly; an unknown name gives null.
            return Variables.Find(v => v.Name == name);
        }

        public static void SaveSettings()
        {
            foreach (VariablePro variable in Variables)
            {
                // Value comes from the edit control while one is attached, so what is saved is
                // what the user entered there.
                ADAShared.Statics.DataGlobal.SetSetting("ADA", variable.SaveName, variable.Value);
            }
            ADAShared.Statics.DataGlobal.Save();
        }
    }
}
