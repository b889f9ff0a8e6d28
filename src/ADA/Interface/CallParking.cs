/*
 * Provides a small top-docked button that parks a call when one is dragged onto it. Dragging a
 * DragDropObject whose Data is exactly a Call highlights the button with img_click and allows a
 * Move. Dropping it sends a CallAction named CallPark through Statics.Remote, and leaving or
 * dropping clears the highlight. Painting draws the Parking resource icon before the base button
 * paints.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using ADAShared.Objects;

using ADA.Library;

namespace ADA.Interface
{
    public class CallParking : FadeButton
    {
       
        public System.Drawing.Font mFont = new System.Drawing.Font("Verdana", 11, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
        public System.Windows.Forms.ContextMenu Menu = new System.Windows.Forms.ContextMenu();
        public CallParking()
        {
            Height = 24;
            Width = 26;
            ClearBackground = true;
            Dock = DockStyle.Top;
            AllowDrop = true;
            img_on = null;
            img_back = null;
            this.Resize += new EventHandler(CallParking_Resize);

            this.DragEnter += new DragEventHandler(CallParking_DragEnter);
            this.DragDrop += new DragEventHandler(CallParking_DragDrop);
            this.DragLeave += new EventHandler(CallParking_DragLeave);
        }

        private void CallParking_MouseHover(object sender, EventArgs e)
        {
            
        }

        private void CallParking_DragLeave(object sender, EventArgs e)
        {
            BackgroundImage = null;
        }

        private void CallParking_DragEnter(object sender, DragEventArgs e)
        {
            DragDropObject dragdrop = null;
            if (e.Data.GetDataPresent(typeof(DragDropObject)))
            {
                dragdrop = (DragDropObject)e.Data.GetData(typeof(DragDropObject));
            }

            // The type test is exact, so instances of classes derived from Call are not accepted.
            // For any other data, no drop effect is set here.
            if (dragdrop != null && typeof(Call) == dragdrop.Data.GetType())
            {
                e.Effect = DragDropEffects.Move;
                BackgroundImage = img_click;
            }
        }

        private void CallParking_DragDrop(object sender, DragEventArgs e)
        {
            DragDropObject dragdrop = null;
            if (e.Data.GetDataPresent(typeof(DragDropObject)))
            {
                dragdrop = (DragDropObject)e.Data.GetData(typeof(DragDropObject));
            }

            // Uses the same exact-type test as DragEnter. The background is cleared afterwards
            // whether or not a Call was dropped.
            if (dragdrop != null && typeof(Call) == dragdrop.Data.GetType())
            {                
                Call call = (Call)dragdrop.Data;
                CallAction action = new ADAShared.Objects.CallAction();
                action.Action = "CallPark";
                Statics.Remote.SendCallAction(call, action);
            }
            BackgroundImage = null;
        }

        private void CallParking_Resize(object sender, EventArgs e)
        {
            // Repaints straight away on every size change.
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
          
            // A fixed 22x20 rectangle inset by 2 pixels fits the default 26x24 size, and the icon
            // does not scale when the button is resized.
            Rectangle r = new Rectangle(2, 2, 22, 20);
            pe.Graphics.DrawImage(Common.GetResourceImage("Parking"), r);
            
            String drawString = "Call Parking";
            // Measure string.
            SizeF stringSize = pe.Graphics.MeasureString(drawString, mFont);

            // Set before base.OnPaint so any text the base class draws uses ClearType grid
            // fitting.
            pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            base.OnPaint(pe);
        }

    }
}
