/*
 * A borderless, semi-transparent wait form whose window region is clipped to a rectangle with
 * rounded corners, built once from the client size at construction. SetLoading and SetTitle only
 * change the caption label.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VellaZa.Controls
{
    public partial class frmPleaseWait : Form
    {
        public frmPleaseWait()
        {
            InitializeComponent();

            // Creates a rounded rectangle form.
            ShapeForm();
        }

        /// <summary>
        /// True shows the loading caption and false shows the saving caption, replacing any text
        /// set earlier by SetTitle.
        /// </summary>
        public void SetLoading(bool fLoading)
        {
            if (fLoading)
            {
                lblTitle.Text = "Loading from Device";
            }
            else
            {
                lblTitle.Text = "Saving to Device";
            }
        }

        public void SetTitle(string title)
        {
            lblTitle.Text = title;
        }

        private void ShapeForm()
        {
            GraphicsPath gPath = new GraphicsPath();
            // The client size is read only here, so a later resize keeps the old region. With the
            // designer size of 323 by 110, the right-hand arcs start at x 293 and the bottom arcs
            // at y 80.
            Rectangle formRectangle = this.ClientRectangle;

            Rectangle topLeftArc = new Rectangle(0, 0, 30, 30);
            Rectangle topRightArc = new Rectangle(formRectangle.Width - 30, 0, 30, 30);
            Rectangle bottomLeftArc = new Rectangle(0, formRectangle.Height - 30, 30, 30);
            Rectangle bottomRightArc = new Rectangle(formRectangle.Width - 30, formRectangle.Height - 30, 30, 30);

            gPath.StartFigure();

            gPath.AddArc(topLeftArc, 180, 90);
            // GraphicsPath joins each new segment to the end of the previous one, so the gaps
            // between the arc ends and the line ends are bridged automatically.
            gPath.AddLine(new Point(30, 0), new Point(formRectangle.Width - 30, 0));
            gPath.AddArc(topRightArc, 270, 90);
            gPath.AddLine(new Point(formRectangle.Width, 30), new Point(formRectangle.Width, formRectangle.Height - 30));
            gPath.AddArc(bottomRightArc, 0, 90);
            gPath.AddLine(new Point(formRectangle.Width - 30, formRectangle.Height), new Point(30, formRectangle.Height));
            gPath.AddArc(bottomLeftArc, 90, 90);

            gPath.CloseFigure();
            Region = new Region(gPath);
            Invalidate();
        }
    }
}
