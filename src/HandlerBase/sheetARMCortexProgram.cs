using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Runtime;

using VellaZa.Controls;
using Comms.Base;
using Workbench.Base;
using FlashMagicARMCortexNET;

namespace Workbench.HandlerBase
{
    public partial class sheetARMCortexProgram : ProgramSheetBase
    {
        /// <summary>
        /// Raised from FlashMagic's callback on the worker thread. RaiseEvent is expected to
        /// marshal it through _asyncOperation, because the handler touches the wait form.
        /// </summary>
        private event ProgressUpdateDelegate ProgressUpdate;

        /// <summary>
        /// Instance of the FlashMagicARM class that is encapsulated in the dll
        /// </summary>
        private FlashMagic fmCortexARM = new FlashMagic();

        /// <summary>
        /// Required to know the oscillator speed so that the COM port settings are correct. 
        /// </summary>
        private double _oscillatorSpeed = 12.0;

        /// <summary>
        /// The device number - specifies the programming method to use 
        /// </summary>
        private Devices _deviceNumber = Devices.LPC23xx;

        /// <summary>
        /// Reference to the device handler that is calling this sheet (need access to the properties it contains)
        /// </summary>
        private DeviceHandlerBase _parent;

        /// <summary>
        /// The COM port number in use before programming started.
        /// </summary>
        private int _portNo;

        /// <summary>
        /// The signatures that the connected device may report.
        /// </summary>
        private string[] _deviceSignature;


        /// <summary>
        /// Constructor
        /// </summary>
        public sheetARMCortexProgram(DeviceHandlerBase Parent, Comms.Base.PacketHandlerBase pktHandler, double oscillatorSpeed, Devices deviceNumber, string[] deviceSignature)
        {
            InitializeComponent();

            _parent = Parent;
            _packetHandler = pktHandler;
            _oscillatorSpeed = oscillatorSpeed;
            _deviceNumber = deviceNumber;
            _deviceSignature = deviceSignature;

            // Captured on the UI thread so that worker-thread events can be posted back to it.
            _asyncOperation = System.ComponentModel.AsyncOperationManager.CreateOperation(null);
            ThreadComplete += new ThreadCompleteDelegate(sheetProgram_ThreadComplete);
            ProgressUpdate += new ProgressUpdateDelegate(sheetProgram_ProgressUpdate);
        }

        public override void Initialise()
        {
            btnBrowse.Enabled = true;
            _filename = _parent.LastFirmware;
            UpdateFirmwareDetails();
            lblStatus.Text = "";
            lblStatus.ForeColor = SystemColors.ControlText;
        }

        private void UpdateFirmwareDetails()
        {
            if (File.Exists(_filename))
            {
                lblFilename.Text = _filename;
                lblModified.Text = "Last Modified: " + File.GetLastWriteTime(_filename).ToString("dd/MM/yyyy HH:mm:ss");
                btnProgram.Enabled = true;
            }
            else
            {
                lblFilename.Text = "[No file selected]";
                lblModified.Text = "";
                btnProgram.Enabled = false;
            }
        }

