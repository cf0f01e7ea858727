/*
 * Builds the About dialog entirely in its constructor: a bold title, a version line read from the
 * application's product version, and one OK button that closes it, in a fixed-size box centred on
 * its parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Workbench
{
    /// <summary>
    /// Help > About: the program's name and version.
    /// </summary>
    public class frmAbout : Form
    {
        public frmAbout()
        {
            Version ver = new Version(Application.ProductVersion);

            Label lblName = new Label();
            lblName.AutoSize = true;
            lblName.Font = new Font(Font.FontFamily, 12f, FontStyle.Bold);
            lblName.Location = new Point(20, 20);
            lblName.Text = "VellaZa Workbench";

            Label lblVersion = new Label();
            lblVersion.AutoSize = true;
            lblVersion.Location = new Point(20, 52);
            lblVersion.Text = String.Format("Version {0}", ver);

            Button btnOK = new Button();
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(200, 84);
            btnOK.Text = "OK";

            Controls.Add(lblName);
            Controls.Add(lblVersion);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            // With the same button as both, Enter and Esc each close a modal ShowDialog with
            // DialogResult.OK.
            CancelButton = btnOK;
            ClientSize = new Size(290, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "About VellaZa Workbench";
        }
    }
}
