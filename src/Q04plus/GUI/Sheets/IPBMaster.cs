/*
 * Property sheet that edits IPB master settings. The constructor creates the view model ef, and
 * SheetSelected points it at the model object passed in and shows it in the grid before base
 * handling runs. SetHelpComments attaches help text to five properties. DisplayedValuesNeeded
 * fills the drop-down choices for the comm port and serial settings from the "ipb master" schema
 * section and defers all other properties to the base class.
 */
using System.Windows.Forms;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model.Schema;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class IPBMaster : Master
    {
        const string CSheetName = "IPBMaster";

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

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
        }

        #endregion

        public IPBMaster(Q04plus owner, Schema schema)

            : base(owner, schema)
        {
            InitializeComponent();
            // ef is created in the constructor because SheetSelected assigns to ef.Model without a
            // null check.
            ef = new Workbench.Q04plus.GUI.Sheets.ViewModel.IPBMaster();
        }

        public override void SheetSelected(object data)
        {
            // If data is not an IPB master model, the cast gives null and the view model is bound
            // to null.
            Workbench.Q04plus.Model.IPBMaster ms = data as Workbench.Q04plus.Model.IPBMaster;
            ef.Model = ms;
            // The model is set before SelectedObject so the grid reads values from the newly
            // selected model.
            pgSettings.SelectedObject = ef;
            base.SheetSelected(data);
        }

        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Enabled", ee.GetPropertyHelpText(CSheetName, "Enabled"));
            SetPropertyHelp("Address", ee.GetPropertyHelpText(CSheetName, "Address"));
            // Grid property names and help keys differ in spacing, for example ModuleGap against
            // "Module Gap", so each pair must be kept in step by hand.
            SetPropertyHelp("ModuleGap", ee.GetPropertyHelpText(CSheetName, "Module Gap"));
            SetPropertyHelp("PollingGap", ee.GetPropertyHelpText(CSheetName, "Polling Gap"));
            SetPropertyHelp("Timeout", ee.GetPropertyHelpText(CSheetName, "Timeout"));
            return true;
        }

        protected override void DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
        {

            if (e.PropertyEnum.Property.Name == "CommPort")
            {
                e.DisplayedValuePairs = SchemaCommPortsDisplayedValuePairs("ipb master");
            }
            else if (e.PropertyEnum.Property.Name == "BaudRate")
            {
                // Baud rate is the only setting that is also given the standard baud rate list
                // alongside the schema section.
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("ipb master", "baud rate", GetStandardBaudRates());
            }
            else if (e.PropertyEnum.Property.Name == "Parity")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("ipb master", "parity");
            }
            else if (e.PropertyEnum.Property.Name == "StopBits")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("ipb master", "stop bits");
            }
            else if (e.PropertyEnum.Property.Name == "DataBits")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("ipb master", "data bits");
            }
            else
            {
                // Properties not named above, including any added later, get their choices from
                // the base sheet.
                base.DisplayedValuesNeeded(sender, e);
            }
        }
    }
}
