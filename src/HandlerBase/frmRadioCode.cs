using System;
using System.Drawing;
using System.Windows.Forms;

namespace Workbench.HandlerBase
{
    /// <summary>
    /// The drop-down of RadioCodeEditor: the radio code edited as channel, customer id and site id.
    /// </summary>
    public partial class frmRadioCode : Form
    {
        System.Windows.Forms.Design.IWindowsFormsEditorService _wfes;

        public frmRadioCode(System.Windows.Forms.Design.IWindowsFormsEditorService wfes, string radioCode)
        {
            InitializeComponent();

            // Set the form to be a child (not top level) window
            this.TopLevel = false;
            this.BackColor = Color.White;
            _wfes = wfes;

            // Result is the starting value
            Result = radioCode;
            byte channelNo = 0;
            UInt16 custId = 0, siteId = 0;
            RadioCodeEditor.RadioCodeToComponents(radioCode, ref channelNo, ref custId, ref siteId);
            txtChannel.Text = channelNo.ToString();
            txtCustomer.Text = custId.ToString();
            txtSite.Text = siteId.ToString();
        }

        /// <summary>
        /// Result stays at the starting value unless OK is clicked.
        /// </summary>
        public object Result;

        private void btnOK_Click(object sender, EventArgs e)
        {
            Result = RadioCodeEditor.RadioCodeFromComponents(txtChannel.Text, txtCustomer.Text, txtSite.Text);
            Close();
        }

        private void frmRadioCode_FormClosed(object sender, FormClosedEventArgs e)
        {
            _wfes.CloseDropDown();
        }

        private void txtType_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only allow numbers
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled = true;
        }
    }
}