        /// <summary>
        /// Click handler for the Program button. This grays-out the Program and Browse buttons, resets the status text
        /// and creates/initialises a new thread in a suspended state. This thread is then executed and runs the state 
        /// machine methods that call FlashMagic programming functions.
        /// </summary>
        private void btnProgram_Click(object sender, EventArgs e)
        {
            btnProgram.Enabled = false;
            btnBrowse.Enabled = false;
            lblStatus.ForeColor = SystemColors.ControlText;
            _verifyRequired = chkVerify.Checked;
            // Recorded before the port is closed so it can be reopened after a successful flash. A
            // value of 0 means no port was in use.
            _portNo = GetCurrentPortNumber();

            // If the port is open then close it.
            if (_packetHandler.IsSerialPortOpen() == true)
            {
                // The port must be released first, because FlashMagic opens the same COM port
                // itself.
                _packetHandler.CloseSerialPort();
            }

            // Start the FlashProgrammer thread
            _state = StateMachine.Connect;
            _smHandlerThread = new Thread(FlashMagicHandler);
            _smHandlerThread.Start();

            _frmPleaseWait = new frmPleaseWait();
            _frmPleaseWait.SetTitle("");
            // ShowDialog blocks this handler until ThreadComplete closes the form. The thread is
            // started first, so its first progress events may arrive before the form is visible.
            using (_frmPleaseWait)
                _frmPleaseWait.ShowDialog();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Search for the hex file.  If none are found then complain to the operator and kill the attempt.
            BrowseForFirmware(_parent.LastFirmware, _parent.DeviceShortName, "hex");
            _parent.LastFirmware = _filename;
            UpdateFirmwareDetails();
        }

