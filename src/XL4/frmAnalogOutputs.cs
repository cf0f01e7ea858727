/*
 * A borderless child form used as a drop-down editor for an AnalogOutputData value. The
 * constructor shows the telemetry state in the unit chosen by ViewAs. OK parses the text, scales
 * it back to the raw range, passes it through InBounds with limits 0 and 65535, and stores it in
 * Result before closing. Closing the form tells the editor service to close the drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Workbench.HandlerBase;

namespace Workbench.XL4
{
    public class frmAnalogOutputs : Form
    {
        private System.Windows.Forms.Design.IWindowsFormsEditorService _wfes;

        private IContainer components;
        private Button btnOK;
        private TextBox txtValue;
        private Label lblTitle;
        public AnalogOutputData Result;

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
            this.btnOK = new System.Windows.Forms.Button();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(177, 13);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(30, 26);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtValue
            // 
            this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtValue.Location = new System.Drawing.Point(119, 16);
            this.txtValue.MaxLength = 6;
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(51, 20);
            this.txtValue.TabIndex = 1;
            this.txtValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtType_KeyPress);
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.Location = new System.Drawing.Point(12, 19);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(101, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Percentage Value";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // frmAnalogOutputs
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(219, 50);
            this.ControlBox = false;
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAnalogOutputs";
            this.ShowInTaskbar = false;
            this.Text = "frmAnalogOutputs";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmAnalogOutputs_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public frmAnalogOutputs(System.Windows.Forms.Design.IWindowsFormsEditorService wfes, AnalogOutputData value)
        {
            InitializeComponent();

            // A form must have TopLevel false before it can be placed inside another control.
            TopLevel = false;
            BackColor = Color.White;

            _wfes = wfes;
            Result = value;

            lblTitle.Text = Result.ViewAs.ToString() + " Value";

            switch (Result.ViewAs)
            {
                case sheetAnalogInputs.ViewAnalogAs.Percentage:
                    // Dividing by 655.35 maps raw 0 to 65535 onto 0.0 to 100.0, so 32768 shows
                    // "50.0".
                    txtValue.Text = string.Format("{0:0.0}",  value.TelemetryState / 655.35);
                    break;
                case sheetAnalogInputs.ViewAnalogAs.Metered:
                    // Dividing by 3276.8 maps full scale 65535 to 19.9997, which shows as "20.0".
                    txtValue.Text = string.Format("{0:0.0}", value.TelemetryState / 3276.8);
                    break;
                default:
                    txtValue.Text = value.TelemetryState.ToString();
                    break;
            }
            
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            double val = 0;    // if value is not a number treat it as 0
            double.TryParse(txtValue.Text, out val);
            
            switch (Result.ViewAs)
            {
                case sheetAnalogInputs.ViewAnalogAs.Percentage:
                    // Entering 50 gives 32767.5, and the int cast truncates it to 32767.
                    Result.TelemetryState = (int)CustomSheetBase.InBounds((val * 655.35), 0, 65535);
                    break;
                case sheetAnalogInputs.ViewAnalogAs.Metered:
                    // Entering 20 gives 65535, the top of the range.
                    Result.TelemetryState = (int)CustomSheetBase.InBounds((val * 3276.75), 0, 65535);
                    break;
                default:
                    Result.TelemetryState = (int)CustomSheetBase.InBounds(val, 0, 65535);
                    break;
            }

            // Close raises FormClosed, whose handler closes the drop-down.
            Close();
        }

        private void frmAnalogOutputs_FormClosed(object sender, FormClosedEventArgs e)
        {
            _wfes.CloseDropDown();
        }

        private void txtType_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A '.' is accepted only when the text has none yet; a second one falls through to the
            // digit test and is rejected.
            if (e.KeyChar == '.' && !(sender as TextBox).Text.Contains("."))
                    return;

            // Control keys such as Backspace pass, but '-' is rejected, so negative values cannot
            // be typed.
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar)) 
            {
                e.Handled = true;
            }
        }
    }
}
