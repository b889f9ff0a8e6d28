/*
 * A debug window that lists each DebugOut line. Closing it by hand only hides it, so later lines
 * are still collected.
 */
using System.Windows.Forms;

namespace ADA
{
    public class Harness : Form
    {
        public ListBox Lines = new ListBox();

        public Harness()
        {
            Text = "ADA Harness";
            Size = new System.Drawing.Size(500, 300);
            Lines.Dock = DockStyle.Fill;
            Lines.HorizontalScrollbar = true;
            Controls.Add(Lines);
            this.FormClosing += new FormClosingEventHandler(Harness_FormClosing);
        }

        public void Add(string text)
        {
            // Calls from other threads are posted back to the UI thread. Before the handle exists,
            // the line is added directly.
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { Add(text); });
                return;
            }
            Lines.Items.Add(text);
        }

        void Harness_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
