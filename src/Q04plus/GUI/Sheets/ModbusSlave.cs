#region Using Directives

using System;
using System.Collections.Generic;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;

#endregion

namespace Workbench.Q04plus.GUI.Sheets
{
	/// <summary>
	/// This class takes care of the modbus slave tabbed sheet, which looks after 
	/// the COM and TCP settings.
	/// </summary>
	public class ModbusSlave : Slave
	{
        #region Constants

		/// <summary>The name of the sheet</summary>
		private const string CSheetName = "ModbusSlave";

        #endregion

        #region Constructors and destructors


		/// <summary>
		/// This constructor is called when a Modbus Slave sheet is created.
		/// </summary>
		/// <param name="owner">The Q04 object that owns this sheet.</param>
        /// <param name="schema">The schema document</param>
        public ModbusSlave(Q04plus owner, Schema schema)
			: base(owner, schema)
		{
			// This call is required by the designer.
			InitializeComponent();
            // The view model is created once, and each selection only swaps its model.
            ef = new ViewModel.ModbusSlave();
		}
        #endregion

        #region Methods
        /// <summary>
        /// Set the model
        /// </summary>
        /// <param name="data">The model</param>
        private void SetModel(object data)
        {
            // Without a view model there is nothing to attach to; a data object of another type is
            // stored as null through the as-cast.
            if (ef == null)
            {
                return;
            }
            ef.Model = data as Model.ModbusSlave;
        }

        private Model.ModbusSlave GetModel()
        {
            if (ef == null)
            {
                return null;
            }
            return ef.Model as Model.ModbusSlave;
        }
        #endregion

        #region Interface methods
		/// <summary>
		/// When a slave sheet is selected, then this base function is called.
		/// </summary>
		/// <param name="data">The slave setup to show, or null if this is a new slave and 
		/// no form data exists.</param>
		public override void SheetSelected(object data)
		{
            // Order matters: the model is set, the grid is bound, and only then are properties
            // looked up and adjusted by id.
            SetModel(data);
            pgSettings.SelectedObject = ef;

			base.SheetSelected(data);

            // This assumes data was a ModbusSlave; null data would fail on the next line.
            Model.ModbusSlave modbusSlave = GetModel();

            SetupByMode(modbusSlave.Mode);
            SetValidators();
            HideCommPortProperty();
            // Property 100 is a combined port selector: in TCP mode it shows "ethernet" instead of
            // the stored serial port.
            InitFakeCommPort(modbusSlave.CommPort);

            SetHelpComments();
        }

        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Enabled", ee.GetPropertyHelpText(CSheetName, "Enabled"));
            SetPropertyHelp("Address", ee.GetPropertyHelpText(CSheetName, "Address"));

            return true;
        }

        private void SetValidators()
        {
            PropertyEnumerator pe = pgSettings.FindProperty(ViewModel.Slave.AddressPropertyId);
            if (pe != pgSettings.RightBound)
            {
                RangeOption rangeOption = m_schema.GetDiscreteRangeProperty("modbus slave", "address");
                // The schema range is stored as doubles and truncated to ints for the validator.
                pe.Property.Value.Validator = new WorkshopPropertyGrid.PropertyValidatorRange((int)(double)rangeOption.Min, (int)(double)rangeOption.Max);
            }
        }

        private void HideCommPortProperty()
        {
            // Property 3 is hidden, and its value is edited through property 100 instead.
            PropertyEnumerator pe = pgSettings.FindProperty(3);
            if (pe != pgSettings.RightBound)
            {
                pgSettings.ShowProperty(pe, false);
            }
        }

        private void InitFakeCommPort(string commPort)
        {
            Model.ModbusSlave modbusSlave = GetModel();

            if (modbusSlave.Mode == "TCP")
            {
                commPort = "ethernet";
            }
            
            PropertyEnumerator pe = pgSettings.FindProperty(100);
            if (pe != pgSettings.RightBound)
            {
                pe.Property.Value.SetValue(commPort);
            }
        }

        #endregion

        #region Event handlers
        protected override void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Property property = e.PropertyEnum.Property;
            string value;
            switch (property.Id)
            {
                case 5:
                    value = (string)e.PropertyEnum.Property.Value.GetValue();
                    // Only serial modes are remembered, so leaving ethernet can restore the last
                    // serial mode rather than TCP.
                    if (value != "TCP")
                    {
                        m_modeCache = value;
                    }
                    break;
                case 100:
                    // Choosing a port in property 100 also switches the sheet between TCP and
                    // serial layout.
                    SetupByPort((string)e.PropertyEnum.Property.Value.GetValue());
                    break;
            }

