/*
 * Provides the DLP sheet of the XL4 GUI: a property grid showing DLP state, rate and run
 * statistics, plus buttons to load, start or stop, and clear a DLP and to reset its stats. All
 * traffic goes through the shared XL4PacketHandler; send methods issue requests, and the four
 * hooked reply events update _sheetProps and the grid. While the sheet is selected and the parent
 * is online, a one-second timer polls the DLP statistics. Loading a file stops that timer, sends
 * the file in 200-byte segments with one segment per acknowledgement, and shows a modal wait form
 * until the final empty segment is acknowledged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using VellaZa.Controls;
using Workbench.HandlerBase;
using Workbench.XL4;

namespace Workbench.XL4
{
    using Comms.XL4;

    public class sheetDLP : CustomSheetBase
    {
        private const string Category = "DLP";

        // Handler
        guiXL4 _parent;
        private XL4PacketHandler _packetHandler = null;
        private sheetDLPProperties _sheetProps;

        // Data
        private int _dlpUploadSegNo;
        private string _dlpUploadFilename = String.Empty;
        protected frmPleaseWait _frmPleaseWait;
        private Timer _tmrUpdatePackets;

        /// <summary>
        /// Buttons start disabled and the timer starts stopped; LoadComplete later enables the
        /// buttons and SheetSelected starts polling.
        /// </summary>
        public sheetDLP(guiXL4 Parent, XL4PacketHandler pktHandler)
            : base() // Everything else done in the sheet conextor
        {
            InitializeComponent();

            _sheetProps = new sheetDLPProperties(this);

            _parent = Parent;
            _packetHandler = pktHandler;

            InitialisePacketHandlers();

            pgSettings.SelectedObject = _sheetProps;
            // Set after InitializeComponent, so it replaces the designer's ControlDark.
            pgSettings.DisabledForeColor = SystemColors.ControlText;
            pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(pgSettings_PropertyChanged);

            EnableButtons(false);

            _tmrUpdatePackets = new Timer();
            _tmrUpdatePackets.Tick += new EventHandler(_tmrUpdatePackets_Tick);
            _tmrUpdatePackets.Interval = 1000;
            _tmrUpdatePackets.Stop();
        }


        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketReadStatusReply += new PacketReadStatusReplyDelegate(_packetHandler_PacketReadStatusReply);
            _packetHandler.PacketReadRTCCalibrationReply += new PacketReadRTCCalibrationReplyDelegate(_packetHandler_PacketReadRTCCalibrationReply);
            _packetHandler.PacketReadDLPStatsReply += new PacketReadDLPStatsReplyDelegate(_packetHandler_PacketReadDLPStatsReply);
            _packetHandler.PacketWriteDLPUploadSegmentReply += new PacketWriteDLPUploadSegmentReplyDelegate(_packetHandler_PacketWriteDLPUploadSegmentReply);
        }

        /// <summary>
        /// Polling starts only when online. Offline, the buttons are disabled instead and the timer
        /// is not started.
        /// </summary>
        public override void SheetSelected()
        {
            if (_parent.IsOnline)
            {
                _tmrUpdatePackets.Start();
            }
            else
            {
                EnableButtons(false);
            }
        }

        public override void SheetDeselected()
        {
            _tmrUpdatePackets.Stop();
        }

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        private void EnableButtons(bool value)
        {
            btnClearDLP.Enabled = value;
            btnLoadDLP.Enabled = value;
            btnResetStats.Enabled = value;
            btnStopDLP.Enabled = value;
        }

        /// <summary>
        /// Runs every 1000 ms and stops itself once the parent goes offline. It resumes only
        /// through SheetSelected or the end of an upload.
        /// </summary>
        private void _tmrUpdatePackets_Tick(object sender, EventArgs e)
        {
            if (!_parent.IsOnline)
            {
                _tmrUpdatePackets.Stop();
            }
            else
            {
                // Send a request for DLP stats
                _packetHandler.SendReadDLPStatistics();
            }
        }

        /// <summary>
        /// Any edit in the grid resends the rate, whichever property changed.
        /// </summary>
        private void pgSettings_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            // Send new DLP rate to RTU
            SendDLPRate();
        }

        #region "ISheetPlugin"

        /// <summary>
        /// Requests the RTC calibration; the rate arrives later in the calibration reply, not in
        /// this return value.
        /// </summary>
        public int LoadRTUData()
        {
            // Load the DLP Rate Setting
            _packetHandler.SendReadRTCCalibration();
            return 1;
        }

        public int SaveRTUData()
        {
            // Send new DLP rate to RTU
            SendDLPRate();
            return 0;
        }

        public void LoadComplete()
        {
            EnableButtons(true);
            UpdateStopButtonText();
        }
        
        #endregion

        #region "Packet Handlers"

        private void _packetHandler_PacketReadStatusReply(int clkResets, int extResets, int pwrResets, int commsFails, int adcBattery, int enableFlags, int healthFlags, int rtuAddress, int temperature, int minTemp, int maxTemp)
        {
            // Bit 5 of enableFlags marks a loaded DLP and bit 1 a running one. For example, 0x22
            // gives "DLP Loaded"/"Running" and 0x20 gives "DLP Loaded"/"Stopped". 0x02 gives "No
            // DLP"/"N/A", because bit 1 is ignored without bit 5.
            if ((enableFlags & (1 << 5)) == 0)
            {
                _sheetProps.DLPState = "No DLP";
                _sheetProps.DLPRunning = "N/A";
            }
            else
            {
                _sheetProps.DLPState = "DLP Loaded";

                if ((enableFlags & (1 << 1)) > 0)
                {
                    _sheetProps.DLPRunning = "Running";
                }
                else
                {
                    _sheetProps.DLPRunning = "Stopped";
                }
            }

            pgSettings.Refresh();

            // The DLPRunning text set above decides the stop button's label and which buttons are
            // enabled.
            UpdateStopButtonText();
        }

        private void _packetHandler_PacketReadRTCCalibrationReply(int timeAdjust, int rtcAdjustValue, int dlpRate)
        {
            // The grid shows ten times the device value, so a reply of 50 shows as 500.
            // SendDLPRate divides by 10 to undo this.
            _sheetProps.DLPRate = dlpRate * 10;

            // Need to call this to reset the timer
            _parent.PacketReceived();
        }

        private void _packetHandler_PacketReadDLPStatsReply(uint execCount, uint totalTime, uint milliCount, byte minTime, byte maxTime)
        {
            _sheetProps.ExecCount = execCount;
            _sheetProps.TotalTime = totalTime;
            _sheetProps.MinTime = minTime;
            _sheetProps.MaxTime = maxTime;

            pgSettings.Refresh();
        }


        #endregion

        #region "Property Grid"

        /// <summary>
        /// "N/A" disables the clear and start buttons, and "Running" offers stop. Any other text,
        /// including "Stopped" or a value not yet set, offers start. btnStopDLP_Click reads this
        /// label back, so the label and the command must stay matched.
        /// </summary>
        private void UpdateStopButtonText()
        {
            switch (_sheetProps.DLPRunning)
            {
                case ("N/A"):
                    btnClearDLP.Enabled = false;
                    btnStopDLP.Enabled = false;
                    btnStopDLP.Text = "Start DLP";
                    break;

                case ("Running"):
                    btnClearDLP.Enabled = true;
                    btnStopDLP.Enabled = true;
                    btnStopDLP.Text = "Stop DLP";
                    break;

                default:
                    btnClearDLP.Enabled = true;
                    btnStopDLP.Enabled = true;
                    btnStopDLP.Text = "Start DLP";
                    break;
            }
        }

        private void btnResetStats_Click(object sender, EventArgs e)
        {
            _packetHandler.SendClearDLPStats();
        }

        private void btnClearDLP_Click(object sender, EventArgs e)
        {
            // The Clear button sends control code 3; the status read that follows refreshes
            // DLPState and the buttons.
            _packetHandler.SendControlDLP(3, 0);
            _packetHandler.SendReadRtuStatus();
        }

        private void btnStopDLP_Click(object sender, EventArgs e)
        {
            // The label chooses the code: "Stop DLP" sends 2, and any other label sends 1. Both
            // pass a rate of 0, and the status read afterwards updates the label through the
            // status reply.
            if (btnStopDLP.Text == "Stop DLP")
            {
                _packetHandler.SendControlDLP(2, 0);
            }
            else
            {
                _packetHandler.SendControlDLP(1, 0);
            }
            _packetHandler.SendReadRtuStatus();
        }


        /// <summary>
        /// Divides the grid rate by 10 with integer division, so 500 gives 50 and 505 also gives
        /// 50, and the byte cast keeps only the low 8 bits. It sends code 2 when stopped and 1
        /// otherwise, matching the stop and start button codes for the current state. It then
        /// rereads status and calibration so the grid shows what the device accepted.
        /// </summary>
        public void SendDLPRate()
        {
            int dlpRate = _sheetProps.DLPRate;

            dlpRate = dlpRate / 10;

            if (_sheetProps.DLPRunning == "Stopped")
            {
                _packetHandler.SendControlDLP(2, (byte)dlpRate);
            }
            else
            {
                _packetHandler.SendControlDLP(1, (byte)dlpRate);
            }

            _packetHandler.SendReadRtuStatus();
            _packetHandler.SendReadRTCCalibration();
        }

        #endregion

        #region Access RTU Configration
        
        public void SaveToDisk(IniFile saveFile)
        {
            // Saves the rate in the grid's units, ten times the device value, under section "DLP"
            // and key "Rate".
            saveFile.IniWriteValue(Category, "Rate", _sheetProps.DLPRate.ToString());
        }

        public void LoadFromDisk(IniFile loadFile)
        {
            // A missing key yields 500, in the same grid units.
            _sheetProps.DLPRate = loadFile.IniReadInt(Category, "Rate", 500);
            pgSettings.Refresh();
        }

        #endregion

        #region Load DLP

        private void btnLoadDLP_Click(object sender, EventArgs e)
        {
            // Select File
            OpenFileDialog fileDlg = new OpenFileDialog();

            fileDlg.Filter = "DLP Files (*.dlp)|*.dlp";
            fileDlg.Title = "Select a DLP to upload";

            fileDlg.Multiselect = false;
            fileDlg.CheckFileExists = true;

            if (fileDlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // If selected start uploading it
            _tmrUpdatePackets.Stop();

            _dlpUploadSegNo = 0;
            _dlpUploadFilename = fileDlg.FileName;

            // The first segment is sent before the wait form exists. The modal ShowDialog then
            // blocks until the reply handler closes the form after the last segment, and the using
            // block disposes it.
            SendDLPSegment();

            _frmPleaseWait = new frmPleaseWait();
            _frmPleaseWait.SetTitle("Uploading DLP");
            using (_frmPleaseWait)
                _frmPleaseWait.ShowDialog();
        }

        private void SendDLPSegment()
        {
            // Reopens the file on every call and reads the segment at offset _dlpUploadSegNo *
            // 200. For a 450-byte file, the first three calls read 200, 200 and 50 bytes and send
            // numbers 1, 2 and 3. The fourth call finds -150 bytes left, marks the upload
            // complete, reads 0 bytes and sends number 0 with an empty buffer as the end marker.
            using (BinaryReader br = new BinaryReader(File.Open(_dlpUploadFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                int fileSize = (int)br.BaseStream.Length;
                int startAdd = _dlpUploadSegNo * 200;

                br.BaseStream.Seek(startAdd, SeekOrigin.Begin);

                int segmentSize = fileSize - startAdd;
                bool complete = false;

                // Completion is decided before the clamps below, so a file whose length is an
                // exact multiple of 200 still gets its empty final segment.
                if (segmentSize <= 0)
                {
                    complete = true;
                }

                if (segmentSize > 200)
                {
                    segmentSize = 200;
                }

                if (segmentSize < 0)
                {
                    segmentSize = 0;
                }

                byte[] buffer = br.ReadBytes(segmentSize);

                // Incremented before sending, so data segments are numbered from 1 and 0 is left
                // for the end marker.
                _dlpUploadSegNo++;

                if (complete)
                {
                    _dlpUploadSegNo = 0;
                }

                _packetHandler.SendUploadDLPSegment((byte)_dlpUploadSegNo, buffer);
            }
        }

        private void _packetHandler_PacketWriteDLPUploadSegmentReply()
        {
            // Zero means the acknowledged segment was the end marker; otherwise the next segment
            // goes out. Only one segment is ever awaiting a reply.
            if (_dlpUploadSegNo == 0)
            {
                _frmPleaseWait.Close();
                _frmPleaseWait = null;

                _packetHandler.SendReadRtuStatus();
                _tmrUpdatePackets.Start();
            }
            else
            {
                SendDLPSegment();
            }
        }
        #endregion

        #region Designer Junk

        private IContainer components = null;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Button btnLoadDLP;
        private Button btnClearDLP;
        private Button btnResetStats;
        private Button btnStopDLP;
        private System.Windows.Forms.Label lblPortUsage;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout places the grid across the top and the four buttons along the bottom,
        /// and wires each button's Click to its handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.btnLoadDLP = new System.Windows.Forms.Button();
            this.btnClearDLP = new System.Windows.Forms.Button();
            this.btnResetStats = new System.Windows.Forms.Button();
            this.btnStopDLP = new System.Windows.Forms.Button();
            this.lblPortUsage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsHeight = 65;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 32);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.MoveThenEdit;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 302);
            this.pgSettings.TabIndex = 8;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.DisplayThenNextLine;
            // 
            // btnLoadDLP
            // 
            this.btnLoadDLP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLoadDLP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoadDLP.Location = new System.Drawing.Point(361, 351);
            this.btnLoadDLP.Name = "btnLoadDLP";
            this.btnLoadDLP.Size = new System.Drawing.Size(98, 24);
            this.btnLoadDLP.TabIndex = 17;
            this.btnLoadDLP.Text = "Load DLP";
            this.btnLoadDLP.UseVisualStyleBackColor = true;
            this.btnLoadDLP.Click += new System.EventHandler(this.btnLoadDLP_Click);
            // 
            // btnClearDLP
            // 
            this.btnClearDLP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearDLP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClearDLP.Location = new System.Drawing.Point(153, 351);
            this.btnClearDLP.Name = "btnClearDLP";
            this.btnClearDLP.Size = new System.Drawing.Size(98, 24);
            this.btnClearDLP.TabIndex = 18;
            this.btnClearDLP.Text = "Clear DLP";
            this.btnClearDLP.UseVisualStyleBackColor = true;
            this.btnClearDLP.Click += new System.EventHandler(this.btnClearDLP_Click);
            // 
            // btnResetStats
            // 
            this.btnResetStats.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnResetStats.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnResetStats.Location = new System.Drawing.Point(15, 351);
            this.btnResetStats.Name = "btnResetStats";
            this.btnResetStats.Size = new System.Drawing.Size(98, 24);
            this.btnResetStats.TabIndex = 19;
            this.btnResetStats.Text = "Reset Stats";
            this.btnResetStats.UseVisualStyleBackColor = true;
            this.btnResetStats.Click += new System.EventHandler(this.btnResetStats_Click);
            // 
            // btnStopDLP
            // 
            this.btnStopDLP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStopDLP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStopDLP.Location = new System.Drawing.Point(257, 351);
            this.btnStopDLP.Name = "btnStopDLP";
            this.btnStopDLP.Size = new System.Drawing.Size(98, 24);
            this.btnStopDLP.TabIndex = 20;
            this.btnStopDLP.Text = "Stop DLP";
            this.btnStopDLP.UseVisualStyleBackColor = true;
            this.btnStopDLP.Click += new System.EventHandler(this.btnStopDLP_Click);
            // 
            // lblPortUsage
            // 
            this.lblPortUsage.AutoSize = true;
            this.lblPortUsage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPortUsage.Location = new System.Drawing.Point(4, 8);
            this.lblPortUsage.Name = "lblPortUsage";
            this.lblPortUsage.Size = new System.Drawing.Size(249, 16);
            this.lblPortUsage.TabIndex = 39;
            this.lblPortUsage.Text = "Downloadable Program Configuration";
            // 
            // sheetDLP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblPortUsage);
            this.Controls.Add(this.btnStopDLP);
            this.Controls.Add(this.btnResetStats);
            this.Controls.Add(this.btnClearDLP);
            this.Controls.Add(this.btnLoadDLP);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetDLP";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
