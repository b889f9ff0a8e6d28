/*
 * A white panel that scrolls when its contents outgrow it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ADA.Interface
{
    public class SettingsPanel : Panel
    {
        public SettingsPanel()
        {
            BackColor = Color.White;
            AutoScroll = true;
        }
    }
}
