/*
 * Starts the tray application. Start loads both settings files and the user settings, then creates
 * the shared connection, the forms and the tray icon, and Main runs the login form as the main
 * window. A left click on the tray opens the deskbar when signed on and the login form otherwise.
 * The tray menu opens the settings or license page, forwards calls through the ada service, or
 * exits. Closing the login form ends the program.
 */
using System;
using System.Windows.Forms;
using ADA.Connections;
using ADA.Library.Settings;
using ADA.Licensing;
using ADA.Settings;
using ADAShared;
using ADAShared.Objects;

namespace ADA
{
    public static class Program
    {
        public static NotifyIcon Tray;
        public static DeskbarForm Deskbar;

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Start();
            // A start by hand counts as the user's interaction.
            Statics.UserInteracted = true;
            Statics.Login.LoginPanel.InitSignOn();
            Application.Run(Statics.Login);
            // Hidden on exit so the icon does not linger in the notification area.
            Tray.Visible = false;
        }

        public static void Start()
        {
            ADAShared.Statics.DataGlobal = new DataSet("Settings.xml");
            ADAShared.Statics.Data = new DataSet("Data.xml");
            // UserSettings.Load reads its values from DataGlobal, so DataGlobal must be created
            // first.
            UserSettings.Load();
            ADAShared.Statics.Cryptography = new Cryptography();
            Statics.Licensing = new LicensingManager();
            Statics.Remote = new Connection();
            Statics.RemoteSettings = new RemoteSettings();
            Statics.Harness = new Harness();
            Statics.SettingsForm = new SettingsForm();
            Statics.SettingsForm.FormClosing += new FormClosingEventHandler(SettingsForm_FormClosing);
            Deskbar = new DeskbarForm();
            Statics.Login = new LoginForm();
            // Handles are made on this thread, so that connection events raised on the XMPP
            // thread are marshalled back to it.
            foreach (Form form in new Form[] { Statics.Harness, Statics.SettingsForm, Deskbar, Statics.Login })
            {
                IntPtr handle = form.Handle;
            }

            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Settings", null, new EventHandler(Settings_Click));
            menu.Items.Add("License", null, new EventHandler(License_Click));
            menu.Items.Add("Forward Calls", null, new EventHandler(ForwardCalls_Click));
            menu.Items.Add("Exit", null, new EventHandler(Exit_Click));
            Tray = new NotifyIcon();
            Tray.Icon = ADA.Library.Common.GetResourceIcon("ADA");
            Tray.Text = "ADA";
            Tray.ContextMenuStrip = menu;
            Tray.MouseClick += new MouseEventHandler(Tray_MouseClick);
            Tray.Visible = true;
        }

        static void Tray_MouseClick(object sender, MouseEventArgs e)
        {
            // Right clicks are left to the context menu.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (Statics.Remote.State == ConnectState.Authenticated)
            {
                Deskbar.Show();
            }
            else
            {
                Statics.Login.Show();
            }
        }

        /// <summary>
        /// Closing the settings window hides it, so the same instance is shown again.
        /// </summary>
        static void SettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Statics.SettingsForm.Hide();
            }
        }

        static void Settings_Click(object sender, EventArgs e)
        {
            Statics.SettingsForm.Show();
        }

        static void License_Click(object sender, EventArgs e)
        {
            // Picks the license page before the form is shown.
            Statics.SettingsForm.SelectLicense();
            Statics.SettingsForm.Show();
        }

        static void ForwardCalls_Click(object sender, EventArgs e)
        {
            ForwardBox box = new ForwardBox();
            // The destination is sent only when the ada service is available; otherwise the entry
            // is dropped. The dialog is disposed in both cases.
            if (box.ShowDialog() == DialogResult.OK && Statics.Remote.ADAServiceAvailable)
            {
                // This changes the shared Forward variable, so later full settings elements carry
                // the new value too.
                Variable forward = Statics.RemoteSettings.VariablesGet("Forward");
                forward.Value = box.ForwardDestination.Text;
                Statics.Remote.Update(forward);
            }
            box.Dispose();
        }

        static void Exit_Click(object sender, EventArgs e)
        {
            // Closes the forms and ends the message loop; Main then hides the tray icon.
            Application.Exit();
        }
    }
}
