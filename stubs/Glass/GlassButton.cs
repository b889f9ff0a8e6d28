// Stand-in for Glass.GlassButton, a third-party button control: a plainly painted flat button.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Glass
{
    public class GlassButton : Button
    {
        /// <summary>
        /// Nothing here reads ShineColor, so the button paints as a flat Button with no glass
        /// shine.
        /// </summary>
        public Color ShineColor;
        Color outerBorderColor = Color.Gray;

        public GlassButton()
        {
            FlatStyle = FlatStyle.Flat;
        }

        public Color OuterBorderColor
        {
            get { return outerBorderColor; }
            set
            {
                outerBorderColor = value;
                FlatAppearance.BorderSize = value == Color.Transparent ? 0 : 1;
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            ForeColor = BackColor.GetBrightness() < 0.5 ? Color.White : Color.Black;
        }
    }
}
