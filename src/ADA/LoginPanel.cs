/*
 * A Windows Forms panel that collects a login address and password, saves them to user settings
 * and starts a connection through Statics.Remote. It holds two overlapping child panels: an entry
 * form and a status view with a Cancel button. Connection state events from Statics.Remote decide
 * which of the two is shown. StartSignOn is reached by the Sign On button, the Enter key or
 * InitSignOn. It validates the fields, saves the settings and then either opens the connection or,
 * for http(s) addresses, sets the state to Authenticated directly. The checkbox handlers keep
 * auto-login tied to remember-password and save the auto-login choice.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using agsXMPP;
using ADAShared;

namespace ADA
{
    public class LoginPanel : System.Windows.Forms.Panel
    {
        public System.Windows.Forms.CheckBox cbAutoLogin = new System.Windows.Forms.CheckBox();
        public System.Windows.Forms.CheckBox cbRemember = new System.Windows.Forms.CheckBox();
        public System.Windows.Forms.TextBox Address = new System.Windows.Forms.TextBox();
        public System.Windows.Forms.TextBox Password = new System.Windows.Forms.TextBox();
        public System.Windows.Forms.Label lAddress = new System.Windows.Forms.Label();
        public System.Windows.Forms.Label lPassword = new System.Windows.Forms.Label();
        public Glass.GlassButton SignOn = new Glass.GlassButton();
        public Glass.GlassButton SignOff = new Glass.GlassButton();
        public System.Windows.Forms.Panel EntryPanel = new System.Windows.Forms.Panel();
        public System.Windows.Forms.Panel StatusPanel = new System.Windows.Forms.Panel();
        public System.Windows.Forms.Label Status = new System.Windows.Forms.Label();
        ADA.Interface.FadePanel fpp = new ADA.Interface.FadePanel();
        public System.Windows.Forms.Panel Settings = new System.Windows.Forms.Panel();
        public System.Windows.Forms.Label lServer = new System.Windows.Forms.Label();
        public System.Windows.Forms.TextBox Server = new System.Windows.Forms.TextBox();
        public ToolTip OptionTip = new ToolTip();

        public LoginPanel()
        {
            // Double buffering reduces flicker while the two overlapping panels swap visibility.
            this.DoubleBuffered = true;
            this.Location = new System.Drawing.Point(4, 30);
            EntryPanel.Location = new System.Drawing.Point(0, 0);
            EntryPanel.Left = 0;
            // The width comes from this.Width at construction time; LoginPanel_Resize later sizes
            // both child panels to the whole LoginPanel.
            EntryPanel.Size = new System.Drawing.Size(this.Width, 200);
            EntryPanel.BackColor = System.Drawing.Color.White;
            EntryPanel.BackgroundImage = ADA.Library.Common.GetResourceImage("LoginBackground");
            this.Controls.Add(EntryPanel);

            // StatusPanel overlays EntryPanel exactly so that switching views does not move
            // anything.
            StatusPanel.Bounds = EntryPanel.Bounds;
            StatusPanel.BackColor = System.Drawing.Color.White;
            this.Controls.Add(StatusPanel);

            Status.Font = new Font("Verdana", 8, FontStyle.Regular);
            Status.Location = new System.Drawing.Point(16, 20);
            // The status label's width is fixed here from the construction-time width and is not
            // changed by LoginPanel_Resize.
            Status.Width = this.Width - 40;
            Status.Height = 100;
            Status.Text = "Connecting...";
            StatusPanel.Controls.Add(Status);

            lAddress.Location = new System.Drawing.Point(8, 75);
            lAddress.Text = "Username";
            lAddress.BackColor = System.Drawing.Color.Transparent;
            lAddress.AutoSize = true;
            EntryPanel.Controls.Add(lAddress);

            Address.Location = lAddress.Location;
            // The label sits at (8,75), so Address lands at top 92 with left 11, slightly inset
            // from the label.
            Address.Top += 17;
            Address.Left = 11;
            Address.Width = 145;
            // Attached first, so that a saved http(s) address disables the password options too.
            Address.TextChanged += new EventHandler(Address_TextChanged);
            // A saved address of two characters or fewer is replaced by the placeholder, for
            // example a saved "ab" shows "username@pbx". InitSignOn treats the placeholder as no
            // address.
            Address.Text = ADA.Settings.UserSettings.GetVariable("Address").Value.Length > 2 ? ADA.Settings.UserSettings.GetVariable("Address").Value : "username@pbx";
            EntryPanel.Controls.Add(Address);
            Address.BringToFront();
            OptionTip.SetToolTip(Address,
                @"This is the account you would like to login with. It should
be in the form of manageruser@hostname.com.");

            lPassword.Location = Address.Location;
            // Each label sits 30 below the previous field and each field 17 below its label:
            // lPassword is at top 122 and Password at top 139.
            lPassword.Top += 30;
            lPassword.Left = lAddress.Left;
            lPassword.BackColor = System.Drawing.Color.Transparent;
            lPassword.Text = "Password";
            lPassword.AutoSize = true;
            EntryPanel.Controls.Add(lPassword);

            Password.Location = lPassword.Location;
            Password.Left = Address.Left;
            Password.Top += 17;
            Password.Size = Address.Size;
            Password.PasswordChar = '*';
            // The field is filled from the stored encrypted setting each time the panel is built;
            // StartSignOn decides what gets stored there.
            Password.Text = Statics.Cryptography.Decrypt(ADA.Settings.UserSettings.GetVariable("Password").Value);
            EntryPanel.Controls.Add(Password);
            Password.BringToFront();
            OptionTip.SetToolTip(Password,
                "This is the password for the account you are attempting to login with.");

            cbRemember.AutoSize = true;
            cbRemember.BackColor = System.Drawing.Color.Transparent;
            cbRemember.Location = Password.Location;
            cbRemember.Text = "Remember Password";
            cbRemember.Top += 30;
            cbRemember.Width = 145;
            cbRemember.Checked = ADA.Settings.UserSettings.GetVariable("PasswordRemember").Value == "yes";
            // The handler is attached after Checked is loaded, so restoring the saved state does
            // not run cbRemember_CheckedChanged.
            cbRemember.CheckedChanged += new EventHandler(cbRemember_CheckedChanged);
            EntryPanel.Controls.Add(cbRemember);

            cbAutoLogin.AutoSize = true;
            cbAutoLogin.BackColor = System.Drawing.Color.Transparent;
            cbAutoLogin.Location = cbRemember.Location;
            cbAutoLogin.Text = "Automatically Login";
            cbAutoLogin.Top += 23;
            cbAutoLogin.Width = 145;
            cbAutoLogin.Checked = ADA.Settings.UserSettings.GetVariable("ConnectAuto").Value == "yes";
            // Auto-login can only be changed while remember-password is checked.
            cbAutoLogin.Enabled = cbRemember.Checked;
            // Attaching after loading Checked keeps construction from writing ConnectAuto back to
            // settings.
            cbAutoLogin.CheckedChanged += new EventHandler(cbAutoLogin_CheckedChanged);
            EntryPanel.Controls.Add(cbAutoLogin);

            this.fpp.Location = new System.Drawing.Point(10, 220);
            this.fpp.Size = new System.Drawing.Size(145, 25);
            SignOn.Text = "Sign On";
            SignOn.Size = new System.Drawing.Size(147, 25);

            SignOn.BackColor = System.Drawing.Color.Black;
            SignOn.ShineColor = System.Drawing.Color.Black;
            // EntryPanel starts only 200 tall, so a button at top 220 shows up once
            // LoginPanel_Resize has enlarged the panels.
            SignOn.Location = new System.Drawing.Point(10, 220);
            SignOn.Click += new System.EventHandler(this.SignOn_Click);
            EntryPanel.Controls.Add(SignOn);

            SignOff.Text = "Cancel";
            SignOff.BackColor = SignOn.BackColor;
            // Cancel takes SignOn's bounds but sits on StatusPanel, so it appears in the same spot
            // when the view switches.
            SignOff.Bounds = SignOn.Bounds;
            SignOff.Click += new System.EventHandler(this.SignOff_Click);
            StatusPanel.Controls.Add(SignOff);

            this.ParentChanged += new System.EventHandler(this.LoginPanel_ParentChanged);
            this.Resize += new System.EventHandler(this.LoginPanel_Resize);
            // The event can arrive off the UI thread; the handler marshals itself back before
            // touching controls.
            Statics.Remote.ConnectionStateChanged += new ADA.Connections.ConnectionStateHandler(this.Remote_ConnectionStateChanged);
        }

        private void Remote_ConnectionStateChanged(object source, ADA.Connections.ConnectState state)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once. The re-entry passes a null
                // source and then runs the switch on the UI thread.
                this.BeginInvoke((MethodInvoker)delegate
                {
                    Remote_ConnectionStateChanged(null, state);
                });
                return;
            }

            // EntryPanel holds the entry form and StatusPanel holds the status and Cancel button.
            // They share bounds, and exactly one is shown at a time. Authenticated leaves the
            // visibility as it is.
            switch (state)
            {
                case ADA.Connections.ConnectState.Authenticated:
                    Status.Text = "Connected,\r\nAuthenticated.";
                    break;
                case ADA.Connections.ConnectState.Connecting:
                    Status.Text = "Connecting...";
                    EntryPanel.Visible = false;
                    StatusPanel.Visible = true;
                    break;
                case ADA.Connections.ConnectState.Disconnected:
                    Status.Text = "Disconnected...";
                    SignOn.Text = "Sign On";
                    EntryPanel.Visible = true;
                    StatusPanel.Visible = false;
                    break;
                case ADA.Connections.ConnectState.Reconnecting:
                    Status.Text = "Reconnecting...";
                    EntryPanel.Visible = false;
                    StatusPanel.Visible = true;
                    break;
                // Any other state leaves both the text and the panel visibility unchanged.
                default:
                    break;
            }
        }

        private void Address_TextChanged(object sender, EventArgs e)
        {
            // Assigning the trimmed text raises TextChanged again only if trimming changed it. The
            // second pass finds nothing to trim, so this recursion stops after one level.
            Address.Text = Address.Text.Trim();
            if (Address.Text.StartsWith("http://") || Address.Text.StartsWith("https://"))
            {
                lPassword.Enabled = false;
                Password.Enabled = false;
                // cbAutoLogin is left as it is here; only the password controls and
                // remember-password are disabled.
                cbRemember.Enabled = false;
                return;
            }

            lPassword.Enabled = true;
            Password.Enabled = true;
            cbRemember.Enabled = true;
        }

        private void LoginPanel_Resize(object sender, EventArgs e)
        {
            // Giving both panels the full size keeps them stacked exactly on top of each other.
            EntryPanel.Size = this.Size;
            StatusPanel.Size = this.Size;
        }

        void LoginPanel_ParentChanged(object sender, System.EventArgs e)
        {
            // The key hook goes on the grandparent, and the cast throws if that grandparent is not
            // a Form.
            if (Parent != null && Parent.Parent != null)
            {
                Form frm = (Form)this.Parent.Parent;
                frm.KeyPreview = true;
                frm.KeyPress += new KeyPressEventHandler(form_KeyPress);
            }
        }

        void form_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Key 13 is Enter and 27 is Escape. Enter signs on from the entry view and cancels
            // from the status view, while Escape only cancels. Setting Handled stops the focused
            // control from also getting the key.
            if (this.Visible && e.KeyChar == 13)
            {
                if (EntryPanel.Visible)
                {
                    StartSignOn();
                }
                else if (StatusPanel.Visible)
                {
                    SignOff_Click(null, EventArgs.Empty);
                }
                e.Handled = true;
            }
            else if(this.Visible && e.KeyChar == 27 && StatusPanel.Visible)
            {
                SignOff_Click(null, EventArgs.Empty);
                e.Handled = true;
            }
        }

        void cbRemember_CheckedChanged(object sender, EventArgs e)
        {
            // The auto-login handler is detached during these programmatic changes, so unchecking
            // remember does not overwrite the saved ConnectAuto preference. Re-checking remember
            // restores that saved value. The handler is reattached at the end.
            this.cbAutoLogin.CheckedChanged -= new EventHandler(cbAutoLogin_CheckedChanged);
            this.cbAutoLogin.Enabled = this.cbRemember.Checked;
            if (this.cbRemember.Checked)
            {
                this.cbAutoLogin.Checked = ADA.Settings.UserSettings.GetVariable("ConnectAuto").Value == "yes";
            }
            else
            {
                this.cbAutoLogin.Checked = false;
            }
            this.cbAutoLogin.CheckedChanged += new EventHandler(cbAutoLogin_CheckedChanged);
        }

        void cbAutoLogin_CheckedChanged(object sender, EventArgs e)
        {
            // Each user toggle is saved immediately, independent of signing on.
            var connectAuto = ADA.Settings.UserSettings.GetVariable("ConnectAuto");
            connectAuto.Value = this.cbAutoLogin.Checked ? "yes" : "no";
            connectAuto.SaveChanges();
        }

        public void InitSignOn ()
        {
            // The login window is only brought forward when the user has interacted; an automatic
            // start stays in the background.
            if (Statics.UserInteracted) Statics.Login.Show();
            if (cbAutoLogin.Checked)
            {
                // Auto sign-on is skipped when the address is empty or still the placeholder.
                if ((this.Address.Text == "") || (this.Address.Text == "username@pbx"))
                {
                    return;
                }
                this.StartSignOn();
            }
        }

        private void SignOn_Click(object sender, System.EventArgs e)
        {
            Statics.DebugOut("SignOn_Click: Clicked, starting sign on...");
            this.StartSignOn();
        }

        public void StartSignOn()
        {
            // Without user interaction, failed validation returns silently instead of showing a
            // message box.
            if (this.Address.Text == "")
            {
                if (Statics.UserInteracted)
                {
                    MessageBox.Show("Please enter your username.", "ADA Login");
                    this.Address.Select();
                }
                return;
            }

            // A password is required only while the field is enabled, that is, when the address is
            // not http(s).
            if (Password.Enabled && this.Password.Text == "")
            {
                if (Statics.UserInteracted)
                {
                    MessageBox.Show("Please enter your password.", "ADA Login");
                    this.Password.Select();
                }
                return;
            }

            Statics.DebugOut("StartSignOn: Loading vars...");
            // All settings are saved before the connection attempt, so they persist even if the
            // connection later fails.
            var connectAuto = ADA.Settings.UserSettings.GetVariable("ConnectAuto");
            connectAuto.Value = this.cbAutoLogin.Checked ? "yes" : "no";
            connectAuto.SaveChanges();

            var address = ADA.Settings.UserSettings.GetVariable("Address");
            address.Value = this.Address.Text;
            address.SaveChanges();

            if (Password.Enabled)
            {
                var password = ADA.Settings.UserSettings.GetVariable("Password");
                // When remember is off, the encrypted form of an empty string replaces any earlier
                // stored password.
                password.Value = this.cbRemember.Checked ? Statics.Cryptography.Encrypt(this.Password.Text) : Statics.Cryptography.Encrypt("");
                password.SaveChanges();
                var passwordRemember = ADA.Settings.UserSettings.GetVariable("PasswordRemember");
                passwordRemember.Value = this.cbRemember.Checked ? "yes" : "no";
                passwordRemember.SaveChanges();
                Statics.DebugOut("About to swap panels and connect....");
                // Open receives the plain password from the field; the panel switching that
                // follows is driven by the state events.
                Statics.Remote.Open(this.Password.Text);
            }
            else 
            {
                // For http(s) addresses, Open is never called; the state is set straight to
                // Authenticated with this panel as the source.
                Statics.Remote.SetConnectionState(this, ADA.Connections.ConnectState.Authenticated);
            }
        }

        private void SignOff_Click(object sender, System.EventArgs e)
        {
            // Reconnect is set false before Close is called. The Cancel button, and Enter or
            // Escape in the status view, all end up here.
            Statics.Remote.Reconnect = false;
            Statics.Remote.Close();
        }
    }
}
