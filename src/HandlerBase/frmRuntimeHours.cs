/*
 * Drop-down editor for a run-time duration. It is created with the current TimeSpan, shows days,
 * hours and minutes in digit-only boxes, and on OK parses them into Result and closes. Closing
 * then tells the editor service to close the drop-down.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Workbench.HandlerBase
{
    public partial class frmRuntimeHours : Form
    {
        System.Windows.Forms.Design.IWindowsFormsEditorService _wfes;

        public frmRuntimeHours(System.Windows.Forms.Design.IWindowsFormsEditorService wfes, TimeSpan rtHours)
        {
            InitializeComponent();

            // Set the form to be a child (not top level) window
            this.TopLevel = false;
            this.BackColor = Color.White;
            _wfes = wfes;

            // Result is the starting value
            Result = rtHours;
            txtDays.Text = rtHours.Days.ToString();
            txtHours.Text = rtHours.Hours.ToString();
            txtMinutes.Text = rtHours.Minutes.ToString();
        }

        public TimeSpan Result = TimeSpan.Zero;

        private void btnOK_Click(object sender, EventArgs e)
        {
            int days = 0, hours = 0, mins = 0;
            // Empty or unparsable text leaves 0. The TimeSpan constructor carries overflow upward,
            // so 90 minutes becomes 1 hour 30 minutes.
            int.TryParse(txtDays.Text, out days);
            int.TryParse(txtHours.Text, out hours);
            int.TryParse(txtMinutes.Text, out mins);
            Result = new TimeSpan(days, hours, mins, 0, 0);
            Close();
        }

        private void frmRuntimeHours_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Do this once (handle the event) for all properties
            _wfes.CloseDropDown();
        }

        private void txtType_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only allow numbers
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                // A handled key is dropped; control keys such as Backspace still get through.
                e.Handled = true;
            }
        }
    }
}
