/*
 * The sign-on window: a skinned form that holds a LoginPanel and shows its close button.
 */
using System.Drawing;
using System.Windows.Forms;
using ADAShared;

namespace ADA
{
    public class LoginForm : SkinnedForm
    {
        public LoginPanel LoginPanel;

        public LoginForm()
        {
            Icon = ADA.Library.Common.GetResourceIcon("ADA");
            Text = "ADA Login";
            FormTitle.Text = "ADA Login";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(173, 290);
            pbClose.Visible = true;
            pbClose.MouseClick += new MouseEventHandler(pbClose_MouseClick);
            LoginPanel = new LoginPanel();
            LoginPanel.Size = new Size(165, 255);
            formBackground.Controls.Add(LoginPanel);
        }

        private void pbClose_MouseClick(object sender, MouseEventArgs e)
        {
            // The login form is the form passed to Application.Run, so closing it ends the message
            // loop in Main, which then hides the tray icon.
            Close();
        }
    }
}
