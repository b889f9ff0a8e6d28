/*
 * A borderless form that draws its own white frame, bold title and optional close cross, and can
 * be moved by dragging its background or title. A drag that ends in a new place raises
 * BoundsChanged. When the form loses activation it restarts a shared 250 ms timer. If no form is
 * active when the timer fires, each open skinned form is handed an application-deactivate message
 * through its own WndProc. VerifyInScreenBounds pulls the form back inside its screen's working
 * area.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace ADAShared
{
    public delegate void OnBoundsChanged(object sender, EventArgs e);

    public class SkinnedForm : Form
    {
        public Panel formBackground = new Panel();
        public Label FormTitle = new Label();
        public PictureBox pbClose = new PictureBox();
        public bool Resizable = true;
        public event OnBoundsChanged BoundsChanged;
        private Point dragOffset;
        private Point dragStart;
        private bool dragging = false;
        /// <summary>
        /// Shared by all skinned forms and SearchResults, so a burst of deactivations restarts one
        /// countdown instead of queueing several checks.
        /// </summary>
        private static Timer deactivateTimer;

        public SkinnedForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            formBackground.Dock = DockStyle.Fill;
            formBackground.BackColor = Color.White;
            formBackground.BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(formBackground);

            FormTitle.Location = new Point(6, 6);
            FormTitle.Font = new Font("Verdana", 8f, FontStyle.Bold);
            formBackground.Controls.Add(FormTitle);

            // The close cross is drawn at run time as two diagonal lines on a 14x14 bitmap. It
            // stays hidden until a subclass shows it.
            Bitmap close = new Bitmap(14, 14);
            using (Graphics g = Graphics.FromImage(close))
            {
                g.DrawLine(Pens.Black, 2, 2, 11, 11);
                g.DrawLine(Pens.Black, 11, 2, 2, 11);
            }
            pbClose.Image = close;
            pbClose.Size = close.Size;
            pbClose.Visible = false;
            formBackground.Controls.Add(pbClose);

            HookControl(formBackground);
            HookControl(FormTitle);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the cross 6 pixels from the top-right corner: a 173-pixel-wide client area
            // puts it at x 153.
            pbClose.Location = new Point(ClientSize.Width - pbClose.Width - 6, 6);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            CheckApplicationDeactivated();
        }

        /// <summary>
        /// Mono's X11 driver sends no WM_ACTIVATEAPP: a moment after a form has lost the activation,
        /// if no form of this application is active, the skinned forms get it from here.
        /// </summary>
        public static void CheckApplicationDeactivated()
        {
            if (deactivateTimer == null)
            {
                deactivateTimer = new Timer();
                deactivateTimer.Interval = 250;
                deactivateTimer.Tick += new EventHandler(DeactivateTimer_Tick);
            }
            // Stop then Start restarts the countdown, so only the last deactivation in a burst is
            // checked.
            deactivateTimer.Stop();
            deactivateTimer.Start();
        }

        private static void DeactivateTimer_Tick(object sender, EventArgs e)
        {
            deactivateTimer.Stop();
            // Focus has moved to another form of this application, so the application is still
            // active.
            if (Form.ActiveForm != null)
            {
                return;
            }
            // The open forms are copied first, so the loop is not broken if handling the message
            // changes Application.OpenForms.
            foreach (Form form in new ArrayList(Application.OpenForms))
            {
                if (form is SkinnedForm)
                {
                    // A wParam of zero tells the form that the application is being deactivated.
                    Message m = Message.Create(form.Handle, 0x001C, IntPtr.Zero, IntPtr.Zero);
                    ((SkinnedForm)form).WndProc(ref m);
                }
            }
        }

        /// <summary>
        /// Dragging the control with the left button moves the form.
        /// </summary>
        public void HookControl(Control control)
        {
            control.MouseDown += new MouseEventHandler(Hook_MouseDown);
            control.MouseMove += new MouseEventHandler(Hook_MouseMove);
            control.MouseUp += new MouseEventHandler(Hook_MouseUp);
        }

        private void Hook_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = true;
                dragStart = Location;
                // The cursor's offset from the form's corner is kept so the form follows the
                // cursor without jumping.
                dragOffset = new Point(Cursor.Position.X - Left, Cursor.Position.Y - Top);
            }
        }

        private void Hook_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                Location = new Point(Cursor.Position.X - dragOffset.X, Cursor.Position.Y - dragOffset.Y);
            }
        }

        private void Hook_MouseUp(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                dragging = false;
                // A click without any movement raises nothing.
                if (Location != dragStart && BoundsChanged != null)
                {
                    BoundsChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Puts the form back inside the working area of its screen.
        /// </summary>
        public void VerifyInScreenBounds()
        {
            Rectangle area = Screen.FromControl(this).WorkingArea;
            // For example, in an area from 0 to 1920, a 300-wide form at Left 1800 moves to 1620,
            // and one at -50 moves to 0. A form wider than the area is aligned to its left edge.
            Left = Math.Max(area.Left, Math.Min(Left, area.Right - Width));
            Top = Math.Max(area.Top, Math.Min(Top, area.Bottom - Height));
        }
    }
}
