/*
 * Sheet that lists analogue input points in a property grid, with a new category each time the
 * module changes. While the sheet is selected and the device is online, a 300 ms timer sends RAI
 * and TAI read requests. The reply events copy the returned values into the matching points by
 * index. The points array comes from the parent on each selection. The radio buttons set one view
 * mode that is copied to every point, so switching modes only needs a grid refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Resources;
using Workbench.HandlerBase;


namespace Workbench.XL4
{
    public class sheetAnalogInputs : CustomSheetBase
    {
        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RadioButton rbMetered;
        private System.Windows.Forms.RadioButton rbPercentage;
        private System.Windows.Forms.RadioButton rbRaw;

        private guiXL4                  _parent;
        private Comms.XL4.XL4PacketHandler _packetHandler;

        /// <summary>
        /// Null until the first SheetSelected call, which fills it through the parent.
        /// </summary>
        private SingleAIPoint[] _aiPoints;

        private Timer _tmrRefreshIO;

        public enum ViewAnalogAs
        {
            Metered,
            Percentage,
            Raw
        }
        /// <summary>
        /// The view mode most recently chosen. SheetSelected copies it onto the fresh points the
        /// parent supplies.
        /// </summary>
        private ViewAnalogAs _viewAs;

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.lblTitle = new System.Windows.Forms.Label();
            this.rbMetered = new System.Windows.Forms.RadioButton();
            this.rbPercentage = new System.Windows.Forms.RadioButton();
            this.rbRaw = new System.Windows.Forms.RadioButton();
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
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Standard;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 363);
            this.pgSettings.TabIndex = 4;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.Column;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(147, 16);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "View Analogue Inputs";
            // 
            // rbMetered
            // 
            this.rbMetered.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbMetered.AutoSize = true;
            this.rbMetered.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbMetered.Location = new System.Drawing.Point(242, 6);
            this.rbMetered.Name = "rbMetered";
            this.rbMetered.Size = new System.Drawing.Size(73, 20);
            this.rbMetered.TabIndex = 1;
            this.rbMetered.TabStop = true;
            this.rbMetered.Text = "Metered";
            this.rbMetered.UseVisualStyleBackColor = true;
            this.rbMetered.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // rbPercentage
            // 
            this.rbPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbPercentage.AutoSize = true;
            this.rbPercentage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbPercentage.Location = new System.Drawing.Point(321, 6);
            this.rbPercentage.Name = "rbPercentage";
            this.rbPercentage.Size = new System.Drawing.Size(92, 20);
            this.rbPercentage.TabIndex = 2;
            this.rbPercentage.TabStop = true;
            this.rbPercentage.Text = "Percentage";
            this.rbPercentage.UseVisualStyleBackColor = true;
            this.rbPercentage.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // rbRaw
            // 
            this.rbRaw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbRaw.AutoSize = true;
            this.rbRaw.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbRaw.Location = new System.Drawing.Point(419, 6);
            this.rbRaw.Name = "rbRaw";
            this.rbRaw.Size = new System.Drawing.Size(51, 20);
            this.rbRaw.TabIndex = 3;
            this.rbRaw.TabStop = true;
            this.rbRaw.Text = "Raw";
            this.rbRaw.UseVisualStyleBackColor = true;
            this.rbRaw.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // sheetAnalogInputs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbRaw);
            this.Controls.Add(this.rbPercentage);
            this.Controls.Add(this.rbMetered);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetAnalogInputs";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


        #region Initialization

        public sheetAnalogInputs(guiXL4 Parent, Comms.XL4.XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _parent = Parent;
            _packetHandler = pktHandler;

            // Configure up property grid.
            pgSettings.CommentsVisibility = false;
            // Disabled grid entries are drawn in normal text colour rather than greyed out.
            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;

            // Default to showing metered values.
            rbMetered.Checked = true;

            // Setup timer to read IO.
            _tmrRefreshIO = new Timer();
            _tmrRefreshIO.Interval = 300;
            _tmrRefreshIO.Tick += _tmrRefreshIO_Tick;
            // The timer stays idle after construction; only SheetSelected starts it, and only
            // while the device is online.
            _tmrRefreshIO.Stop();

            _packetHandler.PacketReadRAIReply += _packetHandler_PacketReadRAIReply;
            _packetHandler.PacketReadTAIReply += _packetHandler_PacketReadTAIReply;
        }

        override public void SheetSelected()
        {
            // The parent supplies the points again on every selection, so the current view mode is
            // reapplied and the grid rebuilt for them.
            _parent                     .UpdateAIInformation(ref _aiPoints);

            for(int i=0;i<_aiPoints            .GetLength(0);i++)
            {
                _aiPoints[i].ViewAs = _viewAs;
            }

            BuildGrid();

            // On selection (if online) begin polling.
            if (_parent.IsOnline)
            {
                // A sheet selected while offline does not poll, even if the device connects later
                // while this sheet is still showing.
                _tmrRefreshIO.Start();
            }
        }

        override public void SheetDeselected()
        {
            // Stop polling.
            _tmrRefreshIO.Stop();
        }

        private void BuildGrid()
        {
            int IDCount = 1;
            /*
             * Build Property Grid
             */
            int itemID      = 1;
            String module   = "";
            VisualHint.SmartPropertyGrid.PropertyEnumerator g = null;
            int moduleNo    = 1;

            pgSettings.Clear();

            // A category is added whenever a point's module differs from the one before it, so a
            // module only forms one group if its points are adjacent. Example: modules A, A, B
            // give IDs category A=1, input 1 offset 1=2, input 2 offset 2=3, category B=4, input 3
            // offset 1=5.
            for (int i=0; i<_aiPoints.GetLength(0); i++)
            {
                if (_aiPoints[i].IOModule() != module)
                {
                    module  = _aiPoints[i].IOModule();
                    g       = pgSettings.AppendRootCategory(IDCount++, module);
                    moduleNo= 1;
                }

                pgSettings.AppendProperty(g, IDCount++, String.Format("Analogue Input:{0} (module offset:{1})",itemID,moduleNo), _aiPoints[i], "aiState", "");
                moduleNo++;
                itemID++;
            }
        }

        #endregion


        #region Refresh
        private void _tmrRefreshIO_Tick(object sender, EventArgs e)
        {
            // Refresh the read TAIs
            if (_parent.IsOnline)
            {
                // Both requests are sent on each tick; their replies come back later through the
                // two reply handlers below.
                _packetHandler.SendReadRAIs();
                _packetHandler.SendReadTAIs();
            }
        }
        #endregion


        #region GUI Controls

        /// <summary>
        /// Setting rbMetered in the constructor fires this handler while _aiPoints is still null;
        /// the null check below skips the update in that case.
        /// </summary>
        private void ViewAsChanged(object sender, EventArgs e)
        {
            if (rbMetered.Checked)
            {
                _viewAs = ViewAnalogAs.Metered;
            }
            else if (rbPercentage.Checked)
            {
                _viewAs = ViewAnalogAs.Percentage;
            }
            else
            {
                _viewAs = ViewAnalogAs.Raw;
            }

            if (_aiPoints != null)
            {
                for (int i = 0; i < _aiPoints.GetLength(0); i++)
                {
                    _aiPoints[i].ViewAs = _viewAs;
                }

                // Refreshing the grid is enough because each point shows its own value according
                // to its ViewAs setting.
                pgSettings.Refresh();
            }
        }

        #endregion


        #region Load/Save/Complete

        public int LoadRTUData()
        {
            // The data is loaded in the parent screens and passed to us.
            return(0); // No packets sent.
        }

        public void LoadComplete()
        {
            
        }

        #endregion


        #region TAI Processing

        void _packetHandler_PacketReadRAIReply(UInt16[] aiPoints)
        {
            // Only indices present in both arrays are copied, so a shorter or longer reply updates
            // what overlaps. This handler does not refresh the grid; the new values show at the
            // next refresh, such as after a TAI reply.
            for (int i = 0; i < aiPoints.GetLength(0) && i < _aiPoints.GetLength(0); i++)
            {
                _aiPoints[i].SetRealState(aiPoints[i]);
            }
        }

        void _packetHandler_PacketReadTAIReply(UInt16[] aiPoints)
        {
            for (int i = 0; i < aiPoints.GetLength(0) && i < _aiPoints.GetLength(0); i++)
            {
                _aiPoints[i].SetTelemetryState(aiPoints[i]);
            }

            // The grid is refreshed once after all telemetry values are copied in.
            pgSettings.Refresh();
        }

        #endregion
    }

}
