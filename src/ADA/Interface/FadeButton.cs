/*
 * A painted button that stretches one of three images over its area, chosen by mouse state, and
 * draws its text centred on top. Mouse enter, leave, down and up set two flags and invalidate the
 * control. OnPaint then picks the pressed image over the hover image over the resting one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ADA.Interface
{
    public class FadeButton : Control
    {
        /// <summary>
        /// The default images are 8x8 solid colours that OnPaint stretches to the button's size.
        /// Any of them may be replaced, or set to null.
        /// </summary>
        public Image img_on = Plain(Color.LightSteelBlue);
        public Image img_back = Plain(Color.Gainsboro);
        public Image img_click = Plain(Color.SteelBlue);
        private bool hover = false;
        private bool pressed = false;

        public FadeButton()
        {
            // UserPaint hands all drawing to OnPaint. Double buffering avoids flicker on each
            // state change, and transparent back-colour support lets ClearBackground work.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackgroundImageLayout = ImageLayout.Stretch;
            Font = new Font("Verdana", 8f);
            MouseEnter += new EventHandler(FadeButton_MouseEnter);
            MouseLeave += new EventHandler(FadeButton_MouseLeave);
            MouseDown += new MouseEventHandler(FadeButton_MouseDown);
            MouseUp += new MouseEventHandler(FadeButton_MouseUp);
        }

        /// <summary>
        /// A cleared background shows the parent through the button.
        /// </summary>
        public bool ClearBackground
        {
            get { return BackColor == Color.Transparent; }
            set { BackColor = value ? Color.Transparent : SystemColors.Control; }
        }

        /// <summary>
        /// Makes an 8x8 bitmap filled with a single colour.
        /// </summary>
        private static Image Plain(Color color)
        {
            Bitmap image = new Bitmap(8, 8);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(color);
            }
            return image;
        }

        void FadeButton_MouseEnter(object sender, EventArgs e)
        {
            hover = true;
            Invalidate();
        }

        void FadeButton_MouseLeave(object sender, EventArgs e)
        {
            hover = false;
            Invalidate();
        }

        void FadeButton_MouseDown(object sender, MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
        }

        void FadeButton_MouseUp(object sender, MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Pressed wins over hover: pressing and then dragging outside the button still shows
            // img_click until the button is released.
            Image image = pressed ? img_click : hover ? img_on : img_back;
            // A null image leaves only the background and the text.
            if (image != null)
            {
                e.Graphics.DrawImage(image, ClientRectangle);
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            base.OnPaint(e);
        }
    }
}
