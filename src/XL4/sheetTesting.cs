/*
 * Runs a user-chosen set of XL4 self tests one at a time through the packet handler and shows each
 * outcome in the label beside its checkbox. btnRun_Click resets the run state, may first write the
 * clock and TCP settings to the device, subscribes to reply failures and calls RunTest, which
 * sends the next checked test's command and returns. The device's command reply triggers a read of
 * the result, and the result handler writes the label, advances _nextTest and calls RunTest again,
 * so the run proceeds through events rather than a loop. _nextTest is the shared position in
 * _testList for all these handlers, and StopTest ends a run by unsubscribing the failure event and
 * closing the wait dialog. The Ethernet and RTC tests take extra steps before moving on.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using Workbench.HandlerBase;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;

using VellaZa.Controls;

using Comms.XL4;
using Comms.Base;

namespace Workbench.XL4
{
    public partial class sheetTesting : CustomSheetBase
    {
        
        /// <summary>
        /// Address pinged by the Ethernet test; btnRun_Click sets it to the parent's IP address, or
        /// to the address entered in the pre-configure dialog when that dialog is confirmed.
        /// </summary>
        private string _pingAddress = "0.0.0.0";
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        protected frmPleaseWait _frmPleaseWait = null;
        /// <summary>
        /// Index into _testList of the test in progress; reply handlers use it to find the label to
        /// write and advance it before calling RunTest.
        /// </summary>
        private int _nextTest;
        /// <summary>
        /// Counts RTC result reads in one run: 0 means the first reading has not arrived yet,
        /// otherwise the next reply is the second reading. Reset to 0 in btnRun_Click.
        /// </summary>
        private int _rtcTestPass;
        private DateTime _rtcPass1;
        /// <summary>
        /// True from the start of a run until StopTest; btnRun_Click checks it after RunTest so the
        /// wait dialog is not opened when nothing was selected.
        /// </summary>
        private bool _testRunning;

        /// <summary>
        /// Tests in the order they are run; RunTest walks this array by _nextTest, so reordering
        /// entries changes the order commands are sent.
        /// </summary>
        private SelfTest[] _testList;

        /// <summary>
        /// Pairs each checkbox and result label with its test id and a timeout value passed to
        /// SendProductionTestCommand, then subscribes to reply events. Run stays disabled until
        /// Initialise finds the parent online.
        /// </summary>
        public sheetTesting(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();
            _testList = new SelfTest[]
            {
                new SelfTest(cbSDRAM, lblSDRAM, XL4PacketHandler.SelfTestIds.SDRAM_TEST, 300),
                new SelfTest(cbNORFlash, lblNORFlash, XL4PacketHandler.SelfTestIds.NORFLASH_TEST, 100),
                new SelfTest(cbNVRAM, lblNVRAM, XL4PacketHandler.SelfTestIds.NVRAM_TEST, 50),
                new SelfTest(cbDigitalIO, lblDigital, XL4PacketHandler.SelfTestIds.DIGITAL_IO_TEST, 100),
                new SelfTest(cbAnalog, lblAnalog, XL4PacketHandler.SelfTestIds.ANALOGUE_TEST, 100),
                new SelfTest(cbEthernet, lblEthernet, XL4PacketHandler.SelfTestIds.ETHERNET_SU_TEST, 10),
                new SelfTest(cb485, lbl485, XL4PacketHandler.SelfTestIds.RS485_OC_TEST, 10),
                new SelfTest(cb232AOC, lbl232AOC, XL4PacketHandler.SelfTestIds.UPPER_RS232_OC_TEST, 10),
                new SelfTest(cb232BOC, lbl232BOC, XL4PacketHandler.SelfTestIds.LOWER_RS232_OC_TEST, 10),
                new SelfTest(cb232ASC, lbl232ASC, XL4PacketHandler.SelfTestIds.UPPER_RS232_SC_TEST, 10),
                new SelfTest(cb232BSC, lbl232BSC, XL4PacketHandler.SelfTestIds.LOWER_RS232_SC_TEST, 10),
                new SelfTest(cbMAC, lblMAC, XL4PacketHandler.SelfTestIds.MAC_ADDR_TEST, 10),
                new SelfTest(cbRTC, lblRTC, XL4PacketHandler.SelfTestIds.RTC_TEST, 10),
                new SelfTest(cbTemp, lblTemp, XL4PacketHandler.SelfTestIds.TEMP_SENSOR_TEST, 10)                
                };
            _parent = Parent;
            _packetHandler = pktHandler;
            btnRun.Enabled = false;
            InitialisePacketHandlers();
        }

        #region Private Methods

        private void InitialisePacketHandlers()
        {
            // These two events drive the test chain; the failure event is subscribed per run in
            // btnRun_Click instead.
            _packetHandler.PacketProductionTestCommandReply += new PacketProductionTestCommandReplyDelegate(_packetHandler_PacketProductionTestCommandReply);
            _packetHandler.PacketProductionTestResultReply += new PacketProductionTestResultReplyDelegate(_packetHandler_PacketProductionTestResultReply);
        }

        #endregion        

        #region Event Handlers

        public override void Initialise()
        {
            // Only enables Run; when offline the button is left as it is.
            if (_parent.IsOnline)
            {
                btnRun.Enabled = true;
            }
        }

        public override void ConnectionTerminated()
        {
            btnRun.Enabled = false;
        }

        public int LoadRTUData()
        {
            return 0;
        }

        public void LoadComplete()
        {

        }


        /// <summary>
        /// The device has accepted a test command, so ask it for that test's result, which arrives
        /// in _packetHandler_PacketProductionTestResultReply.
        /// </summary>
        void _packetHandler_PacketProductionTestCommandReply()
        {
            _packetHandler.SendReadProductionTestResult();
        }

        /// <summary>
        /// Handles each result: Ethernet and RTC follow their own steps, every other test is shown
        /// as PASS or FAIL from resultCode and then the run moves to the next checked test.
        /// </summary>
        void _packetHandler_PacketProductionTestResultReply(XL4PacketHandler.SelfTestIds testNo, XL4PacketHandler.SelfTestResultIds resultCode, int resultData, string macAddress)
        {           
            DateTime epoch = new DateTime(1970, 1, 1);
            string message;
            switch (testNo)
            {

                // Sends the follow-on ETHERNET_OP_TEST command and pings the device, writing the
                // ping outcome to the Ethernet label. _nextTest is not advanced here; the chain
                // resumes when the ETHERNET_OP_TEST result arrives.
                case XL4PacketHandler.SelfTestIds.ETHERNET_SU_TEST:
                    _packetHandler.SendProductionTestCommand((byte)XL4PacketHandler.SelfTestIds.ETHERNET_OP_TEST, 100);
                    if (SendPingToRTU(out message))
                    {
                        _testList[_nextTest].Result.ForeColor = Color.DarkGreen;
                    }
                    else
                    {
                        _testList[_nextTest].Result.ForeColor = Color.Red;
                    }
                    _testList[_nextTest].Result.Text = message;
                    break;
                // The result of this step is not displayed; it only moves the run on.
                case XL4PacketHandler.SelfTestIds.ETHERNET_OP_TEST:
                    _nextTest++;
                    RunTest();
                    break;
                case XL4PacketHandler.SelfTestIds.RTC_TEST:
                    // First reading: store it, wait 3 seconds on this thread, then read the result
                    // again without sending a new command, so the next reply lands in the else
                    // branch.
                    if (_rtcTestPass == 0)
                    {
                        _rtcPass1 = epoch.AddSeconds((int)resultData);
                        _rtcTestPass++;
                        Thread.Sleep(3000);
                        _packetHandler.SendReadProductionTestResult();
                    }
                    else
                    {
                        DateTime rtcPass2 = epoch.AddSeconds((int)resultData);
                        TimeSpan rtcDiff = rtcPass2 - _rtcPass1;
                        // With the 3000 ms wait between reads, a running clock gives about 3:
                        // readings of 1000 and 1003 seconds give 3 and pass, while 1000 and 1000
                        // give 0 and fail.
                        if (rtcDiff.Seconds >= 2 && rtcDiff.Seconds < 5)
                        {
                            _testList[_nextTest].Result.ForeColor = Color.DarkGreen;
                            _testList[_nextTest].Result.Text = "PASS. " + rtcPass2.ToString("ddd, MMM d, yyyy   HH:mm:ss");
                        }
                        else
                        {
                            _testList[_nextTest].Result.ForeColor = Color.Red;
                            _testList[_nextTest].Result.Text = string.Format("FAIL({0}) - Time diff = {1} seconds", 34, rtcDiff.Seconds);
                        }
                        _nextTest++;
                        RunTest();
                    }
                    break;
                default:
                    string result = string.Empty;
                    // Non-OK codes show the numeric code and the enum name, so the label reads
                    // like "FAIL(n) - NAME. ".
                    if (resultCode == XL4PacketHandler.SelfTestResultIds.TEST_OK)
                    {

                        _testList[_nextTest].Result.ForeColor = Color.DarkGreen;
                        result = "PASS. ";
                    }
                    else
                    {
                        _testList[_nextTest].Result.ForeColor = Color.Red;
                        result = string.Format("FAIL({0}) - {1}. ", (int)resultCode, resultCode.ToString());
                    }
                    // A resultData of -1 means there is no extra value to append.
                    if (resultData != -1)
                    {
                        switch (testNo)
                        {
                            case XL4PacketHandler.SelfTestIds.MAC_ADDR_TEST:
                                result += string.Format("{0}", macAddress);
                                break;
                            case XL4PacketHandler.SelfTestIds.TEMP_SENSOR_TEST:
                                // The reported value is offset by 40, so a resultData of 65 shows
                                // "Temperature = 25C".
                                result += string.Format("Temperature = {0}C", resultData - 40);
                                break;
                            default:
                                result += string.Format("{0}", resultData);
                                break;
                        }
                    }
                    _testList[_nextTest].Result.Text = result;
                    _nextTest++;
                    RunTest();
                    break;
            }
        }

        /// <summary>
        /// Any reply failure during a run marks the current test failed and ends the run; the
        /// remaining checked tests are not attempted.
        /// </summary>
        void _packetHandler_PacketReplyFailure(string Reason)
        {
            _testList[_nextTest].Result.ForeColor = Color.Red;
            _testList[_nextTest].Result.Text = string.Format("FAIL({0}) - {1}. ", 35, Reason);
            StopTest();
        }

        /// <summary>
        /// Pings _pingAddress four times with a 1000 ms timeout, a 32-byte payload, TTL 128 and
        /// don't-fragment set. Every attempt runs, so the returned flag and message come from the
        /// last attempt.
        /// </summary>
        private bool SendPingToRTU(out string resultMessage)
        {
            bool bResult = false;
            resultMessage = "";
            
            IPAddress iPAddr;
            IPAddress.TryParse(_pingAddress, out iPAddr);
            PingOptions poOptions = new PingOptions(128, true);
            Ping pPingSender = new Ping();
            byte[] buffer = new byte[32];
            for (int iRetry = 0; iRetry < 4; iRetry++)
            {
                try
                {
                    PingReply prReply = pPingSender.Send(iPAddr, 1000, buffer, poOptions);
                    if (prReply != null)
                    {
                        switch (prReply.Status)
                        {
                            case IPStatus.Success:
                                resultMessage = string.Format("PASS. Reply from {0}: bytes={1} time={2}ms TTL={3}", prReply.Address, prReply.Buffer.Length, prReply.RoundtripTime, prReply.Options.Ttl);
                                bResult = true;
                                break;
                            case IPStatus.TimedOut:
                                resultMessage = string.Format("FAIL({0}) - Connection has timed out...", 33);
                                bResult = false;
                                break;
                            default:
                                resultMessage = string.Format("FAIL({0}) - Ping failed: {1}", 33, prReply.Status.ToString());
                                bResult = false;
                                break;
                        }
                    }
                    else
                    {
                        resultMessage = "FAIL(35) - Connection failed for an unknown reason...";
                        bResult = false;
                    }
                }
                catch (PingException pe)
                {
                    resultMessage = string.Format("FAIL(35) - Connection Error: {0}", pe.Message);
                    bResult = false;
                }
                catch (SocketException se)
                {
                    resultMessage = string.Format("FAIL(35) - Connection Error: {0}", se.Message);
                    bResult = false;
                }
            }
            return bResult;
        }

        private void btnAll_Click(object sender, EventArgs e)
        {
            // Checks every test in the table; btnNone_Click below clears them the same way.
            foreach (SelfTest s in _testList)
            {
                s.Active.Checked = true;
            }
        }

        private void btnNone_Click(object sender, EventArgs e)
        {
            foreach (SelfTest s in _testList)
            {
                s.Active.Checked = false;
            }
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            // Restart from the first table entry and from the first RTC reading, and blank all
            // previous results.
            _nextTest = 0;
            _rtcTestPass = 0;
            foreach (SelfTest s in _testList)
            {
                s.Result.Text = "";
            }
            _pingAddress = _parent.IPAddress;
            // When Ethernet or RTC is selected, the user confirms settings first; on OK the PC's
            // current time and the entered TCP settings are written to the device and read back,
            // and the entered IP becomes the ping target. On cancel the run still starts, pinging
            // the parent's address.
            if (TestSelected(XL4PacketHandler.SelfTestIds.ETHERNET_SU_TEST) ||
                TestSelected(XL4PacketHandler.SelfTestIds.RTC_TEST))
            {
                frmTestingPreConfigure frm = new frmTestingPreConfigure(_parent.RTUTime, _parent.IPAddress, _parent.NetMask, _parent.Gateway);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    _packetHandler.SendWriteRtuTime(DateTime.Now);
                    _packetHandler.SendWriteTCPSettings(XL4PacketHandler.PortDeviceType.NOTCNFG, frm.IPAddress, frm.NetMask, frm.Gateway, 20000, "", 20000);
                    _packetHandler.SendReadRtuTime();
                    _packetHandler.SendReadTCPSettings();
                    _pingAddress = frm.IPAddress;
                }
            }
            // Subscribed per run and removed in StopTest, so failures outside a run are not
            // reported against a test.
            _packetHandler.PacketReplyFailure += new PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);
            _testRunning = true;
            RunTest();
            // If no test was checked, RunTest has already called StopTest and cleared the flag.
            // ShowDialog is modal, so this call returns only when HidePleaseWait closes the
            // dialog.
            if (_testRunning)
            {
                ShowPleaseWait();
            }
        }

        #endregion

        private void RunTest()
        {
            // Skips unchecked tests; the first checked one is sent and the method returns, leaving
            // _nextTest on it for the reply handlers. Passing the end finishes the run.
            while (_nextTest < _testList.GetLength(0))
            {
                if (_testList[_nextTest].Active.Checked)
                {
                    // The prompt is shown before the command so the user can change connectors
                    // before the device starts that test.
                    CheckForUserInstruction(_testList[_nextTest].Command);
                    _packetHandler.SendProductionTestCommand(_testList[_nextTest].Command, _testList[_nextTest].Timeout);
                    return;
                }
                _nextTest++;
            }
            StopTest();
        }

        private void StopTest()
        {
            // Undoes the per-run subscription from btnRun_Click, then clears the running flag and
            // closes the wait dialog.
            _packetHandler.PacketReplyFailure -= _packetHandler_PacketReplyFailure;
            _testRunning = false;
            HidePleaseWait();
        }

        private void CheckForUserInstruction(byte cmd)
        {
            string text = string.Empty;
            // Only the upper RS232 tests prompt: fit the loop-back connectors before the
            // open-circuit tests, remove them before the short-circuit tests. Each upper test
            // precedes its lower pair in _testList, but the prompt appears only if the upper test
            // is checked.
            switch ((XL4PacketHandler.SelfTestIds)cmd)
            {
                case XL4PacketHandler.SelfTestIds.UPPER_RS232_OC_TEST:
                    {
                        text = "Please ensure that the RS232 port loop back connectors are inserted";
                        break;
                    }
                case XL4PacketHandler.SelfTestIds.UPPER_RS232_SC_TEST:
                    {
                        text = "Please ensure that the RS232 port loop back connectors are removed";
                        break;
                    }
            }

            if (text.Length == 0)
            {
                return;
            }
            MessageBox.Show(text + "\n\nPress OK to continue", "Test Instruction", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void ShowPleaseWait()
        {
            // The null check stops a second dialog opening; the using block disposes it once
            // ShowDialog returns.
            if (_frmPleaseWait == null)
            {
                _frmPleaseWait = new frmPleaseWait();
                _frmPleaseWait.SetTitle("Performing Self Tests");
                using (_frmPleaseWait)
                    _frmPleaseWait.ShowDialog();
            }
        }

        private void HidePleaseWait()
        {
            if (_frmPleaseWait != null)
            {
                // Reset to null so the next run can create a new dialog.
                _frmPleaseWait.Close();
                _frmPleaseWait = null;
            }
        }

        private bool TestSelected(XL4PacketHandler.SelfTestIds id)
        {
            foreach (SelfTest test in _testList)
            {
                // A test counts as selected only if its command byte matches and its checkbox is
                // ticked.
                if (test.Command == (byte)id && test.Active.Checked) return true;
            }
            return false;
        }
    }
}
