/*
 * Shows a fixed-size skinned dialog that asks for a number or URI to forward incoming calls to,
 * and reports the choice through DialogResult. The Forward button or Enter in the text box sets OK
 * and closes the form. The Cancel button sets Cancel and closes it, while Escape anywhere sets
 * Cancel but only hides the form. ForwardDestination is public so the caller can read the typed
 * destination after the dialog returns.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ADA
{
    public class ForwardBox : ADAShared.SkinnedForm
    {
        private System.Windows.Forms.Panel back = new System.Windows.Forms.Panel();
        public System.Windows.Forms.TextBox ForwardDestination = new System.Windows.Forms.TextBox();
        private System.Windows.Forms.Label lForward = new System.Windows.Forms.Label();
        private ADA.Interface.FadeButton fbCancel = new ADA.Interface.FadeButton();
        private ADA.Interface.FadeButton fbForward = new ADA.Interface.FadeButton();

        public ForwardBox()
        {
            // Lets the form's KeyPress handler see Escape even while the text box has focus.
            KeyPreview = true;

            Resizable = false;
            this.Size = new System.Drawing.Size(300, 180);
            this.StartPosition = FormStartPosition.CenterScreen;

            FormTitle.Text = "Forward Incoming Calls";
            FormTitle.Height = 50;
            FormTitle.Width = this.Width - FormTitle.Left;

            lForward.Font = new Font("Verdana", 8F, FontStyle.Regular);
            lForward.Text = "To have all of your calls forwarded enter the destination number or URI below:";
            lForward.Location = new Point(15, 40);
            lForward.Width = this.Width - 30;
            lForward.Height = 50;
            lForward.TextAlign = ContentAlignment.MiddleLeft;

            // With a form width of 300, the box is 260 pixels wide, centred at x = 150 - 130 = 20,
            // and placed at y = 180 - 80 = 100, above the buttons.
            ForwardDestination.Width = this.Width - 40;
            ForwardDestination.Location = new Point(this.Width / 2 - ForwardDestination.Width / 2, this.Height - 80);

            fbForward.Text = "Forward";
            fbForward.Size = new System.Drawing.Size(100, 22);
            // Puts Forward to the left of Cancel: x = 300 - 100 - 20 - 80 = 100, so it spans 100
            // to 200 and leaves a 10-pixel gap before Cancel at x = 210.
            fbForward.Location = new System.Drawing.Point(this.Width - fbForward.Width - 20 - 80, this.Height - 35);

            fbCancel.Text = "Cancel";
            fbCancel.Size = new System.Drawing.Size(80, 22);
            fbCancel.Location = new System.Drawing.Point(this.Width - fbCancel.Width - 10, this.Height - 35);

            formBackground.Controls.Add(lForward);
            formBackground.Controls.Add(ForwardDestination);
            formBackground.Controls.Add(fbForward);
            formBackground.Controls.Add(fbCancel);

            ForwardDestination.KeyPress += new KeyPressEventHandler(ForwardDestination_KeyPress);
            ForwardDestination.Focus();

            fbForward.MouseClick += new MouseEventHandler(fbForward_MouseClick);
            fbCancel.MouseClick += new MouseEventHandler(fbCancel_MouseClick);
            this.KeyPress += new KeyPressEventHandler(ForwardBox_KeyPress);
        }

        private void ForwardBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 27 is Escape. Marking it handled keeps it from reaching the text box, and
            // the form is hidden rather than closed.
            if ((char)27 == e.KeyChar)
            {
                e.Handled = true;
                DialogResult = DialogResult.Cancel;
                Visible = false;
            }
        }

        private void fbForward_MouseClick(object sender, MouseEventArgs e)
        {
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void fbCancel_MouseClick(object sender, MouseEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }


        private void ForwardDestination_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the destination box acts the same as clicking Forward.
            if ('\r' == e.KeyChar)
            {
                DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