        //*********************************************************************************
        // State machine auxiliary methods
        //*********************************************************************************
        protected override bool FMConnect()
        {
            int portNo = _portNo;
            // With no active port, the first FTDI port is tried instead. The device is then
            // reached over that USB adapter, but the port is not reopened afterward.
            if (portNo == 0)
            {
                portNo = GetFirstFTDIPortNumber();
            }

            COMOptions Options = new COMOptions();

            // 38400 is used both as the baud rate and as the maximum baud rate, so no higher speed
            // is negotiated.
            Options.baudrate = 38400;      // Desired Baud rate
            Options.halfduplex = 0;        // Half/Full duplex
            Options.highspeed = 0;         // Enable/Disable high speed mode (False = 115kbps)
            Options.hwconfig = HardwareConfigurations.None;   // Select Hardware Configuration. Can be one of the following: NONE, RTS+DTR, INVERTED_RTS+DTR, RTS+INVERTED_DTR, INVERTED_RTS+INVERTED_DTR, RTS_only, INVERTED_RTS_only
            Options.interfacetype = Interfaces.C_RS232;   // Interface type(0 - RS232, 1 - RS485, 3 - I2C) 
            Options.hwt1 = 240;         // First hardware parameter
            Options.hwt2 = 120;         // Second hardware parameter 
            Options.maxbaudrate = 38400; // Theoretical maximum Baud rate 
            // The oscillator frequency is given in MHz, which is why the default field value is
            // 12.0.
            Options.osc = _oscillatorSpeed;           // Oscillator Frequency
            Options.port = portNo;            // COM Port number to connect to
            Options.selecteddevice = _deviceNumber;  // Selected Device
            Options.usinginterface = 0;   // Not used (set to 0)

            // Connect to the device and read its signature
            try
            {
                // Open the connection
                fmCortexARM.Connect(Options);

                // Check signature
                bool bSigOk = false;
                string SigRead = fmCortexARM.ReadSignature();
                // Any one match in the list is accepted. A null or empty list means no signature
                // can match, so connection always fails.
                foreach (string sig in _deviceSignature)
                {
                    if (SigRead == sig)
                    {
                        bSigOk = true;
                        break;
                    }
                }
                if (!bSigOk)
                {
                    // If we report an error here then the device is not what we expect.  This constitutes a failure to connect. 
                    _errorMsg = "Connection Failed: Connected Device is not a " + this._parent.DeviceName;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // This depends on FlashMagic's exception text. Messages mentioning "autobaud"
                // point to the ISP jumpers rather than to power or cabling.
                if (ex.Message.Contains("autobaud"))
                {
                    _errorMsg = "Connection Failed: Check that the ISP jumpers are on";
                }
                else
                {
                    _errorMsg = "Connection Failed: Check that the " + this._parent.DeviceShortName + " device is connected and powered.";
                }
                return false;
            }

            return true;
        }

        protected override bool FMErase()
        {
            // Erase the flash memory
            try
            {
                // While erasing change the communications timeout period temporarily from the usual 1 sec to 
                // 4 secs to avoid false "Communications Timeout" errors.  PLEASE DON'T FORGET TO CHANGE IT BACK!!!
                fmCortexARM.SetTimeouts(4, 8);

                // Erase all flash prior to programming
                fmCortexARM.Erase(EraseTypes.EraseAllSectorsEraseCodeMemory, 0, 0, new FlashMagic.PROGRESSFUNC(ProgressHandler), StateMachine.Erase, _filename);

                // Restore the timeouts to the default
                fmCortexARM.SetDefaultTimeouts();
            }
            catch (Exception ex)
            {
                _errorMsg = ex.ToString();
                return false;
            }
            return true;
        }

        protected override bool FMProgram()
        {
            // Program the hex file
            try
            {
                // FlashMagic's progress callback passes StateMachine.Program back as
                // CallbackParam, and ProgressHandler uses it to pick the title text.
                fmCortexARM.Program(_filename, 0, 1, (byte)0xFF, 0, null, null, 0, ProgrammingFinishingOptions.None, ProgrammingOptions.Prog_entire_sector, new FlashMagic.PROGRESSFUNC(ProgressHandler), StateMachine.Program);
            }
            catch (Exception ex)
            {
                _errorMsg = ex.ToString();
                return false;
            }
            return true;
        }

        protected override bool FMVerify()
        {
            // Verify the hex file
            try
            {
                // This only runs when _verifyRequired was set from the checkbox at the moment
                // Program was clicked.
                fmCortexARM.Verify(_filename, 1, new FlashMagic.PROGRESSFUNC(ProgressHandler), StateMachine.Verify);
            }
            catch (Exception ex)
            {
                _errorMsg = ex.ToString();
                return false;
            }
            return true;
        }

        //*********************************************************************************
        // Worker thread procedure ...
        //*********************************************************************************
        private int ProgressHandler(OperationStatus Status, UInt32 Value, UInt32 Value2, object CallbackParam)
        {
            RaiseEvent(ProgressUpdate, CallbackParam, Value);
            // A nonzero return tells FlashMagic to continue. Returning 0 would abort the
            // operation.
            return 1;
        }

        private void sheetProgram_ProgressUpdate(StateMachine State, UInt32 Value)
        {
            switch (State)
            {
                case StateMachine.Erase:
                    // For erase, Value is a sector number and is shown in decimal. For program and
                    // verify it is an address and is shown as 8 hex digits.
                    _frmPleaseWait.SetTitle(String.Format("Erasing Sector: {0}", Value));
                    break;
                case StateMachine.Program:
                    _frmPleaseWait.SetTitle(String.Format("Programming Block: 0x{0:X8}", Value));
                    break;
                case StateMachine.Verify:
                    _frmPleaseWait.SetTitle(String.Format("Verifying Block: 0x{0:X8}", Value));
                    break;
            }
        }

        private void sheetProgram_ThreadComplete()
        {
            _frmPleaseWait.Close();
            _frmPleaseWait = null;

            // Disconnect runs on both success and failure paths, and always before the COM port is
            // reopened.
            fmCortexARM.Disconnect();

            // The state machine only reaches End if every step succeeded. Any other state is
            // treated as a failure.
            if (_state == StateMachine.End)
            {
                lblStatus.Text = "Programming Success";
                lblStatus.ForeColor = Color.DarkGreen;

                if (_portNo > 0)
                {
                    // Restore the serial port and status updates.
                    _packetHandler.OpenPort("COM" + _portNo);
                }
            }
            else
            {
                lblStatus.Text = String.Format("Programming Failed\n\n{0}", this._errorMsg);
                lblStatus.ForeColor = Color.Red;

                // As we are unable to recover the device attempt to force the GUI to go offline.
                _parent.MakeOffline();
            }

            btnProgram.Enabled = true;
            btnBrowse.Enabled = true;
        }
    }
}
