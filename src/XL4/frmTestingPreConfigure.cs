/*
 * A dialog that shows the unit's clock beside the PC's and collects the IP address, net mask and
 * gateway, all prefilled by the caller. OK checks that all three parse as IP addresses before
 * closing with DialogResult.OK, and Cancel closes with DialogResult.Cancel. The controls are built
 * in code by two helpers that place each label and its text box on the same row.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace Workbench.XL4
{
    /// <summary>
    /// Asked before the Ethernet and RTC self tests: shows the unit's clock beside the PC's, which
    /// the test sets it to, and takes the IP address, net mask and gateway the unit is given for
    /// the Ethernet test.
    /// </summary>
    public class frmTestingPreConfigure : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblRTUTime;
        private Label lblPCTime;
        private Label lblIPAddress;
        private Label lblNetMask;
        private Label lblGateway;
        private TextBox txtIPAddress;
        private TextBox txtNetMask;
        private TextBox txtGateway;
        private Button btnOK;
        private Button btnCancel;

        public frmTestingPreConfigure(DateTime rtuTime, string ip, string mask, string gateway)
        {
            InitializeComponent();
            lblRTUTime.Text = "RTU Time: " + rtuTime.ToString("dd/MM/yyyy HH:mm:ss");
            lblPCTime.Text = "PC Time: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " (the RTU is set to this)";
            txtIPAddress.Text = ip;
            txtNetMask.Text = mask;
            txtGateway.Text = gateway;
        }

        /// <summary>
        /// Trimmed, so spaces the user types around a value are neither validated nor returned.
        /// </summary>
        public string IPAddress { get { return txtIPAddress.Text.Trim(); } }

        public string NetMask { get { return txtNetMask.Text.Trim(); } }

        public string Gateway { get { return txtGateway.Text.Trim(); } }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // addr only receives each parse result; if any one field fails, the dialog stays open
            // with a warning.
            System.Net.IPAddress addr;
            if (!System.Net.IPAddress.TryParse(IPAddress, out addr) ||
                !System.Net.IPAddress.TryParse(NetMask, out addr) ||
                !System.Net.IPAddress.TryParse(Gateway, out addr))
            {
                MessageBox.Show("Please enter valid IP addresses.", "Testing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the label to the form at x 12 and the given y; the caller sets its text.
        /// </summary>
        private Label NewLabel(string name, int y)
        {
            Label lbl = new Label();
            lbl.AutoSize = true;
            lbl.Location = new System.Drawing.Point(12, y);
            lbl.Name = name;
            this.Controls.Add(lbl);
            return lbl;
        }

        private TextBox NewTextBox(string name, int y, int tabIndex)
        {
            TextBox txt = new TextBox();
            // Placed three pixels above the label's y so the box lines up with its label: a label
            // at y 66 gets a box at y 63.
            txt.Location = new System.Drawing.Point(110, y - 3);
            txt.Name = name;
            txt.Size = new System.Drawing.Size(150, 20);
            txt.TabIndex = tabIndex;
            this.Controls.Add(txt);
            return txt;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.lblRTUTime = NewLabel("lblRTUTime", 12);
            this.lblPCTime = NewLabel("lblPCTime", 34);
            this.lblIPAddress = NewLabel("lblIPAddress", 66);
            this.lblIPAddress.Text = "IP Address:";
            this.txtIPAddress = NewTextBox("txtIPAddress", 66, 0);
            this.lblNetMask = NewLabel("lblNetMask", 94);
            this.lblNetMask.Text = "Net Mask:";
            this.txtNetMask = NewTextBox("txtNetMask", 94, 1);
            this.lblGateway = NewLabel("lblGateway", 122);
            this.lblGateway.Text = "Gateway:";
            this.txtGateway = NewTextBox("txtGateway", 122, 2);
            // 
            // btnOK
            // 
            this.btnOK = new Button();
            this.btnOK.Location = new System.Drawing.Point(104, 156);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 24);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.Controls.Add(this.btnOK);
            // 
            // btnCancel
            // 
            this.btnCancel = new Button();
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(185, 156);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.Controls.Add(this.btnCancel);
            // 
            // frmTestingPreConfigure
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(340, 192);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTestingPreConfigure";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Test Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
