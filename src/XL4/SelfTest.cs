/*
 * Pairs a test's check box and result label with a self-test command byte and a timeout. The
 * constructor ticks the box and blanks the label, and the getters return all four values
 * unchanged.
 */
using System.Windows.Forms;
using VellaZa.Controls;

namespace Workbench.XL4
{
    public class SelfTest
    {
        private CheckBox _cbActive;
        private Label _lblResult;
        private byte _commandNo;
        private int _timeOut;

        public SelfTest(CheckBox cb, Label lbl, Comms.XL4.XL4PacketHandler.SelfTestIds cmd, int timeOut)
        {
            _cbActive = cb;
            _cbActive.Checked = true;
            _lblResult = lbl;
            _lblResult.Text = "";
            // The enum value is cast to a byte to give the command number.
            _commandNo = (byte)cmd;
            _timeOut = timeOut;
        }

        public CheckBox Active { get { return _cbActive; } }
        public byte Command { get { return _commandNo; } }
        public int Timeout { get { return _timeOut; } }
        public Label Result { get { return _lblResult; } }
    }
}
