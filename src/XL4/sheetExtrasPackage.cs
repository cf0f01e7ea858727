/*
 * Shows which optional features the unit has enabled, decoded from the option flags in its
 * firmware details reply, and lets the user write an option code to the unit. Selecting the sheet
 * while online asks for the firmware details, and the reply fills a property object bound to the
 * grid. After a code is written, the details are read again so the grid shows what the unit now
 * reports. The overview sheet handles the same firmware reply event, so a read sent by either
 * sheet updates both.
 */
using System;
using System.Windows.Forms;
using Comms.XL4;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
    /// <summary>
    /// Extras package sheet: shows the options the unit has enabled and writes an option code
    /// supplied by VellaZa, which the unit checks before enabling the options it unlocks.
    /// </summary>
    public class sheetExtrasPackage : CustomSheetBase
    {
        #region Members
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private sheetExtrasPackageProperties _extrasProperties;

        private System.ComponentModel.IContainer components = null;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnUpdate;
        private System.Windows.Forms.Label lblTitle;
        #endregion

        #region Constructors
        public sheetExtrasPackage(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();
            _extrasProperties = new sheetExtrasPackageProperties();
            _parent = Parent;
            _packetHandler = pktHandler;

            // Read-only rows are drawn in the normal text colour instead of the darker grey set in
            // the designer.
            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            pgSettings.SelectedObject = _extrasProperties;

            _packetHandler.PacketReadFirmwareRevisionReply += new PacketReadFirmwareRevisionReplyDelegate(_packetHandler_PacketReadFirmwareRevisionReply);
        }
        #endregion

        #region Base Overrides
        public override void SheetSelected()
        {
            // When offline the button is disabled, and the grid keeps the last values it read.
            btnUpdate.Enabled = _parent.IsOnline;
            if (_parent.IsOnline)
            {
                _packetHandler.SendReadFirmwareRevision();
            }
        }

        public override void ConnectionTerminated()
        {
            btnUpdate.Enabled = false;
        }
        #endregion

        /// <summary>
        /// A cleared bit means the option is enabled, as on the ESN sheet.
        /// </summary>
        private void _packetHandler_PacketReadFirmwareRevisionReply(string modType, string serialNo, string macAddr, UInt16 optFlags, Byte curAddress, string bootRev, string issueRev, string issueNum, string issueDate)
        {
            // Example: optFlags 0x0802 has bits 0x02 and 0x800 set, so OptDF1 and OptModbusMaster
            // show as disabled and the other six show as enabled.
            _extrasProperties.OptDF1 = ((optFlags & 0x02) == 0);
            _extrasProperties.OptSMS = ((optFlags & 0x08) == 0);
            _extrasProperties.OptModbusSlave = ((optFlags & 0x20) == 0);
            _extrasProperties.OptOperatorList = ((optFlags & 0x40) == 0);
            _extrasProperties.OptSourceDest = ((optFlags & 0x80) == 0);
            _extrasProperties.OptCOSTimestamp = ((optFlags & 0x100) == 0);
            _extrasProperties.OptSlaveRadio = ((optFlags & 0x400) == 0);
            _extrasProperties.OptModbusMaster = ((optFlags & 0x800) == 0);
            pgSettings.Refresh();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // The unit checks the code; the options it reports afterwards are shown.
            _packetHandler.SendWriteOptionCode(_extrasProperties.OptionCode);
            // The read is queued right after the write, so the grid refreshes only when the new
            // firmware reply arrives.
            _packetHandler.SendReadFirmwareRevision();
        }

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
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.btnUpdate = new Workbench.Controls.FeedbackButton();
            this.lblTitle = new System.Windows.Forms.Label();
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
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 0;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new System.Drawing.Point(361, 351);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(98, 24);
            this.btnUpdate.TabIndex = 1;
            this.btnUpdate.Text = "Update RTU";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(120, 16);
            this.lblTitle.TabIndex = 2;
            this.lblTitle.Text = "Extras Package";
            // 
            // sheetExtrasPackage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetExtrasPackage";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
