/*
 * A panel with double buffering turned on, so redrawing does not flicker.
 */
using System.Windows.Forms;

namespace ADA.Interface
{
    public class FadePanel : Panel
    {
        public FadePanel()
        {
            DoubleBuffered = true;
        }
    }
}
