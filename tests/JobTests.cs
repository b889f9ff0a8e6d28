/*
 * Drives the running ADA client end to end with xUnit facts: the login panel, sign-on and
 * sign-off, remembered credentials, service discovery, vCard avatars, the desk bar, the settings
 * and licence windows, call forwarding, call parking, the hover panel and CRC-32. The facts share
 * process-wide objects such as Statics.Remote, Statics.Login, Program.Tray, Program.Deskbar and
 * the saved settings, so one fact sees whatever another left behind, and several of them set the
 * address back to alice@localhost before they end. They expect the accounts alice, bob and carol
 * on localhost and an ADA service answering as ada.localhost.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.disco;
using ADA.Connections;
using ADA.Interface;
using ADA.Settings;
using ADAShared;
using ADAShared.Objects;
using Xunit;

namespace ADA.Tests
{
    public class JobTests
    {
        public JobTests()
        {
            UI.Do(delegate { });
        }

        /// <summary>
        /// A new DataSet on Settings.xml is built at each call rather than reading Statics.Data, so
        /// the checks see the settings as that object loads them.
        /// </summary>
        static string Setting(string name)
        {
            return new DataSet("Settings.xml").GetSetting("ADA", name);
        }

        [Fact]
        public void StartShowsSavedAccountAndTray()
        {
            // Later facts click tray items by index, 0 for Settings, 1 for License and 2 for
            // Forward Calls, so they rely on this order.
            Assert.True(UI.Get(() => Statics.Login.Visible));
            Assert.Equal(new[] { "Settings", "License", "Forward Calls", "Exit" },
                UI.Get(() => Program.Tray.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
            Assert.True(Program.Tray.Visible);
            LoginPanel panel = UI.Get(() =>
            {
                // The saved values are set before the panel is built, with the password stored
                // encrypted, so the new LoginPanel is expected to fill its fields from them and
                // show the decrypted "secret".
                UserSettings.GetVariable("Address").Value = "alice@localhost";
                UserSettings.GetVariable("Password").Value = Statics.Cryptography.Encrypt("secret");
                UserSettings.GetVariable("PasswordRemember").Value = "yes";
                UserSettings.GetVariable("ConnectAuto").Value = "yes";
                return new LoginPanel();
            });
            Assert.Equal("alice@localhost", panel.Address.Text);
            Assert.Equal("secret", panel.Password.Text);
            Assert.True(panel.cbRemember.Checked && panel.cbAutoLogin.Checked && panel.cbAutoLogin.Enabled);
            // A two-letter address such as "ab" is expected to show as the placeholder
            // username@pbx, and with ConnectAuto "no" the auto-login box stays clear.
            UserSettings.GetVariable("Address").Value = "ab";
            UserSettings.GetVariable("ConnectAuto").Value = "no";
            panel = UI.Get(() => new LoginPanel());
            Assert.Equal("username@pbx", panel.Address.Text);
            Assert.False(panel.cbAutoLogin.Checked);
            // With a web address as the account, the password and remember boxes are expected to
            // be disabled.
            UserSettings.GetVariable("Address").Value = "https://pbx.example";
            panel = UI.Get(() => new LoginPanel());
            Assert.False(panel.Password.Enabled || panel.cbRemember.Enabled);
        }

        [Fact]
        public void SignOnChecksInputSavesAndAuthenticates()
        {
            UI.SignOff();
            // An empty address first and then an empty password are each expected to raise a
            // separate window titled ADA Login that is not the login form itself, and neither
            // attempt may leave the Disconnected state.
            UI.Do(() => UI.Login.Address.Text = "");
            UI.CloseModal(() => UI.Login.SignOn.PerformClick(), f => f.Text == "ADA Login" && f != Statics.Login);
            UI.Do(() => { UI.Login.Address.Text = "alice@localhost"; UI.Login.Password.Text = ""; });
            UI.CloseModal(() => UI.Login.SignOn.PerformClick(), f => f.Text == "ADA Login" && f != Statics.Login);
            Assert.Equal(ConnectState.Disconnected, Statics.Remote.State);

            // Each state change during sign-on is recorded, but only the first two are checked,
            // and they must be Connecting and then Authenticated.
            List<ConnectState> states = new List<ConnectState>();
            ConnectionStateHandler record = (source, state) => states.Add(state);
            Statics.Remote.ConnectionStateChanged += record;
            UI.SignOn("alice@localhost");
            Statics.Remote.ConnectionStateChanged -= record;
            Assert.Equal("Connecting,Authenticated", string.Join(",", states.Take(2)));
            Assert.Equal("Connected,\r\nAuthenticated.", UI.Get(() => UI.Login.Status.Text));
            // Sign-on saves the address, and it saves the password only in encrypted form: the
            // stored value decrypts to "secret" but does not contain it.
            Assert.Equal("alice@localhost", Setting("Address"));
            Assert.Equal("secret", new Cryptography().Decrypt(Setting("Password")));
            Assert.DoesNotContain("secret", Setting("Password"));

            UI.SignOff();
            // A wrong password is expected to end in Disconnected with the entry panel shown
            // again.
            UI.Do(() => { UI.Login.Password.Text = "wrong"; UI.Login.SignOn.PerformClick(); });
            Assert.True(UI.WaitFor(() => Statics.Remote.State == ConnectState.Disconnected && UI.Login.EntryPanel.Visible));

            // A web address is expected to reach Authenticated with the password field disabled;
            // the state is then forced back to Disconnected and the address restored, so later
            // facts start from alice@localhost.
            UI.Do(() => { UI.Login.Address.Text = "https://pbx.example"; UI.Login.SignOn.PerformClick(); });
            Assert.Equal(ConnectState.Authenticated, Statics.Remote.State);
            Assert.False(UI.Get(() => UI.Login.Password.Enabled));
            UI.Do(() => Statics.Remote.SetConnectionState(null, ConnectState.Disconnected));
            UI.Do(() => UI.Login.Address.Text = "alice@localhost");
        }

        [Fact]
        public void CancelStopsReconnectAndShowsEntry()
        {
            UI.SignOn("alice@localhost");
            // Pressing SignOff is expected to turn Reconnect off at once, then bring back the
            // entry panel and close the XMPP socket.
            UI.Do(() => UI.Login.SignOff.PerformClick());
            Assert.False(Statics.Remote.Reconnect);
            Assert.True(UI.WaitFor(() => Statics.Remote.State == ConnectState.Disconnected && UI.Login.EntryPanel.Visible && !UI.Login.StatusPanel.Visible));
            Assert.True(UI.WaitFor(() => !Statics.Remote.XMPP.ClientSocket.Connected));
        }

        [Fact]
        public void RememberAutoLoginAndAutoSignOn()
        {
            UI.SignOff();
            // Checking both boxes saves ConnectAuto "yes". Clearing remember then disables and
            // clears auto-login on screen but leaves the saved value at "yes", which is why
            // checking remember again brings the auto-login tick back.
            UI.Do(() => { UI.Login.cbRemember.Checked = true; UI.Login.cbAutoLogin.Checked = true; });
            Assert.Equal("yes", Setting("ConnectAuto"));
            UI.Do(() => UI.Login.cbRemember.Checked = false);
            Assert.False(UI.Get(() => UI.Login.cbAutoLogin.Enabled || UI.Login.cbAutoLogin.Checked));
            Assert.Equal("yes", Setting("ConnectAuto"));
            UI.Do(() => UI.Login.cbRemember.Checked = true);
            Assert.True(UI.Get(() => UI.Login.cbAutoLogin.Checked));

            // With the saved address, password and auto-login, InitSignOn is expected to connect
            // by itself.
            UI.Do(() => UI.Login.InitSignOn());
            Assert.True(UI.WaitFor(() => Statics.Remote.State == ConnectState.Authenticated));
            UI.SignOff();

            // Signing on with remember cleared is expected to store an empty password, which
            // decrypts to "", and PasswordRemember "no".
            UI.Do(() => { UI.Login.cbRemember.Checked = false; UI.Login.Password.Text = "secret"; UI.Login.SignOn.PerformClick(); });
            Assert.True(UI.WaitFor(() => Statics.Remote.State == ConnectState.Authenticated));
            Assert.Equal("", new Cryptography().Decrypt(Setting("Password")));
            Assert.Equal("no", Setting("PasswordRemember"));
            UI.SignOff();
            // With auto-login off and the placeholder address, InitSignOn must not connect; the
            // address is put back afterwards.
            UI.Do(() => { UI.Login.cbRemember.Checked = true; UI.Login.cbAutoLogin.Checked = false; UI.Login.Address.Text = "username@pbx"; UI.Login.InitSignOn(); });
            Assert.Equal(ConnectState.Disconnected, Statics.Remote.State);
            UI.Do(() => UI.Login.Address.Text = "alice@localhost");
        }

        [Fact]
        public void DiscoversTheAdaServiceAndItsErrorPath()
        {
            // A name unique to this run, the machine name plus a GUID, shows that the service
            // report was written for this client.
            string name = Environment.MachineName + "-" + Guid.NewGuid().ToString("N");
            Statics.RemoteSettings.VariablesGet("ClientName").Value = name;
            UI.SignOn("alice@localhost");
            Assert.True(UI.WaitFor(() => Statics.Remote.ADAServiceAvailable));
            Assert.Equal("ada.localhost", Statics.ADAServer.ToString());
            Assert.Contains("\"ClientName\": \"" + name + "\"", UI.Service());

            // A disco result from another server that lists no items is handed straight to
            // OnDiscoServerResult, and its error path is expected to log a harness line naming
            // ada.pbxvendor.example.
            IQ empty = new IQ(IqType.result, new Jid("elsewhere.example"), Statics.Remote.XMPP.MyJID);
            empty.AddChild(new DiscoItems());
            new ConnectionInitialize().OnDiscoServerResult(null, empty, null);
            Assert.True(UI.WaitFor(() => Statics.Harness.Lines.Items.Cast<string>().Any(l => l.StartsWith("OnDiscoServerResult: ") && l.Contains("ada.pbxvendor.example"))));
        }

        [Fact]
        public void OwnVcardSavesAvatarAndHash()
        {
            // alice is expected to end up with an avatar file and a stored hash equal to the hash
            // of the ADAIcon resource.
            string folder = DataSet.GetConfigurationFolder(Environment.SpecialFolder.ApplicationData);
            UI.SignOn("alice@localhost");
            string avatar = Path.Combine(folder, "Avatars", "alice@localhost.avatar");
            Assert.True(UI.WaitFor(() => Setting("alice@localhost/Avatar") != "" && File.Exists(avatar)));
            Assert.Equal(ADAShared.Common.HashFromImage(ADA.Library.Common.GetResourceImage("ADAIcon")), Setting("alice@localhost/Avatar"));

            // A 5 by 7 PNG with one red pixel gives bob a photo whose hash and size differ from
            // the icon's, so the checks below can pass only on the uploaded image.
            Bitmap photo = new Bitmap(5, 7);
            photo.SetPixel(2, 3, Color.Red);
            MemoryStream png = new MemoryStream();
            photo.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            UI.SignOn("bob@localhost");
            // bob publishes the photo with a vcard-temp set IQ; stored becomes true only when the
            // reply has type result.
            IQ set = new IQ(IqType.set, null, null);
            set.GenerateId();
            set.AddChild(UI.Element("vCard", "vcard-temp", UI.Element("PHOTO", "vcard-temp",
                UI.Element("TYPE", "vcard-temp", "image/png"), UI.Element("BINVAL", "vcard-temp", Convert.ToBase64String(png.ToArray())))));
            bool stored = false;
            Statics.Remote.SendIq(set, (s, iq, d) => stored = iq.Type == IqType.result, null);
            Assert.True(UI.WaitFor(() => stored));
            // Signing on again is expected to fetch that vCard, save the photo's hash and load the
            // avatar back at its 5 by 7 size.
            UI.SignOn("bob@localhost");
            Assert.True(UI.WaitFor(() => Setting("bob@localhost/Avatar") == ADAShared.Common.HashFromImage(photo)));
            Assert.Equal(new Size(5, 7), new DataSet("Data.xml").LoadAvatar("bob@localhost").Size);
        }

        [Fact]
        public void DeskbarShowsHidesMovesAndOpensHarness()
        {
            DeskbarForm bar = Program.Deskbar;
            UI.SignOn("alice@localhost");
            Assert.True(UI.WaitFor(() => bar.Visible));

            // The drag presses the mouse with the cursor 4 pixels inside the bar, moves it to
            // 104,54 from the start and releases, so the bar is expected to follow by 100 and 50
            // and save DeskbarLeft and DeskbarTop.
            Point start = UI.Get(() => bar.Location);
            UI.Do(() => Cursor.Position = new Point(start.X + 4, start.Y + 4));
            UI.Call(bar.searchBar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 4, 4, 0));
            UI.Do(() => Cursor.Position = new Point(start.X + 104, start.Y + 54));
            UI.Call(bar.searchBar, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 4, 4, 0));
            UI.Call(bar.searchBar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 4, 4, 0));
            Assert.Equal(new Point(start.X + 100, start.Y + 50), UI.Get(() => bar.Location));
            Assert.Equal((start.X + 100).ToString(), Setting("DeskbarLeft"));
            Assert.Equal((start.Y + 50).ToString(), Setting("DeskbarTop"));

            UI.Do(() => Cursor.Position = new Point(start.X + 104, start.Y + 54));
            UI.Call(bar.searchBar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 4, 4, 0));
            // A drag to -3000,-3000 is expected to leave the bar wholly inside the primary
            // screen's working area, and the saved left value must match where the bar stopped.
            UI.Do(() => Cursor.Position = new Point(-3000, -3000));
            UI.Call(bar.searchBar, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 4, 4, 0));
            UI.Call(bar.searchBar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 4, 4, 0));
            Assert.True(UI.Get(() => Screen.PrimaryScreen.WorkingArea.Contains(bar.Bounds)));
            Assert.Equal(UI.Get(() => bar.Left).ToString(), Setting("DeskbarLeft"));

            // Ctrl+Shift+H must leave the bar shown while Ctrl+H hides it. Double-click, the first
            // context menu item and Close are each expected to hide it too, and Close must not
            // dispose it.
            UI.Call(bar, "OnKeyUp", new KeyEventArgs(Keys.Control | Keys.Shift | Keys.H));
            Assert.True(UI.Get(() => bar.Visible));
            UI.Call(bar, "OnKeyUp", new KeyEventArgs(Keys.Control | Keys.H));
            Assert.False(UI.Get(() => bar.Visible));
            UI.Do(() => bar.Show());
            UI.Call(bar.searchBar, "OnDoubleClick", EventArgs.Empty);
            Assert.False(UI.Get(() => bar.Visible));
            UI.Do(() => bar.Show());
            UI.Call(bar.searchBar.ContextMenuStrip, "OnItemClicked", new ToolStripItemClickedEventArgs(bar.searchBar.ContextMenuStrip.Items[0]));
            Assert.False(UI.Get(() => bar.Visible));
            UI.Do(() => { bar.Show(); bar.Close(); });
            Assert.False(UI.Get(() => bar.Visible || bar.IsDisposed));

            // F12 is expected to open the harness with at least one logged line.
            UI.Call(bar, "OnKeyUp", new KeyEventArgs(Keys.F12));
            Assert.True(UI.Get(() => Statics.Harness.Visible && Statics.Harness.Lines.Items.Count > 0));
            UI.Do(() => Statics.Harness.Hide());

            UI.Do(() => bar.Show());
            UI.SignOff();
            Assert.False(UI.Get(() => bar.Visible));
        }

        [Fact]
        public void DeskbarSearchesTheRoster()
        {
            DeskbarForm bar = Program.Deskbar;
            UI.SignOn("alice@localhost");
            // alice's roster is expected to hold two contacts, Carol among them.
            Assert.True(UI.WaitFor(() => bar.Visible && Statics.Data.Contacts.Count == 2));
            // The search ignores case: "CAR" finds only Carol Cole, listed as her name followed by
            // her address in angle brackets, and the results box opens right below the bar.
            UI.Do(() => bar.searchBar.tbSearch.Text = "CAR");
            Assert.Equal(new[] { "Carol Cole <carol@localhost>" }, UI.Get(() => bar.searchBar.searchresults.Results.Items.Cast<string>().ToArray()));
            Assert.True(UI.Get(() => bar.searchBar.searchresults.Visible && bar.searchBar.searchresults.Top == bar.Bottom));
            UI.Do(() => bar.searchBar.tbSearch.Text = "@localhost");
            Assert.Equal(2, UI.Get(() => bar.searchBar.searchresults.Results.Items.Count));
            // Moving the bar 30 pixels is expected to move the results box with it.
            UI.Do(() => bar.Left += 30);
            Assert.Equal(UI.Get(() => bar.Left), UI.Get(() => bar.searchBar.searchresults.Left));
            // No form is active at this point; calling OnDeactivate is expected to hide the
            // results, and so is a search with no match.
            Assert.Null(UI.Get(() => Form.ActiveForm));
            UI.Call(bar, "OnDeactivate", EventArgs.Empty);
            Assert.True(UI.WaitFor(() => !bar.searchBar.searchresults.Visible));
            UI.Do(() => bar.searchBar.tbSearch.Text = "zzz");
            Assert.False(UI.Get(() => bar.searchBar.searchresults.Visible));
            UI.Do(() => bar.searchBar.tbSearch.Text = "");
        }

        /// <summary>
        /// Searches depth first, trying each child and then that child's own children before the
        /// next sibling; it returns the first match or null, and it never tests root itself.
        /// </summary>
        static Control Find(Control root, Func<Control, bool> match)
        {
            foreach (Control c in root.Controls)
            {
                if (match(c))
                    return c;
                Control found = Find(c, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void SettingsWindowEditsAndSaves()
        {
            Form settings = Statics.SettingsForm;
            // Tray item 0 opens the settings form, where the Context label is expected in red and
            // the Port label in dark blue, while Address has no edit control.
            UI.Do(() => Program.Tray.ContextMenuStrip.Items[0].PerformClick());
            Assert.True(UI.Get(() => settings.Visible));
            Assert.Equal(Color.Red, UI.Get(() => UserSettings.GetVariable("Context").LabelControl.ForeColor));
            Assert.Equal(Color.DarkBlue, UI.Get(() => UserSettings.GetVariable("Port").LabelControl.ForeColor));
            Assert.Null(UserSettings.GetVariable("Address").EditControl);
            // Save Settings is expected to hide the form without disposing it, so the same form
            // can be shown again below, and to write both values.
            UI.Do(() => { UserSettings.GetVariable("Port").EditControl.Text = "5222"; UserSettings.GetVariable("Context").EditControl.Text = "from-internal"; });
            UI.Do(() => ((Button)Find(settings, c => c.Text == "Save Settings")).PerformClick());
            Assert.False(UI.Get(() => settings.Visible || settings.IsDisposed));
            Assert.Equal("5222", Setting("Port"));
            Assert.Equal("from-internal", Setting("Context"));
            UI.SignOn("alice@localhost");

            UI.Do(() => settings.Show());
            // About shows a link label; a change to Reconnecting is then expected to hide the
            // settings form.
            UI.Do(() => ((Button)Find(settings, c => c.Text == "About")).PerformClick());
            Assert.True(UI.Get(() => Find(settings, c => c is LinkLabel).Visible));
            UI.Do(() => Statics.Remote.SetConnectionState(null, ConnectState.Reconnecting));
            Assert.True(UI.WaitFor(() => !settings.Visible));
            UI.SignOff();
        }

        [Fact]
        public void LicenceRefusesKeysAndSavesWithoutOne()
        {
            // The licensing provider refuses every key, so the client is expected to stay in
            // evaluation mode throughout.
            Assert.True(Statics.EvalMode);
            Assert.False(Statics.ProMode);
            Form settings = Statics.SettingsForm;
            UI.Do(() => Program.Tray.ContextMenuStrip.Items[1].PerformClick());
            VariablePro key = UserSettings.GetVariable("LicenseKey");
            Assert.True(UI.Get(() => settings.Visible && key.EditControl.Visible));
            // A refused key raises a "License invalid" window, clears the key field and its value,
            // keeps the form open and saves nothing, not even the full name.
            UI.Do(() => { UserSettings.GetVariable("LicenseFullName").EditControl.Text = "Alice"; key.EditControl.Text = "AAAA-BBBB-CCCC"; });
            UI.CloseModal(() => ((Button)Find(settings, c => c.Text == "Save Settings")).PerformClick(), f => f.Text == "License invalid");
            Assert.True(UI.WaitFor(() => key.EditControl.Text == "" && key.Value == "" && settings.Visible));
            Assert.Equal("", Setting("LicenseFullName"));
            Assert.False(Statics.ProMode);

            // Saving again with the key now empty is expected to close the form and save the name,
            // still without pro mode.
            UI.Do(() => ((Button)Find(settings, c => c.Text == "Save Settings")).PerformClick());
            Assert.False(UI.Get(() => settings.Visible));
            Assert.Equal("Alice", Setting("LicenseFullName"));
            Assert.False(Statics.ProMode);
        }

        [Fact]
        public void ForwardCallsSendsDestinationOnOkOnly()
        {
            UI.SignOn("carol@localhost");
            Assert.True(UI.WaitFor(() => Statics.Remote.ADAServiceAvailable));
            // Enter in the destination box is expected to send the forward; a GUID in the
            // destination shows that the service report reflects this request.
            ForwardBox box = (ForwardBox)UI.Modal(() => Program.Tray.ContextMenuStrip.Items[2].PerformClick(), f => f is ForwardBox);
            string destination = "sip:" + Guid.NewGuid().ToString("N") + "@pbx";
            UI.Do(() => box.ForwardDestination.Text = destination);
            UI.Call(box.ForwardDestination, "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.True(UI.WaitFor(() => UI.Service().Contains("\"Forward\": \"" + destination + "\"")));

            // Escape cancels: the box closes with DialogResult.Cancel, and after signing on again
            // the report must still lack sip:300@pbx.
            box = (ForwardBox)UI.Modal(() => Program.Tray.ContextMenuStrip.Items[2].PerformClick(), f => f is ForwardBox);
            UI.Do(() => box.ForwardDestination.Text = "sip:300@pbx");
            UI.Call(box, "OnKeyPress", new KeyPressEventArgs((char)27));
            Assert.True(UI.WaitFor(() => box.IsDisposed));
            Assert.Equal(DialogResult.Cancel, box.DialogResult);
            UI.SignOn("carol@localhost");
            Assert.DoesNotContain("sip:300@pbx", UI.Service());
        }

        [Fact]
        public void CallParkingTakesCallsAndParksThem()
        {
            UI.SignOn("alice@localhost");
            Assert.True(UI.WaitFor(() => Statics.Remote.ADAServiceAvailable));
            CallParking parking = UI.Get(() => new CallParking());
            DragEventArgs text = new DragEventArgs(new DataObject(new DragDropObject { Data = "text" }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            UI.Call(parking, "OnDragEnter", text);
            Assert.Equal(DragDropEffects.None, text.Effect);

            string id = "call-" + Guid.NewGuid().ToString("N");
            // A Call drag is accepted as Move and shows a background image; the drop clears it and
            // is expected to send the call id to the service.
            DataObject call = new DataObject(new DragDropObject { Data = new Call { Id = id } });
            DragEventArgs enter = new DragEventArgs(call, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            UI.Call(parking, "OnDragEnter", enter);
            Assert.Equal(DragDropEffects.Move, enter.Effect);
            Assert.NotNull(parking.BackgroundImage);
            UI.Call(parking, "OnDragDrop", new DragEventArgs(call, 0, 0, 0, DragDropEffects.All, DragDropEffects.Move));
            Assert.Null(parking.BackgroundImage);
            Assert.True(UI.WaitFor(() => UI.Service().Contains("\"call\": \"" + id + "\"")));
        }

        [Fact]
        public void HoverPanelTakesTheImageSize()
        {
            // The panel is expected to take the image's 120 by 45 size, keep that very bitmap as
            // its background and show at 75% opacity.
            HoverPanel panel = UI.Get(() => new HoverPanel());
            Bitmap image = new Bitmap(120, 45);
            UI.Do(() => { panel.SetImage(image); panel.Show(); });
            Assert.Equal(new Size(120, 45), UI.Get(() => panel.Size));
            Assert.Same(image, panel.BackgroundImage);
            Assert.Equal(0.75, panel.Opacity);
            UI.Do(() => panel.Close());
        }

        [Fact]
        public void Crc32OfAStreamAndItsCopy()
        {
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII digits 123456789.
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            Ionic.Utils.Zip.CRC32 crc = new Ionic.Utils.Zip.CRC32();
            Assert.Equal(0xCBF43926u, crc.GetCrc32(new MemoryStream(data)));
            Assert.Equal(9, crc.TotalBytesRead);

            // The 20000 bytes are i*7 cut to a byte (i = 37 gives 259, stored as 3), and they must
            // be copied unchanged while their CRC is taken.
            byte[] big = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();
            MemoryStream copy = new MemoryStream();
            uint whole = crc.GetCrc32AndCopy(new MemoryStream(big), copy);
            Assert.Equal(big, copy.ToArray());
            // TotalBytesRead is 20000, not 20009, so it counts only the latest call; an empty
            // stream gives a CRC of 0.
            Assert.Equal(20000, crc.TotalBytesRead);
            Assert.Equal(0x5917D438u, whole);
            Assert.Equal(0u, crc.GetCrc32(new MemoryStream()));
        }
    }
}
