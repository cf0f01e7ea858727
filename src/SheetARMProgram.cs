/*
 * Programs firmware into an ARM device through the FlashMagic library, filling in the step methods
 * of ProgramSheetBase. The Program button records the verify choice and port, closes the packet
 * handler's serial port, sets Connect and starts the handler thread, then blocks in a modal wait
 * form. Library progress callbacks and the final ThreadComplete are posted to the UI thread, which
 * updates the wait form's title. On completion the thread closes that form, disconnects, reports
 * the result and either reopens the port or takes the parent offline.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using VellaZa.Controls;
using Comms.Helper;
using Comms.Base;
using FlashMagicARMNET;

namespace Workbench.HandlerBase
{
	/// <summary>
	/// Sheet for programming firmware into an ARM based device.
	/// </summary>
	public class sheetARMProgram : Workbench.HandlerBase.ProgramSheetBase
	{
        private Workbench.Base.DeviceHandlerBase _parent;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnProgram;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblFilename;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.CheckBox chkVerify;
		private System.Windows.Forms.Label lblModified;
		private System.Windows.Forms.Label lblStatus;
		private System.ComponentModel.IContainer components;
        private event ProgressUpdateDelegate ProgressUpdate;
        private FlashMagicARMNET.FlashMagic fmARM = new FlashMagic();
        /// <summary>
        /// Overwritten by the constructor and handed to the library as its osc option.
        /// </summary>
        private double _oscillatorSpeed = 10;
        /// <summary>
        /// The port in use before programming. 0 means none, which makes FMConnect fall back to the
        /// first FTDI port and stops the port being reopened after success.
        /// </summary>
        private int _portNo;
        private Devices _deviceNumber = Devices.Unknown;
        /// <summary>
        /// Connect succeeds only if the read signature equals one of these strings exactly.
        /// </summary>
        private string[] _deviceSignature;

		public sheetARMProgram(
			Workbench.Base.DeviceHandlerBase Parent,
            Comms.Base.PacketHandlerBase pktHandler,
			double oscillatorSpeed,
			FlashMagicARMNET.Devices deviceNumber,
			string[] deviceSignature)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            _parent = Parent;
            _packetHandler = pktHandler;
            _oscillatorSpeed = oscillatorSpeed;
            _deviceNumber = deviceNumber;
            _deviceSignature = deviceSignature;
			// Captures the current synchronization context, so the sheet must be built on the UI
			// thread for the event handlers to touch controls safely.
			_asyncOperation = AsyncOperationManager.CreateOperation(null);

            ThreadComplete += new ThreadCompleteDelegate(sheetProgram_ThreadComplete);
            ProgressUpdate += new ProgressUpdateDelegate(sheetProgram_ProgressUpdate);
		}

        public override void Initialise()
		{
            // Only btnBrowse is enabled here; btnProgram's state is set by UpdateFirmwareDetails
            // below.
            btnBrowse.Enabled = true;

            _filename = _parent.LastFirmware;
            UpdateFirmwareDetails();

            lblStatus.Text = "";
            lblStatus.ForeColor = System.Drawing.SystemColors.ControlText;
		}

        void UpdateFirmwareDetails()
        {
            // Program stays disabled unless the file exists, so a stale LastFirmware path cannot
            // be programmed.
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
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sheetARMProgram));
            this.label1 = new System.Windows.Forms.Label();
            this.btnProgram = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblFilename = new System.Windows.Forms.Label();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.chkVerify = new System.Windows.Forms.CheckBox();
            this.lblModified = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(15, 87);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(413, 32);
            this.label1.TabIndex = 2;
            this.label1.Text = "Warning: Do not disconnect the device whilst it is programming.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnProgram
            // 
            this.btnProgram.Image = ((System.Drawing.Image)(resources.GetObject("btnProgram.Image")));
            this.btnProgram.Location = new System.Drawing.Point(18, 224);
            this.btnProgram.Name = "btnProgram";
            this.btnProgram.Size = new System.Drawing.Size(108, 29);
            this.btnProgram.TabIndex = 7;
            this.btnProgram.Text = "Program";
            this.btnProgram.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnProgram.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnProgram.UseVisualStyleBackColor = true;
            this.btnProgram.Click += new System.EventHandler(this.btnProgram_Click);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(15, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(385, 39);
            this.label2.TabIndex = 1;
            this.label2.Text = "Ensure the device is connected via USB and powered. Then select the desired firmw" +
                "are file from your disk and press the Program button.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(4, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(127, 16);
            this.label3.TabIndex = 0;
            this.label3.Text = "Firmware Upgrade";
            // 
            // lblFilename
            // 
            this.lblFilename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFilename.AutoEllipsis = true;
            this.lblFilename.Location = new System.Drawing.Point(132, 138);
            this.lblFilename.Name = "lblFilename";
            this.lblFilename.Size = new System.Drawing.Size(296, 18);
            this.lblFilename.TabIndex = 4;
            this.lblFilename.Text = "[no file selected]";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Image = ((System.Drawing.Image)(resources.GetObject("btnBrowse.Image")));
            this.btnBrowse.Location = new System.Drawing.Point(18, 138);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(108, 29);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnBrowse.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // chkVerify
            // 
            this.chkVerify.AutoSize = true;
            this.chkVerify.Checked = true;
            this.chkVerify.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkVerify.Location = new System.Drawing.Point(18, 192);
            this.chkVerify.Name = "chkVerify";
            this.chkVerify.Size = new System.Drawing.Size(139, 17);
            this.chkVerify.TabIndex = 6;
            this.chkVerify.Text = "Verify after programming";
            this.chkVerify.UseVisualStyleBackColor = true;
            // 
            // lblModified
            // 
            this.lblModified.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblModified.AutoEllipsis = true;
            this.lblModified.Location = new System.Drawing.Point(132, 156);
            this.lblModified.Name = "lblModified";
            this.lblModified.Size = new System.Drawing.Size(296, 18);
            this.lblModified.TabIndex = 5;
            this.lblModified.Text = "Modified: ";
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.AutoEllipsis = true;
            this.lblStatus.Location = new System.Drawing.Point(15, 260);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(413, 46);
            this.lblStatus.TabIndex = 8;
            this.lblStatus.Text = "Programming Failed!\r\n\r\nError Code goes here";
            // 
            // sheetARMProgram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblModified);
            this.Controls.Add(this.chkVerify);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lblFilename);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnProgram);
            this.Controls.Add(this.label1);
            this.Name = "sheetARMProgram";
            this.Size = new System.Drawing.Size(446, 354);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void btnProgram_Click(object sender, System.EventArgs e)
        {
            btnProgram.Enabled = false;
            btnBrowse.Enabled = false;
            lblStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            // Copied to the shared field before the thread starts, so the handler never reads the
            // checkbox from the worker thread.
            _verifyRequired = chkVerify.Checked;

            // Taken before the port is closed, and used later both to connect and to reopen the
            // port.
            _portNo = GetCurrentPortNumber();
            // We must close the serial port if it is open.
            // This is so we can take the port over.
            if (_packetHandler.IsSerialPortOpen())
                _packetHandler.CloseSerialPort();

            // Set before Start, because a thread started in Idle would only poll.
            _state = StateMachine.Connect;
            _smHandlerThread = new Thread(FlashMagicHandler);
            _smHandlerThread.Start();
            // Posted progress and completion callbacks run on this UI thread, which is busy in
            // this handler until ShowDialog pumps messages, so the form exists before they use it.
            _frmPleaseWait = new frmPleaseWait();
            _frmPleaseWait.SetTitle("");
            // ShowDialog returns when sheetProgram_ThreadComplete closes the form, and the using
            // block then disposes it.
            using (_frmPleaseWait)
                _frmPleaseWait.ShowDialog();
        }

        private void btnBrowse_Click(object sender, System.EventArgs e)
        {
            BrowseForFirmware(_parent.LastFirmware, _parent.DeviceShortName, "hex");
            // After a cancel _filename still equals LastFirmware, so this assignment changes
            // nothing.
            _parent.LastFirmware = _filename;
            UpdateFirmwareDetails();
        }

        protected override bool FMConnect()
        {
            int port = _portNo;
            // With no known port, the first FTDI port is tried, and it may itself be 0 if none is
            // found.
            if (port == 0)
                port = GetFirstFTDIPortNumber();

            COMOptions options = new COMOptions();
            options.baudrate = 38400;
            options.halfduplex = 0;
            options.highspeed = 0;
            options.hwconfig = HardwareConfigurations.DTR_nRESET_RTS_P2_0;
            options.interfacetype = Interfaces.Rs232;
            options.hwt1 = 240;
            options.hwt2 = 120;
            options.maxbaudrate = 38400; 
            options.osc = _oscillatorSpeed;
            options.port = port;
            options.selecteddevice = _deviceNumber;
            options.usinginterface = 0;

            try
            {
                fmARM.Connect(options);

                // Check that the connected device has one of the expected signatures.
                bool matched = false;
                // The signature comes from the device after Connect, and each entry in
                // _deviceSignature is compared to it in turn.
                string sig = fmARM.ReadSignature();
                foreach (string signature in _deviceSignature)
                {
                    if (sig == signature)
                    {
                        matched = true;
                        break;
                    }
                }

                if (!matched)
                {
                    _errorMsg = "Connection Failed: Connected Device is not a " + _parent.DeviceName;
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // A message containing autobaud gives the ISP jumper hint, while any other
                // failure, including a null signature list, gives the generic connection message.
                if (e.Message.Contains("autobaud"))
                    _errorMsg = "Connection Failed: Check that the ISP jumpers are on";
                else
                    _errorMsg = "Connection Failed: Check that the " + _parent.DeviceShortName + " is connected and powered";
            }
            return false;
        }

        protected override bool FMErase()
        {
            try
            {
                // Timeouts are widened only around the erase and restored on success; if Erase
                // throws, the restore call is skipped.
                fmARM.SetTimeouts(4, 8);
                // The StateMachine.Erase argument comes back as the callback parameter, so
                // ProgressHandler knows which step is reporting.
                fmARM.Erase((EraseTypes)(-2), 0, 0, this.ProgressHandler, StateMachine.Erase, _filename);
                fmARM.SetDefaultTimeouts();
                return true;
            }
            catch (Exception e)
            {
                _errorMsg = e.ToString();
                return false;
            }
        }

        protected override bool FMProgram()
        {
            try
            {
                // StateMachine.Program is passed back as the callback parameter, tagging progress
                // values as block addresses.
                fmARM.Program(
                    _filename, // filenames
                    0,			// format
                    1,			// erase the sectors first
                    255,		// fill up the remaining bytes in the upper bank
                    0,			// do not use the file addresses
                    null,		// pathnames
                    null,		// filenames
                    0,			// program flash, not RAM
                    0,			// don't read the file checksum
                    0,			// do not f1ush the cache
                    this.ProgressHandler,
                    StateMachine.Program
                    );

                return true;
            }
            catch (Exception e)
            {
                _errorMsg = e.ToString();
                return false;
            }
        }

        protected override bool FMVerify()
        {
            try
            {
                // The Verify tag makes progress show as verified block addresses.
                fmARM.Verify(
                    _filename,			// filenames
                    1,					// verify format
                    this.ProgressHandler,
                    StateMachine.Verify
                    );

                return true;
            }
            catch (Exception e)
            {
                _errorMsg = e.ToString();
                return false;
            }
        }

        private int ProgressHandler(
			OperationStatus Status,
			UInt32 Value,
            UInt32 Value2,
			Object CallbackParam)
		{
			// CallbackParam is the boxed StateMachine tag passed to the library call.
			// DynamicInvoke unpacks the array into the State and Value parameters of
			// ProgressUpdateDelegate on the UI thread.
			RaiseEvent(ProgressUpdate, new Object[] { CallbackParam, Value });
			return 1;
		}

        private void sheetProgram_ProgressUpdate(Workbench.HandlerBase.ProgramSheetBase.StateMachine State, UInt32 Value)
        {
			// Erase shows a decimal sector number, while Program and Verify show the value as
			// eight hex digits; for example 4096 becomes Programming Block: 0x00001000.
			switch (State)
			{
				case HandlerBase.ProgramSheetBase.StateMachine.Erase:
					_frmPleaseWait.SetTitle(string.Format("Erasing Sector: {0}", Value));
					break;
				case HandlerBase.ProgramSheetBase.StateMachine.Program:
					_frmPleaseWait.SetTitle(string.Format("Programming Block: 0x{0:X8}", Value));
					break;
				case HandlerBase.ProgramSheetBase.StateMachine.Verify:
					_frmPleaseWait.SetTitle(string.Format("Verifying Block: 0x{0:X8}", Value));
					break;
			}      
		}

        private void sheetProgram_ThreadComplete()
        {
            // Closing the form ends ShowDialog in btnProgram_Click, and the field is cleared after
            // that.
            _frmPleaseWait.Close();
            _frmPleaseWait = null;
            // Disconnects on success and on failure, before the port is handed back to the packet
            // handler.
            fmARM.Disconnect();

            if (_state == HandlerBase.ProgramSheetBase.StateMachine.End)
            {
                lblStatus.Text = "Programming Success";
                lblStatus.ForeColor = Color.DarkGreen;

                if (_portNo > 0)
                    _packetHandler.OpenPort("COM" + _portNo);
            }
            else
            {
                lblStatus.Text = string.Format("Programming Failed\n\n{0}", _errorMsg);
                lblStatus.ForeColor = Color.Red;

                // On failure the port is not reopened and the parent is switched offline instead.
                _parent.MakeOffline();
            }

            // Both buttons are re-enabled whatever the outcome, so another attempt can be made.
            btnProgram.Enabled = true;
            btnBrowse.Enabled = true;
        }
	}
}
