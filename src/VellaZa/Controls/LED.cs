/*
 * Draws a round status lamp that takes its colour from SuccessState and its brightness from
 * Illuminate, with an optional blink driven by a half-second timer. Each setter invalidates the
 * control, so the next paint shows the change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VellaZa.Controls
{
    /// <summary>
    /// A round indicator lamp: lit green for success, lit red otherwise, dark when not lit. With
    /// Blink set, a lit lamp flashes twice a second.
    /// </summary>
    public class LED : Control
    {
        private bool _illuminate;
        private bool _successState;
        private bool _blink;
        private bool _blinkOn = true;
        private Timer _blinkTimer;

        public LED()
        {
            // Double-buffered user painting on a transparent back colour, so only the circle is
            // drawn and it does not flicker on each blink.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            _blinkTimer = new Timer();
            _blinkTimer.Interval = 500;
            // Each tick flips the blink phase; OnPaint reads the phase only when Blink is on.
            _blinkTimer.Tick += delegate { _blinkOn = !_blinkOn; Invalidate(); };
        }

        public bool Illuminate
        {
            get { return _illuminate; }
            set { _illuminate = value; Invalidate(); }
        }

        public bool SuccessState
        {
            get { return _successState; }
            set { _successState = value; Invalidate(); }
        }

        public bool Blink
        {
            get { return _blink; }
            set
            {
                _blink = value;
                // Restarting the phase as lit makes a newly blinking lamp show lit first.
                _blinkOn = true;
                _blinkTimer.Enabled = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // A square of side min(Width, Height) - 3 inset one pixel: a 20 by 16 control gives a
            // 13 by 13 circle at (1, 1), leaving room for the outline.
            Rectangle lamp = new Rectangle(1, 1, Math.Min(Width, Height) - 3, Math.Min(Width, Height) - 3);
            bool lit = _illuminate && (!_blink || _blinkOn);
            Color color = _successState ? Color.LimeGreen : Color.Red;
            if (!lit)
                color = ControlPaint.Dark(color, 0.5f);
            using (Brush brush = new SolidBrush(color))
                g.FillEllipse(brush, lamp);
            using (Pen pen = new Pen(Color.DimGray))
                g.DrawEllipse(pen, lamp);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _blinkTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
