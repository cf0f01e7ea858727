/*
 * A button that disables itself on every click and re-enables one second later when its timer
 * ticks, so clicks made during that second are not raised.
 */
using System;
using System.Windows.Forms;

namespace Workbench.Controls
{
    public class FeedbackButton : Button
    {
        private Timer _tmr1Sec;

        public FeedbackButton()
        {
            _tmr1Sec = new Timer();
            _tmr1Sec.Tick += new EventHandler(_tmr1Sec_Tick);
            _tmr1Sec.Interval = 1000;
            _tmr1Sec.Stop();
        }

        private void _tmr1Sec_Tick(object sender, EventArgs e)
        {
            _tmr1Sec.Stop();
            Enabled = true;
        }

        protected override void OnClick(EventArgs e)
        {
            // The button is disabled before the base click handlers run, so the one-second lockout
            // starts even if a handler throws.
            Enabled = false;
            _tmr1Sec.Start();

            base.OnClick(e);
        }
    }
}
