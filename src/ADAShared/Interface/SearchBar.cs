/*
 * A search box that filters the signed-on user's contacts as the text changes, and shows the
 * matches in a borderless drop-down form under its own form. Each change clears the list and adds
 * every contact whose JID or name contains the trimmed, lowercase text. The drop-down is hidden
 * when nothing matches. It is shown without taking activation, and when it loses activation it
 * asks SkinnedForm to check whether the whole application lost it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ADAShared.Interface
{
    public class SearchBar : UserControl
    {
        public TextBox tbSearch = new TextBox();
        public SearchResults searchresults;
        public bool FullMode = true;

        public SearchBar()
        {
            Height = 20;
            BackColor = Color.SteelBlue;
            tbSearch.BorderStyle = BorderStyle.None;
            tbSearch.Location = new Point(12, 3);
            // Left 12 plus width minus 16 leaves a 4-pixel right margin, which the right anchor
            // keeps as the bar resizes.
            tbSearch.Width = Width - 16;
            tbSearch.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            tbSearch.TextChanged += new EventHandler(tbSearch_TextChanged);
            Controls.Add(tbSearch);
            searchresults = new SearchResults(this);
        }

        private void tbSearch_TextChanged(object sender, EventArgs e)
        {
            // For example, " Jo " matches the JID "jo@host" or any name containing "jo"; blank
            // text shows nothing.
            string text = tbSearch.Text.Trim().ToLower();
            searchresults.Results.Items.Clear();
            if (text != "")
            {
                foreach (KeyValuePair<string, string> contact in Statics.Data.Contacts)
                {
                    if (contact.Key.ToLower().Contains(text) || contact.Value.ToLower().Contains(text))
                    {
                        // Entries read "name <jid>"; a roster item without a name shows its JID
                        // twice.
                        searchresults.Results.Items.Add(contact.Value + " <" + contact.Key + ">");
                    }
                }
            }
            if (searchresults.Results.Items.Count == 0)
            {
                HideSearchResults();
                return;
            }
            searchresults.PositionSearch();
            searchresults.Show();
            // Showing the results may take the focus; typing goes on in the bar.
            FindForm().Activate();
            tbSearch.Focus();
        }

        public void HideSearchResults()
        {
            searchresults.Hide();
        }
    }

    public class SearchResults : Form
    {
        public ListBox Results = new ListBox();
        private SearchBar bar;

        public SearchResults(SearchBar bar)
        {
            this.bar = bar;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            Results.Dock = DockStyle.Fill;
            Controls.Add(Results);
            Deactivate += new EventHandler(SearchResults_Deactivate);
        }

        private void SearchResults_Deactivate(object sender, EventArgs e)
        {
            SkinnedForm.CheckApplicationDeactivated();
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// Puts the results just under the bar's form, as wide as it.
        /// </summary>
        public void PositionSearch()
        {
            Form form = bar.FindForm();
            if (form != null)
            {
                // The height fits the items plus 4 pixels: 3 items of 13 pixels give 43, and an
                // empty list still gets one row.
                Bounds = new Rectangle(form.Left, form.Bottom, form.Width, Math.Max(1, Results.Items.Count) * Results.ItemHeight + 4);
            }
        }
    }
}
