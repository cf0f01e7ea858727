/*
 * Shows logging settings in a property grid bound to a sheetLoggingProperties instance. Its update
 * button is enabled only while the parent reports the device as online. The grid therefore
 * displays the values sheetLoggingProperties holds when it is constructed.
 */
using System;
using VisualHint.SmartPropertyGrid;
using Comms.Q48CDL;
using System.Windows.Forms;
using Workbench.Controls;
using VellaZa.Controls;

namespace Workbench.Q48CDL
{
    public class sheetLogging : Workbench.HandlerBase.CustomSheetBase
    {
        const string Category = "Logging";
            
        #region Components

        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnUpdate;
        private System.Windows.Forms.Label lblTitle;
        
        #endregion

        #region Private Variables

        private guiQ48CDL _parent;
        private Q48CDLPacketHandler _packetHandler;

        private sheetLoggingProperties _loggignProperties;

        #endregion

        /// <summary>
        /// InitializeComponent never assigns components, so the null check stops Dispose from
        /// dereferencing it; base.Dispose then releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Code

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
            this.pgSettings.NavigationKeyMode = (VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes)1;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = (VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes)16;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new System.Drawing.Point(361, 351);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(98, 24);
            this.btnUpdate.TabIndex = 3;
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
            this.lblTitle.Size = new System.Drawing.Size(150, 16);
            this.lblTitle.TabIndex = 38;
            this.lblTitle.Text = "Logging Configuration";

            // 
            // sheetLogging
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetLogging";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Constructor

        public sheetLogging(guiQ48CDL Parent, Q48CDLPacketHandler pktHandler)
        {
            // Must run first: it creates pgSettings, which the last line of this constructor binds
            // to the properties object.
            InitializeComponent();
            
            _loggignProperties = new sheetLoggingProperties();
            _parent = Parent;
            _packetHandler = pktHandler;
            pgSettings.SelectedObject = _loggignProperties;
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Runs each time the sheet is shown, so the button follows the current connection state
        /// rather than the state at construction.
        /// </summary>
        public override void SheetSelected()
        {
            btnUpdate.Enabled = _parent.IsOnline;
        }
        public override void SheetDeselected()
        {

        }

        #endregion

        #region Access Functions

        /// <summary>
        /// Returns 0, so a caller that adds the result to a count of expected replies waits for
        /// nothing from this sheet.
        /// </summary>
        public int LoadRTUData()
        {
            return 0;
        }

        /// <summary>
        /// Also returns 0, so a save counts no replies from this sheet.
        /// </summary>
        public int SaveRTUData()
        {
            return 0;
        }

        #endregion

        #region Event Handlers

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            
        }

        #endregion

        public void SaveToDisk(IniFile saveFile)
        {
            
        }

        public void LoadFromDisk(IniFile loadFile)
        {
            
        }
    }
}
