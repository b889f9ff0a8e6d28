/*
 * A form drawn at 75% opacity that resizes itself to match whatever background image it is given.
 */
namespace ADA.Interface
{
    using System.Drawing;
    using System.Windows.Forms;

    class HoverPanel : Form
    {
        public HoverPanel()
        {
            Opacity = 0.75;
        }

        public void SetImage(Image background)
        {
            BackgroundImage = background;
            Size = background.Size;
        }
    }
}
