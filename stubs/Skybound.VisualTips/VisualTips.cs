// Stand-in for Skybound.VisualTips: the balloon tip that WorkshopPropertyGrid shows over the in-place
// editor when a value fails validation. Only the members the Workbench code calls; drawn by a
// System.Windows.Forms.ToolTip in balloon mode.
using System;
using System.Collections.Generic;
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

    /// <summary>Shows one tip at a time beside a control, until it is hidden or the control is no longer shown.</summary>
    public class VisualTipProvider
    {
        private ToolTip _toolTip;
        private Control _control;
        private readonly List<Control> _watched = new List<Control>();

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
            if (control == null || !control.IsHandleCreated || !Shown(control))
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
            // The tip goes with the control: when it or a parent is hidden or taken off its form.
            for (Control c = control; c != null; c = c.Parent)
            {
                c.VisibleChanged += Control_Shown;
                c.ParentChanged += Control_Shown;
                _watched.Add(c);
            }
            _toolTip.Show(tip.Text ?? "", control, location);
        }

        public void HideTip()
        {
            foreach (Control c in _watched)
            {
                c.VisibleChanged -= Control_Shown;
                c.ParentChanged -= Control_Shown;
            }
            _watched.Clear();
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

        private void Control_Shown(object sender, EventArgs e)
        {
            if (_control != null && !Shown(_control))
                HideTip();
        }

        /// <summary>True while the control and its parents are visible on a form.</summary>
        private static bool Shown(Control control)
        {
            return control.Visible && control.TopLevelControl is Form;
        }
    }
}
