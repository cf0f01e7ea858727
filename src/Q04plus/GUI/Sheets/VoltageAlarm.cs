#region Using Directives

using System;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model.Schema;

#endregion

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// This class takes care of the Voltage Alarm sheet for QWM products.
    /// </summary>
    public class VoltageAlarm : Base
    {
        #region Constants
        /// <summary>
        /// The name of the sheet.
        /// </summary>
        private const string CSheetName = "VoltageAlarm";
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
            //VoltageAlarm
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
        /// This constructor is called when a Voltage Alarm sheet is created.
        /// </summary>
        /// <param name="parent">The Q04 object that owns this sheet.</param>
        /// <param name="schema">The schema for this Workbench client.</param>
        public VoltageAlarm(Q04plus parent, Schema schema)
            : base(parent, schema)
        {
            // This call is required by the designer.
            InitializeComponent();

            // Create the view model.
            this.ef = new ViewModel.VoltageAlarm();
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
            return this.ee.GetPageTitle(this.GetSheetName());
        }
       
        #endregion

        #region Overridden interface methods

        /// <summary>
        /// This derived sheet has been selected i.e comes to the foreground (by clicking
        /// on the tab header). How you derived the base SheetSelected function to do whatever you
        /// need this sheet to do when it is in the foreground.
        /// </summary>
        /// <param name="data">The model data that this sheet must represent.</param>
        public override void SheetSelected(object data)
        {
            // The model must be attached before the grid is bound, so the grid reads the new data
            // rather than the previous selection.
            this.ef.SetModel<Model.VoltageAlarm>(data);
            // Any exception from binding the grid is swallowed, so the sheet still reaches the
            // base selection logic even if the grid rejects the object.
            try
            {
                this.pgSettings.SelectedObject = this.ef;
            }
            catch (Exception)
            {
            }

            // The base call runs last, after the grid already shows the current view model.
            base.SheetSelected(data);
        }

        /// <summary>
        /// Set the Help Comments for property fields on this sheet.
        /// </summary>
        protected override bool SetHelpComments()
        {
            // The first argument is the view-model property name and the second is the key passed
            // to the help text lookup, so the two are spelt differently.
            this.SetPropertyHelp("AlmVoltage", this.ee.GetPropertyHelpText(CSheetName, "Alm Voltage"));
            this.SetPropertyHelp("AlmDelay", this.ee.GetPropertyHelpText(CSheetName, "Alm Delay"));
            this.SetPropertyHelp("RtnVoltage", this.ee.GetPropertyHelpText(CSheetName, "Rtn Voltage"));
            this.SetPropertyHelp("RtnDelay", this.ee.GetPropertyHelpText(CSheetName, "Rtn Delay"));

            return true;
        }
        #endregion Overridden interface methods
        #endregion
    }
}
