/*
 * Shows a small, always-on-top bar that hosts a SearchBar in compact mode, placed from the saved
 * DeskbarLeft and DeskbarTop settings, and writes its position back whenever its bounds change.
 * The remote connection state, the context menu, Ctrl+H, a double-click and the close button all
 * show or hide the bar; closing by the user only hides it. When the application loses activation,
 * WndProc hides the search results, and moving the form repositions them. Handlers that may run on
 * other threads are marshalled to the UI thread before they touch controls.
 */
using System;
using System.Windows.Forms;
using ADAShared.Interface;
using ADA.Settings;
using ADAShared;
using ADAShared.Objects;

namespace ADA
{
    public class DeskbarForm : SkinnedForm
    {
        public SearchBar searchBar = new SearchBar();
        ContextMenuStrip Menu = new ContextMenuStrip();

        public DeskbarForm()
        {
            int x;
            int y = 0;
            // TryParse leaves the output at 0 when a value does not parse, so an unreadable saved
            // setting puts that edge at 0.
            int.TryParse(UserSettings.GetVariable("DeskbarLeft").Value, out x);
            int.TryParse(UserSettings.GetVariable("DeskbarTop").Value, out y);
            // MinimumSize is zeroed so the 200x20 size below is not clamped up to a larger
            // minimum.
            MinimumSize = new System.Drawing.Size(0, 0);
            Size = new System.Drawing.Size(200, 20);
            Location = new System.Drawing.Point(x,y);
            ShowInTaskbar = false;
            // KeyPreview lets DeskbarForm_KeyUp see keys typed into the search bar.
            KeyPreview = true;
            Text = "ADA Deskbar";
            TopMost = true;
            Resizable = false;
            formBackground.Visible = false;
            searchBar.FullMode = false;
            searchBar.Visible = true;
            searchBar.Location = new System.Drawing.Point(0,0);
            searchBar.Width = Width;
            Controls.Add(searchBar);
            this.HookControl(searchBar);
            searchBar.DoubleClick += new EventHandler(searchBar_DoubleClick);
            Menu.ShowImageMargin = false;
            Menu.ShowCheckMargin = false;
            // Menu_ItemClicked matches items by their text, so renaming this item means changing
            // the switch too.
            Menu.Items.Add("Hide");
            searchBar.ContextMenuStrip = Menu;
            Menu.Opening += new System.ComponentModel.CancelEventHandler(Menu_Opening);
            Menu.ItemClicked += new ToolStripItemClickedEventHandler(Menu_ItemClicked);
            
            this.Load += new EventHandler(DeskbarForm_Load);
            this.FormClosing += new FormClosingEventHandler(DeskbarForm_FormClosing);
            this.Activated += new EventHandler(DeskbarForm_Activated);
            this.Deactivate += new EventHandler(DeskbarForm_Deactivate);
            this.KeyUp += new KeyEventHandler(DeskbarForm_KeyUp);
            this.BoundsChanged += new OnBoundsChanged(Deskbar_BoundsChanged);
            this.LocationChanged += new EventHandler(DeskbarForm_LocationChanged);
            this.VisibleChanged += new EventHandler(DeskbarForm_VisibleChanged);
            Statics.Remote.ConnectionStateChanged += new ADA.Connections.ConnectionStateHandler(Statics_ConnectionStateChanged);
        }

        void DeskbarForm_VisibleChanged(object sender, EventArgs e)
        {
            // TopMost is set again on every show or hide.
            TopMost = true;
        }

        void DeskbarForm_Load(object sender, EventArgs e)
        {
            // The height is set again on Load so the bar stays 20 pixels tall.
            Height = 20;
        }

        void Statics_ConnectionStateChanged(object source, ADA.Connections.ConnectState state)
        {
            if (InvokeRequired)
            {
                // BeginInvoke posts the call without waiting. It re-enters this method on the UI
                // thread, where InvokeRequired is false.
                MethodInvoker OnConnectionStateChangedDel = delegate { Statics_ConnectionStateChanged(source, state); };
                BeginInvoke(OnConnectionStateChangedDel);
            }
            else
            {
                switch (state)
                {
                    case ADA.Connections.ConnectState.Authenticated:
                        // After authentication the bar appears only if the user has interacted.
                        // Connection states other than the two handled here leave visibility as it
                        // is.
                        Visible = ADA.Statics.UserInteracted;
                        break;
                    case ADA.Connections.ConnectState.Disconnected:
                        Visible = false;
                        break;
                }
            }
        }

        void DeskbarForm_Activated(object sender, EventArgs e)
        {
            // Focusing the text box on activation sends typing straight to the search.
            searchBar.tbSearch.Focus();
        }

        void Menu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        void Menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // This is an exact type comparison, so separators and subclasses of ToolStripMenuItem
            // are ignored.
            if (e.ClickedItem.GetType() == typeof(ToolStripMenuItem))
            {
                switch (e.ClickedItem.Text)
                {
                    case "Switch to full mode":
                        searchBar.searchresults.Hide();
                        break;
                    case "Hide":
                        searchBar.searchresults.Visible = false;
                        Hide();
                        break;
                }

            }
        }

        void DeskbarForm_Deactivate(object sender, EventArgs e)
        {
        }

        void DeskbarForm_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.H:
                    // This matches only when Control is the sole modifier, so Ctrl+Shift+H does
                    // nothing.
                    if (e.Modifiers == Keys.Control)
                        Hide();
                    break;
                case Keys.F12:
                    Statics.Harness.Show();
                    break;
            }
        }

        void searchBar_DoubleClick(object sender, EventArgs e)
        {
            Hide();
        }

        void Deskbar_BoundsChanged(object sender, EventArgs e)
        {
            // The bounds check runs before Left and Top are read, so the saved values reflect any
            // correction it makes.
            VerifyInScreenBounds();
            VariablePro variable = UserSettings.GetVariable("DeskbarLeft");
            variable.Value = this.Left.ToString();
            variable.SaveChanges();

            variable = UserSettings.GetVariable("DeskbarTop");
            variable.Value = this.Top.ToString();
            variable.SaveChanges();
        }

        void DeskbarForm_LocationChanged(object sender, EventArgs e)
        {
            searchBar.searchresults.PositionSearch();
        }

        protected override void WndProc(ref Message m)
        {
            // catch the application deactivate event
            if (m.Msg == 0x001C)
            {
                // A zero WParam means another application is being activated. Nonzero, meaning
                // this application is gaining activation, is ignored.
                if (m.WParam.ToInt32() == 0)
                {
                    searchBar.HideSearchResults();
                }
            }

            // The base handler runs for every message, including the one handled above, so normal
            // processing continues.
            base.WndProc(ref m);
        }

        void DeskbarForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Invoke waits for the call to finish, so e.Cancel is set before the close goes
                // on.
                Invoke(new FormClosingEventHandler(DeskbarForm_FormClosing), sender, e);
            }
            else
            {
                // Only closes started by the user are turned into a hide. Other close reasons,
                // such as a system shutdown, close the form normally.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            }
        }
    }

}
