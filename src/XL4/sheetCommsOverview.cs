/*
 * Shows a fixed caption for each of three ports next to a status text that the parent window
 * builds for that port. The status texts are fetched only when the sheet is selected, so they
 * reflect the state at that moment and stay unchanged while the sheet remains open.
 */
using System;
using System.Windows.Forms;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
    /// <summary>
    /// Communications root sheet: one line per port giving its function and serial settings, as
    /// the port sheets report them.
    /// </summary>
    public class sheetCommsOverview : CustomSheetBase
    {
        #region Members
        private guiXL4 _parent;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblRS232A;
        private System.Windows.Forms.Label lblRS232B;
        private System.Windows.Forms.Label lblEthernet;
        private System.Windows.Forms.Label lblRS232AStatus;
        private System.Windows.Forms.Label lblRS232BStatus;
        private System.Windows.Forms.Label lblEthernetStatus;
        #endregion

        #region Constructors
        public sheetCommsOverview(guiXL4 Parent)
        {
            InitializeComponent();
            _parent = Parent;
        }
        #endregion

        #region Base Overrides
        public override void SheetSelected()
        {
            UpdateDisplay();
        }
        #endregion

        public void UpdateDisplay()
        {
            // Each text is used exactly as the parent returns it, so all port formatting is done
            // there.
            lblRS232AStatus.Text = _parent.GetRS232APortStatus();
            lblRS232BStatus.Text = _parent.GetRS232BPortStatus();
            lblEthernetStatus.Text = _parent.GetEthernetPortStatus();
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

        /// <summary>
        /// Creates an auto-sized Arial label at the given point and adds it to the sheet's
        /// controls, so callers only need to keep the returned reference.
        /// </summary>
        private Label NewLabel(string name, string text, int x, int y, bool bold)
        {
            Label lbl = new Label();
            lbl.AutoSize = true;
            lbl.Font = new System.Drawing.Font("Arial", 9.75F, bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lbl.Location = new System.Drawing.Point(x, y);
            lbl.Name = name;
            lbl.Text = text;
            this.Controls.Add(lbl);
            return lbl;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.lblTitle = NewLabel("lblTitle", "Communications Overview", 4, 8, true);
            this.lblRS232A = NewLabel("lblRS232A", "RS232 A:", 8, 48, false);
            this.lblRS232AStatus = NewLabel("lblRS232AStatus", "", 90, 48, false);
            this.lblRS232B = NewLabel("lblRS232B", "RS232 B:", 8, 76, false);
            this.lblRS232BStatus = NewLabel("lblRS232BStatus", "", 90, 76, false);
            this.lblEthernet = NewLabel("lblEthernet", "Ethernet:", 8, 104, false);
            this.lblEthernetStatus = NewLabel("lblEthernetStatus", "", 90, 104, false);
            // 
            // sheetCommsOverview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "sheetCommsOverview";
            this.Size = new System.Drawing.Size(471, 395);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
