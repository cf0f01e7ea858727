// Stand-in for Skybound.VisualTips: the balloon tip that WorkshopPropertyGrid shows over the in-place
// editor when a value fails validation. Only the members the Workbench code calls; drawn by a
// System.Windows.Forms.ToolTip in balloon mode.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Skybound.VisualTips
{
    /// <summary>How a tip is placed and shown.</summary>
    [Flags]
    public enum VisualTipDisplayOptions
    {
        Default = 0,
        AutomaticLocation = 1,
        AutomaticSize = 2,
        NoTrapMouse = 4,
        OnlyWhenMouseOver = 8,
        OnlyWithinBounds = 16,
        Animate = 32
    }

    /// <summary>The content of a tip: a title and a text.</summary>
    public class VisualTip
    {
        public string Text { get; set; }

        public string Title { get; set; }

        public Font Font { get; set; } = SystemFonts.StatusFont;
    }

    /// <summary>Shows one tip at a time beside a control.</summary>
    public class VisualTipProvider
    {
        private ToolTip _toolTip;
        private Control _control;

        public bool IsTipDisplayed
        {
            get { return _control != null; }
        }

        /// <summary>
        /// Shows <paramref name="tip"/> as a balloon below <paramref name="control"/>, inside
        /// <paramref name="bounds"/> (screen coordinates) when OnlyWithinBounds is given.
        /// </summary>
        public void ShowTip(VisualTip tip, Rectangle bounds, Control control, VisualTipDisplayOptions options)
        {
            HideTip();
            if (control == null || !control.IsHandleCreated)
                return;

            _toolTip = new ToolTip();
            _toolTip.IsBalloon = true;
            _toolTip.ToolTipTitle = tip.Title ?? "";
            _toolTip.ToolTipIcon = ToolTipIcon.Warning;
            Point location = new Point(0, control.Height);
            if ((options & VisualTipDisplayOptions.OnlyWithinBounds) != 0 && !bounds.IsEmpty)
            {
                Rectangle screen = control.RectangleToScreen(control.ClientRectangle);
                location = new Point(Math.Max(bounds.Left, screen.Left) - screen.Left, Math.Min(bounds.Bottom, screen.Bottom) - screen.Top);
            }
            _control = control;
            _control.Disposed += Control_Disposed;
            _toolTip.Show(tip.Text ?? "", control, location);
        }

        public void HideTip()
        {
            if (_control != null)
            {
                _control.Disposed -= Control_Disposed;
                if (!_control.IsDisposed)
                    _toolTip.Hide(_control);
                _control = null;
            }
            if (_toolTip != null)
            {
                _toolTip.Dispose();
                _toolTip = null;
            }
        }

        private void Control_Disposed(object sender, EventArgs e)
        {
            HideTip();
        }
    }
}
