using System.IO;

using VellaZa.Controls;

namespace Workbench.Q04plus.GUI
{
    /// <summary>
    /// Class (GUI) which holds the central workbench diagnostics window.
    /// </summary>
    public partial class DiagnosticsWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Initialises the central Diagnostics window.
        /// </summary>
        public DiagnosticsWindow()
        {
            InitializeComponent();
            this.FormClosing += DiagnosticsWindow_FormClosing;
        }

        /// <summary>
        /// Closing only hides the window. The same instance and its log survive and can be shown
        /// again.
        /// </summary>
        private void DiagnosticsWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            this.Visible = false;
            e.Cancel = true;
        }

        /// <summary>
        /// Outputs the supplied message to the diagnostics window.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        public void AddMessage(string message)
        {
            // Touches the list view, so this runs on the UI thread: messages from another thread
            // are passed to it. EnsureVisible scrolls to the newest message.
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action<string>(AddMessage), message);
                return;
            }
            System.Windows.Forms.ListViewItem item = listView.Items.Add(new System.Windows.Forms.ListViewItem(message));
            item.EnsureVisible();
        }

        private void ClearButton_Click(object sender, System.EventArgs e)
        {
            listView.Items.Clear();
        }

        private void ExportLog()
        {
            // Open a save file dialog browser window so they can select where to save the log.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // Produces the filter "LOG Files (*.log)|*.log".
            saveFileDialog.Filter = string.Format("LOG Files (*.{0})|*.{0}", "log");
            saveFileDialog.Title = "Select a location to save the diagnostics";
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.OverwritePrompt = true;

            // Show the dialog and check the return value.
            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                // Cancelling the dialog leaves nothing written.
                return;
            }
            string path = saveFileDialog.FileName;

            // Write failures are shown in a message box instead of propagating to the click
            // handler.
            try
            {
                SaveLines(path);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Could not save the diagnostics to {0}\n.{1}", path, ex.Message), @"Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// StreamWriter replaces any existing file and writes UTF-8. One line is written per item,
        /// in display order.
        /// </summary>
        private void SaveLines(string filepath)
        {
            using (StreamWriter writer = new StreamWriter(filepath))
            {
                foreach(System.Windows.Forms.ListViewItem item in listView.Items)
                {
                    writer.WriteLine(item.Text);
                }
            }
        }

        private void ExportButton_Click(object sender, System.EventArgs e)
        {
            ExportLog();
        }
    }
}
