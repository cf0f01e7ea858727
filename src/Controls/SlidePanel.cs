/*
 * Slides the panel up from below its container's bottom edge until it sits flush with that edge,
 * or slides it back down and hides it. It moves a fixed step on each timer tick for six ticks.
 * Initialise must run first, because ShowPanel and HidePanel both use the container and the step
 * size it stores.
 */
using System.Windows.Forms;

namespace Workbench.Controls
{
    public class SlidePanel : Panel
    {
        readonly Timer _tmr = new Timer();
        const int SLIDE_STEPS = 6;
        const int SLIDE_SPEED = 25;
        private Control _container;
        private bool _isExpanding;
        private int _increments;
        private int _count;

        public void Initialise(Control container)
        {
            Top = container.Height;
            Left = container.Left;
            Width = container.Width;
            _container = container;
            _tmr.Interval = SLIDE_SPEED;
            _tmr.Tick += _tmr_Tick;
            // This is integer division, so a 100-pixel panel moves 16 pixels per tick, 96 in all;
            // the final snap in the tick handler covers the remaining 4.
            _increments = Height / SLIDE_STEPS;
        }

        private void _tmr_Tick(object sender, System.EventArgs e)
        {
            if (_isExpanding) { Top -= _increments; }
            else { Top += _increments; }
            if ((_count += 1) >= SLIDE_STEPS)
            {
                _tmr.Stop();
                if (_isExpanding)
                    Top = _container.Height - Height;
                else
                { Visible = false; }
            }
        }

        public void ShowPanel()
        {
            _isExpanding = true;
            _count = 0;
            Top = _container.Height;
            _tmr.Start();
            Visible = true;
        }

        public void HidePanel()
        {
            _isExpanding = false;
            _count = 0;
            _tmr.Start();
        }
    }
}
