/*
 * Reads logged records from the unit through a chain of request and reply packets, and collects
 * them as text lines that can be saved. The read button sends a request for the chosen format and
 * time range, and each reply handler then sends the next packet. The request reply asks for a
 * record, the record reply appends it and sends an acknowledge, and the acknowledge reply either
 * asks for another record or ends the read. The _reading flag gates every handler, so replies that
 * arrive when no read is in progress, or after the connection drops, are ignored.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Comms.XL4;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
    /// <summary>
    /// Data logging sheet: requests the unit's logged records (all of them for RAW, or between two
    /// times for HDI and STRING), reads them one by one with an acknowledge after each, and saves
    /// them to a text file.
    /// </summary>
    public class sheetDataLogging : CustomSheetBase
    {
        #region Members
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        /// <summary>
        /// Captured when a read starts, so changing the combo box during a read does not change how
        /// the incoming records are shown.
        /// </summary>
        private XL4PacketHandler.DATALOGGNIG_RECORDFORMAT _format;
        /// <summary>
        /// The remaining count from the unit's last record reply. Zero ends the read at the next
        /// acknowledge reply.
        /// </summary>
        private UInt32 _recordsRemaining = 0;
        private int _recordsRead = 0;
        private bool _reading = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblFormat;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ComboBox cboFormat;
        private System.Windows.Forms.DateTimePicker dtpStart;
        private System.Windows.Forms.DateTimePicker dtpStop;
        private System.Windows.Forms.TextBox txtRecords;
        private Workbench.Controls.FeedbackButton btnRead;
        private Workbench.Controls.FeedbackButton btnSave;
        #endregion

        #region Constructors
        public sheetDataLogging(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();
            _parent = Parent;
            _packetHandler = pktHandler;

            cboFormat.Items.AddRange(Enum.GetNames(typeof(XL4PacketHandler.DATALOGGNIG_RECORDFORMAT)));
            // The items are the enum names in value order, so this index, and the cast back in
            // btnRead_Click, hold only while the enum values run 0, 1, 2 with no gaps. The change
            // handler is already wired, so this assignment also runs it and enables the date
            // pickers.
            cboFormat.SelectedIndex = (int)XL4PacketHandler.DATALOGGNIG_RECORDFORMAT.STRING;
            // The default range runs from yesterday's midnight to tomorrow's midnight, which
            // covers the whole of today.
            dtpStart.Value = DateTime.Today.AddDays(-1);
            dtpStop.Value = DateTime.Today.AddDays(1);

            _packetHandler.PacketReadDLRecordReqReply += new PacketReadDLRecordReqReplyDelegate(_packetHandler_PacketReadDLRecordReqReply);
            _packetHandler.PacketReadDLRecordReply += new PacketReadDLRecordReplyDelegate(_packetHandler_PacketReadDLRecordReply);
            _packetHandler.PacketReadDLRecordAckReply += new PacketReadDLRecordAckReplyDelegate(_packetHandler_PacketReadDLRecordAckReply);
        }
        #endregion

        #region Base Overrides
        public override void SheetSelected()
        {
            btnRead.Enabled = _parent.IsOnline;
        }

        public override void ConnectionTerminated()
        {
            btnRead.Enabled = false;
            _reading = false;
        }
        #endregion

        #region Packet Handlers
        private void _packetHandler_PacketReadDLRecordReqReply()
        {
            if (_reading)
                _packetHandler.SendReadDataLoggingRecord();
        }

        private void _packetHandler_PacketReadDLRecordReply(Byte recordCount, UInt32 recordsRemaining, Byte[] rawData)
        {
            if (!_reading)
                return;

            _recordsRemaining = recordsRemaining;
            if (rawData == null)
            {
                // Nothing logged in the range asked for.
                _recordsRemaining = 0;
            }
            else
            {
                txtRecords.AppendText(RecordText(rawData) + Environment.NewLine);
                _recordsRead++;
            }
            lblStatus.Text = String.Format("{0} records read, {1} remaining", _recordsRead, _recordsRemaining);
            // The acknowledge is sent for empty replies too, because only its reply can end the
            // read.
            _packetHandler.SendReadDataLoggingRecordAck();
        }

        private void _packetHandler_PacketReadDLRecordAckReply()
        {
            if (!_reading)
                return;

            // Example: a reply reporting 2 remaining leads to another record request here. When a
            // later reply reports 0, the next acknowledge reply finishes the read.
            if (_recordsRemaining > 0)
            {
                _packetHandler.SendReadDataLoggingRecord();
            }
            else
            {
                _reading = false;
                // Save stays disabled when the read produced no records.
                btnSave.Enabled = (_recordsRead > 0);
                lblStatus.Text = String.Format("{0} records read", _recordsRead);
            }
        }

        /// <summary>
        /// STRING records are text; HDI and RAW records are shown as hex bytes.
        /// </summary>
        private string RecordText(byte[] rawData)
        {
            if (_format == XL4PacketHandler.DATALOGGNIG_RECORDFORMAT.STRING)
                return Encoding.ASCII.GetString(rawData).TrimEnd('\0', '\r', '\n');

            return BitConverter.ToString(rawData).Replace("-", " ");
        }
        #endregion

        #region Buttons
        private void btnRead_Click(object sender, EventArgs e)
        {
            _format = (XL4PacketHandler.DATALOGGNIG_RECORDFORMAT)cboFormat.SelectedIndex;
            // The counters are reset before the request goes out, so the first record reply counts
            // from zero.
            _recordsRemaining = 0;
            _recordsRead = 0;
            _reading = true;
            txtRecords.Clear();
            btnSave.Enabled = false;
            lblStatus.Text = "Requesting records...";
            // Both picker values are passed even for RAW, where the pickers are disabled.
            _packetHandler.SendReadDataLoggingReq(_format, dtpStart.Value, dtpStop.Value);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Text files (*.txt)|*.txt|CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            dlg.FileName = "DataLog.txt";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Writes the text box contents as shown, one record per line, whichever file type
                // is chosen.
                File.WriteAllText(dlg.FileName, txtRecords.Text);
            }
        }

        private void cboFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // RAW records are read by index, so the time range does not apply.
            bool byTime = (cboFormat.SelectedIndex != (int)XL4PacketHandler.DATALOGGNIG_RECORDFORMAT.RAW);
            dtpStart.Enabled = byTime;
            dtpStop.Enabled = byTime;
        }
        #endregion

        #region Designer code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblFormat = new System.Windows.Forms.Label();
            this.lblFrom = new System.Windows.Forms.Label();
            this.lblTo = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.cboFormat = new System.Windows.Forms.ComboBox();
            this.dtpStart = new System.Windows.Forms.DateTimePicker();
            this.dtpStop = new System.Windows.Forms.DateTimePicker();
            this.txtRecords = new System.Windows.Forms.TextBox();
            this.btnRead = new Workbench.Controls.FeedbackButton();
            this.btnSave = new Workbench.Controls.FeedbackButton();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Text = "Data Logging";
            // 
            // lblFormat
            // 
            this.lblFormat.AutoSize = true;
            this.lblFormat.Location = new System.Drawing.Point(7, 40);
            this.lblFormat.Name = "lblFormat";
            this.lblFormat.Text = "Format:";
            // 
            // cboFormat
            // 
            this.cboFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFormat.Location = new System.Drawing.Point(60, 37);
            this.cboFormat.Name = "cboFormat";
            this.cboFormat.Size = new System.Drawing.Size(90, 21);
            this.cboFormat.TabIndex = 0;
            this.cboFormat.SelectedIndexChanged += new System.EventHandler(this.cboFormat_SelectedIndexChanged);
            // 
            // lblFrom
            // 
            this.lblFrom.AutoSize = true;
            this.lblFrom.Location = new System.Drawing.Point(7, 70);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Text = "From:";
            // 
            // dtpStart
            // 
            this.dtpStart.CustomFormat = "dd/MM/yyyy HH:mm";
            this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpStart.Location = new System.Drawing.Point(60, 67);
            this.dtpStart.Name = "dtpStart";
            this.dtpStart.Size = new System.Drawing.Size(130, 20);
            this.dtpStart.TabIndex = 1;
            // 
            // lblTo
            // 
            this.lblTo.AutoSize = true;
            this.lblTo.Location = new System.Drawing.Point(200, 70);
            this.lblTo.Name = "lblTo";
            this.lblTo.Text = "To:";
            // 
            // dtpStop
            // 
            this.dtpStop.CustomFormat = "dd/MM/yyyy HH:mm";
            this.dtpStop.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpStop.Location = new System.Drawing.Point(230, 67);
            this.dtpStop.Name = "dtpStop";
            this.dtpStop.Size = new System.Drawing.Size(130, 20);
            this.dtpStop.TabIndex = 2;
            // 
            // txtRecords
            // 
            this.txtRecords.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRecords.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.txtRecords.Location = new System.Drawing.Point(7, 97);
            this.txtRecords.Multiline = true;
            this.txtRecords.Name = "txtRecords";
            this.txtRecords.ReadOnly = true;
            this.txtRecords.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtRecords.Size = new System.Drawing.Size(457, 240);
            this.txtRecords.TabIndex = 3;
            this.txtRecords.WordWrap = false;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(7, 345);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Text = "";
            // 
            // btnRead
            // 
            this.btnRead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRead.Location = new System.Drawing.Point(257, 362);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(98, 24);
            this.btnRead.TabIndex = 4;
            this.btnRead.Text = "Read Records";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Enabled = false;
            this.btnSave.Location = new System.Drawing.Point(361, 362);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(98, 24);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Save...";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // sheetDataLogging
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnRead);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.txtRecords);
            this.Controls.Add(this.dtpStop);
            this.Controls.Add(this.lblTo);
            this.Controls.Add(this.dtpStart);
            this.Controls.Add(this.lblFrom);
            this.Controls.Add(this.cboFormat);
            this.Controls.Add(this.lblFormat);
            this.Controls.Add(this.lblTitle);
            this.Name = "sheetDataLogging";
            this.Size = new System.Drawing.Size(471, 395);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
