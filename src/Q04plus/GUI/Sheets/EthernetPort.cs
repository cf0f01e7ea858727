#region Using Directives

using System;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.RtuState;

#endregion

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// This class takes care of the Ethernet sheet: the network configuration of the RTU and the
    /// network state the RTU reports.
    /// </summary>
    public class EthernetPort : Base
    {
        #region Constants
        /// <summary>
        /// The name of the sheet.
        /// </summary>
        private const string CSheetName = "EthernetPort";
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// The container that we pass to various controls to help them manage their lifetime
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            //EthernetPort
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = CSheetName;
            this.Size = new System.Drawing.Size(471, 395);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructors
        /// <summary>
        /// This constructor is called when an Ethernet sheet is created.
        /// </summary>
        /// <param name="parent">The Q04 object that owns this sheet.</param>
        /// <param name="schema">The schema for this Workbench client.</param>
        public EthernetPort(Q04plus parent, Schema schema)
            : base(parent, schema)
        {
            // This call is required by the designer.
            InitializeComponent();

            // Create the view model.
            this.ef = new ViewModel.EthernetPort();
        }
        #endregion

        #region Overrides
        #region Protected methods
        /// <summary>
        /// Get the sheet name for this derived sheet instance.
        /// </summary>
        /// <returns>The identifier for this particular derived sheet.</returns>
        protected override string GetSheetName()
        {
            return CSheetName;
        }

        /// <summary>
        /// Get the sheet title for this generic sheet
        /// </summary>
        /// <returns>The sheet title for this generic sheet</returns>
        protected override string GetSheetTitle()
        {
            return this.ee.GetPageTitle("Network");
        }
        #endregion

        #region Overridden interface methods
        /// <summary>
        /// Shows the network configuration of the model and asks the RTU for its current network
        /// state when it is online.
        /// </summary>
        /// <param name="data">The model data that this sheet must represent.</param>
        public override void SheetSelected(object data)
        {
            this.ef.SetModel<Model.EthernetPort>(data);
            try
            {
                this.pgSettings.SelectedObject = this.ef;
            }
            catch (Exception)
            {
            }

            base.SheetSelected(data);

            if (this.ee.IsOnline)
            {
                this.ee.ReadNetworkInfo();
            }
        }

        /// <summary>
        /// The view model's descriptions are the help texts of this sheet.
        /// </summary>
        protected override bool SetHelpComments()
        {
            return true;
        }
        #endregion Overridden interface methods
        #endregion

        #region Public methods
        /// <summary>
        /// Copies the network state the RTU reported into the Current State rows. Replies arrive
        /// off the UI thread, so the update is passed to it when the sheet has a handle.
        /// </summary>
        /// <param name="data">The RTU state data.</param>
        public new void SetData(object data)
        {
            SystemData systemData = data as SystemData;
            ViewModel.EthernetPort model = this.ef as ViewModel.EthernetPort;
            if (systemData == null || model == null)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<object>(SetData), data);
                return;
            }

            model.CurrentAddress = systemData.NetworkInfo.Address;
            model.CurrentNetmask = systemData.NetworkInfo.Netmask;
            model.CurrentGateway = systemData.NetworkInfo.Gateway;
            model.CurrentHostname = systemData.NetworkInfo.Hostname;

            if (this.ef.Model != null)
            {
                this.pgSettings.RefreshProperties();
            }
        }
        #endregion
    }
}