            base.PropertyChanged(sender, e);
        }

        /// <summary>
        /// An empty string means no serial mode has been seen yet, and ServerToSlave then falls
        /// back to "RTU".
        /// </summary>
        private string m_modeCache = "";
        /// <summary>
        /// Setup the sheet by Mode
        /// </summary>
        /// <param name="mode">RTU, ASCII or TCP.</param>
        private void SetupByMode(string mode)
        {
            if (mode == "TCP")
            {
                SlaveToServer();
            }
            else
            {
                ServerToSlave();
            }
        }

        /// <summary>
        /// Setup the sheet by port
        /// </summary>
        /// <param name="port">Port.</param>
        private void SetupByPort(string port)
        {
            if (port == "ethernet")
            {
                SlaveToServer();
            }
            else
            {
                //  Leave Connection Settings by checkboxes
                ServerToSlave();
                
                //  Setup specific connection
                Model.ModbusSlave modbusSlave = GetModel();
                // Only serial ports are written back to the model; "ethernet" exists only in the
                // displayed list.
                modbusSlave.CommPort = port;
            }
        }

        private void SlaveToServer()
        {
            PropertyEnumerator pe = this.FindPropertyByDisplayName("Serial Port Settings");
            if (pe != null)
            {
                pgSettings.ShowProperty(pe, false);
            }
            pe = pgSettings.FindProperty(101);
            if (pe != null)
            {
                pgSettings.ShowProperty(pe, true);
            }

            PropertyEnumerator mode = pgSettings.FindProperty(5);
            if (mode != pgSettings.RightBound)
            {
                mode.Property.Value.SetValue("TCP");
                // In TCP mode, Mode is fixed to "TCP" and locked, because the port choice implies
                // it.
                mode.Property.Value.ReadOnly = true;
            }
        }

        private void ServerToSlave()
        {
            PropertyEnumerator pe = this.FindPropertyByDisplayName("Serial Port Settings");
            if (pe != null)
            {
                pgSettings.ShowProperty(pe, true);
            }
            pe = pgSettings.FindProperty(101);
            if (pe != null)
            {
                pgSettings.ShowProperty(pe, false);
            }

            PropertyEnumerator mode = pgSettings.FindProperty(5);
            if (mode != pgSettings.RightBound)
            {
                string currentMode = (string)mode.Property.Value.GetValue();
                if (currentMode == "TCP")
                {
                    // When returning from TCP, the cached serial mode is restored, or "RTU" if
                    // none has been cached.
                    string modeSetting = m_modeCache != "" ? m_modeCache : "RTU";
                    mode.Property.Value.SetValue(modeSetting);
                }
                mode.Property.Value.ReadOnly = false;
            }
        }

        protected override void DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
        {
            if (e.PropertyEnum.Property.Name == "BaudRate")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("modbus slave", "baud rate", GetStandardBaudRates());
            }
            else if (e.PropertyEnum.Property.Name == "Parity")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("modbus slave", "parity");
            }
            else if (e.PropertyEnum.Property.Name == "StopBits")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("modbus slave", "stop bits");
            }
            else if (e.PropertyEnum.Property.Name == "DataBits")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("modbus slave", "data bits");
            }
            else if(e.PropertyEnum.Property.Id == 100)
            {
                EnumOption com = m_schema.GetEnumProperty("modbus slave", "com port option");
                // "ethernet" is appended to the schema's serial port list so that one selector
                // covers both link types.
                com.Enum.Add("ethernet");
                e.DisplayedValuePairs = GetDisplayedValuePairs(com.Enum);
            }
            else if (e.PropertyEnum.Property.DisplayName == "Mode")
            {
                EnumOption mode = m_schema.GetEnumProperty("modbus slave", "mode");
                // TCP is removed from the Mode list, because it can only be reached by choosing
                // "ethernet" as the port.
                mode.Enum.Remove("TCP");
                e.DisplayedValuePairs = GetDisplayedValuePairs(mode.Enum);
            }
            else
            {
                base.DisplayedValuesNeeded(sender, e);
            }
        }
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
        }
        #endregion

	}
}
