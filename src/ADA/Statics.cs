/*
 * Shared state for the ADA client. It extends the shared statics with the connection, the remote
 * settings, the forms and the licensing manager, and adds the debug and error output helpers.
 */
using System;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;
using ADA.Connections;
using ADA.Library.Settings;
using ADA.Licensing;

namespace ADA
{
    public class Statics : ADAShared.Statics
    {
        public static Connection Remote;
        public static RemoteSettings RemoteSettings;
        // Neither the home server nor ada.pbxvendor.example until the service is discovered.
        public static Jid ADAServer = new Jid("ada");
        public static Harness Harness;
        public static LoginForm Login;
        public static SettingsForm SettingsForm;
        public static LicensingManager Licensing;
        public static bool UserInteracted = false;
        public static string Version = "ADA Demo " + Application.ProductVersion;

        /// <summary>
        /// Writes to the console and, once Program.Start has created the harness, to its list as
        /// well. Harness.Add handles calls from other threads.
        /// </summary>
        public static void DebugOut(string text)
        {
            Console.WriteLine(text);
            if (Harness != null)
            {
                Harness.Add(text);
            }
        }

        public static void DebugOut(string text, IQ iq)
        {
            // The IQ is appended through its ToString.
            DebugOut(text + " " + iq);
        }

        public static void ShowError(string title, string text)
        {
            MessageBox.Show(text, title);
        }
    }
}
