using System;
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
    /// <summary>
    /// Property sheet for Modbus master settings. The constructor creates the view model and
    /// subscribes DisplayedValuesNeeded to the grid itself. SheetSelected binds the model and
    /// installs five range validators from the "modbus master" schema section. The drop-down
    /// handler serves the comm port, serial settings and Mode from the schema and defers the rest
    /// to base.
    /// </summary>
    public class ModbusMaster : Master
    {
        const string CSheetName = "ModbusMaster";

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

        private void InitializeComponent()
        {
        }

        #endregion

        public ModbusMaster(Q04plus owner, Schema schema)
            : base(owner, schema)
        {
            InitializeComponent();
            ef = new Workbench.Q04plus.GUI.Sheets.ViewModel.ModbusMaster();
            // Unlike the IPB master sheet, this sheet attaches the handler explicitly in its own
            // constructor.
            pgSettings.DisplayedValuesNeeded += new VisualHint.SmartPropertyGrid.PropertyGrid.DisplayedValuesNeededEventHandler(DisplayedValuesNeeded);
        }

        /// <summary>
        /// Does nothing while ef is missing; a model of another type is stored as null through the
        /// cast.
        /// </summary>
        void SetModel(object data)
        {
            if (ef == null)
                return;

            ef.Model = data as Workbench.Q04plus.Model.ModbusMaster;
        }

        /// <summary>
        /// Returns null both when ef is missing and when the bound model is not a Modbus master.
        /// </summary>
        Workbench.Q04plus.Model.ModbusMaster GetModel()
        {
            if (ef == null)
                return null;

            return ef.Model as Workbench.Q04plus.Model.ModbusMaster;
        }

        public override void SheetSelected(object data)
        {
            SetModel(data);
            // SelectedObject is set after SetModel so the grid shows the new model's values before
            // the validators are attached.
            pgSettings.SelectedObject = ef;
            SetValidators();
            base.SheetSelected(data);
        }

        private void SetValidators()
        {
            SetRangeValidator(4, new String[] {"modbus master", "address"});
            SetRangeValidator(26, new String[] {"modbus master", "polling interval"});
            SetRangeValidator(27, new String[] {"modbus master", "request timeout"});
            SetRangeValidator(28, new String[] {"modbus master", "request gap"});
            SetRangeValidator(29, new String[] {"modbus master", "max attempts"});
        }

        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Enabled", ee.GetPropertyHelpText(CSheetName, "Enabled"));
            return true;
        }

        protected override void DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
        {

            if (e.PropertyEnum.Property.Name == "CommPort")
            {
                e.DisplayedValuePairs = SchemaCommPortsDisplayedValuePairs("modbus master");
            }
            else if (e.PropertyEnum.Property.Name == "BaudRate")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("modbus master", "baud rate", GetStandardBaudRates());
            }
            else if (e.PropertyEnum.Property.Name == "Parity")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("modbus master", "parity");
            }
            else if (e.PropertyEnum.Property.Name == "StopBits")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("modbus master", "stop bits");
            }
            else if (e.PropertyEnum.Property.Name == "DataBits")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("modbus master", "data bits");
            }
            else if (e.PropertyEnum.Property.DisplayName == "Mode")
            {
                // Mode choices come from the enum the schema defines at "modbus master"/"mode"
                // rather than from port settings.
                e.DisplayedValuePairs = GetDisplayedValuePairs(m_schema.GetEnumProperty(new String[] { "modbus master", "mode" }).Enum);
            }
            else
            {
                base.DisplayedValuesNeeded(sender, e);
            }
        }
    }
}
