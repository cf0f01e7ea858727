/*
 * Starts the Windows Forms application with the main form on a single-threaded apartment thread
 * and shows any exception that escapes the message loop in a message box. It also holds the domain
 * check that the settings sheets use to hide properties.
 */
using System;
using System.Windows.Forms;
using Comms;
using System.Net.NetworkInformation;

using VellaZa.Controls;

namespace Workbench
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMain());
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Exception while running the application:\n{0}", ex.Message), "Error");
            }
        }

        public static bool IsVellaZa()
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            // Upper-casing the reported domain name makes the comparison ignore its case.
            return properties.DomainName.ToUpper() == "VELLAZA.LOCAL";
        }
    }
}
