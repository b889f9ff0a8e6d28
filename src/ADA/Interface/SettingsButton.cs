/*
 * A flat button that marks the current settings page with bold text on white.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ADA.Interface
{
    public class SettingsButton : Button
    {
        public SettingsButton()
        {
            FlatStyle = FlatStyle.Flat;
            Font = new Font("Verdana", 8f);
        }

        public bool Selected
        {
            // Selection is read back from the font, so it reflects whatever Selected last set.
            get { return Font.Bold; }
            set
            {
                Font = new Font(Font, value ? FontStyle.Bold : FontStyle.Regular);
                BackColor = value ? Color.White : Color.Gainsboro;
            }
        }

        public void SetEnabled(bool enabled)
        {
            Enabled = enabled;
        }
    }
}
