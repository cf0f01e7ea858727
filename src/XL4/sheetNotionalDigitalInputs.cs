/*
 * A sheet that shows the notional digital inputs as properties grouped by I/O module and polls
 * their states while it is selected and online. On selection it asks the parent to fill the point
 * array, rebuilds the grid and starts a 300 ms timer. Each tick sends a read request, and the
 * reply handler stores one bit per point and refreshes the grid. Deselecting the sheet stops the
 * timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Comms.XL4;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
    /// <summary>
    /// Summary description for sheetNotionalInputs.
    /// </summary>
    public class sheetNotionalDigitalInputs : CustomSheetBase
    {
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private SingleNDIPoint[] _ndiPoints;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer _tmrRefreshDigitals;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private System.Windows.Forms.Label lblTitle;

        public sheetNotionalDigitalInputs(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();
            _parent = Parent;
            _packetHandler = pktHandler;

            pgSettings.CommentsVisibility = false;
            // These values override the designer values set in InitializeComponent: the comments
            // pane is hidden and disabled values are drawn in normal text colour.
            pgSettings.DisabledForeColor = SystemColors.ControlText;

            // Timer refresh
            _tmrRefreshDigitals = new Timer();
            _tmrRefreshDigitals.Interval = 300;
            _tmrRefreshDigitals.Tick += new EventHandler(_tmrRefreshDigitals_Tick);
            _tmrRefreshDigitals.Stop();

            _packetHandler.PacketReadNDIReply += new PacketReadNDIReplyDelegate(_packetHandler_PacketReadNDIReply);
        }

        public override void SheetSelected()
        {
            // The parent fills or replaces _ndiPoints by ref, and BuildGrid reads it immediately
            // afterwards.
            _parent.UpdateNDIInformation(ref _ndiPoints);
            BuildGrid();

            // The timer starts only if the sheet is online when selected; going online later does
            // not start it.
            if (_parent.IsOnline)
                _tmrRefreshDigitals.Start();
        }

        public override void SheetDeselected()
        {
            _tmrRefreshDigitals.Stop();
        }

        private void BuildGrid()
        {
            VisualHint.SmartPropertyGrid.PropertyEnumerator catDigInput = null;
            // index numbers categories and properties from one shared counter so every grid item
            // id differs, while id restarts at 1 for each module and appears only in the label.
            int index = 1;

            string moduleName = "";
            int id = 1;

            pgSettings.Clear();
            for (int i = 0; i < _ndiPoints.GetLength(0); i++)
            {
                // A new category starts whenever the module label differs from the previous
                // point's, so module labels in the order A, A, B, A produce the categories A, B,
                // A.
                if (_ndiPoints[i].IOModule() != moduleName)
                {
                    moduleName = _ndiPoints[i].IOModule();
                    catDigInput = pgSettings.AppendRootCategory(index++, moduleName);
                    id = 1;
                }

                // Example: if the third point is the first of its module, it is labelled "Notional
                // Digital Input:3 (module offset:1)".
                pgSettings.AppendProperty(catDigInput, index++, "Notional Digital Input:" + (i + 1) + " (module offset:" + id++ + ")", _ndiPoints[i], "diState", "");
            }
        }

        private void _tmrRefreshDigitals_Tick(object sender, EventArgs e)
        {
            // When offline, a tick sends nothing, but the timer keeps running and checks again on
            // the next tick.
            if (_parent.IsOnline)
                _packetHandler.SendReadNDIs();
        }

        public int LoadRTUData()
        {
            return 0;
        }

        public void LoadComplete()
        {
        }

        private void _packetHandler_PacketReadNDIReply(byte[] diPoints)
        {
            // Send state to the respective properties
            for (int i = 0; i < (diPoints.GetLength(0) * 8) && i < _ndiPoints.GetLength(0); i++)
            {
                // Point i takes bit i of the reply, and the loop stops at the shorter of the two:
                // a 2-byte reply holds 16 bits, but only 12 points update if the array has 12.
                _ndiPoints[i].SetState(BitFromByteArray(diPoints, i) ? 1 : 0);
            }

            pgSettings.Refresh();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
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
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.WrapCell;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 363);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.EnterInEditMode;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(184, 16);
            this.lblTitle.TabIndex = 38;
            this.lblTitle.Text = "View Notional Digital Inputs";
            // 
            // sheetNotionalInputs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetNotionalInputs";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
