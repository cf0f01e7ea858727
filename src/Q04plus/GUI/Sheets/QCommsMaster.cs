#region Using Directives

using System;
using System.Collections.Generic;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;

#endregion

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// Takes care of the Q-Comms Master sheet.
    /// </summary>
    public class QCommsMaster : Master
    {
        #region Constants
        /// <summary>The name of the sheet</summary>
        private const string CSheetName = "QCommsMaster";

        #endregion

        #region Destructors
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
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion

        #region Constructors
        /// <summary>
        /// This constructor is called when a Q-Comms Master sheet is created.
        /// </summary>
        /// <param name="owner">The Q04 object that owns this sheet.</param>
        /// <param name="schema">The schema document</param>
        public QCommsMaster(Q04plus owner, Schema schema)
            : base(owner, schema)
        {
            // This call is required by the designer.
            InitializeComponent();
            ef = new ViewModel.QCommsMaster();
            // The handler is attached explicitly here, in addition to the base class's own wiring.
            this.pgSettings.DisplayedValuesNeeded += DisplayedValuesNeeded;

        }
        #endregion

        #region Methods
        /// <summary>
        /// Set the model
        /// </summary>
        /// <param name="data">The model</param>
        private void SetModel(object data)
        {
            if (ef == null)
            {
                return;
            }
            ef.Model = data as Model.QCommsMaster;
        }

        private Model.QCommsMaster GetModel()
        {
            if (ef == null)
            {
                return null;
            }
            return ef.Model as Model.QCommsMaster;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// When a Q-Comms master sheet is selected, then this base function is called.
        /// </summary>
        /// <param name="data">The Q-Comms master setup to show, or null if this is a new Q-Comms master and 
        /// no form data exists.</param>
        public override void SheetSelected(object data)
        {
            SetModel(data);
            pgSettings.SelectedObject = ef;

            base.SheetSelected(data);

            Model.QCommsMaster qCommsMaster = GetModel();
            // The port fields are filled from the settings of the chosen equipment; this assumes
            // the model and its settings dictionary are present.
            AssignEquipmentSettingsProps(qCommsMaster.Equipment, qCommsMaster.EquipmentSettings.EquipmentSettings);
        }

        /// <summary>
        /// Set the help comments.
        /// </summary>
        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Enabled", this.ee.GetPropertyHelpText(CSheetName, "Enabled"));
            SetPropertyHelp("DigitalInputs", this.ee.GetPropertyHelpText(CSheetName, "Digital Inputs"));
            SetPropertyHelp("DigitalOutputs", this.ee.GetPropertyHelpText(CSheetName, "Digital Outputs"));
            SetPropertyHelp("AnalogueInputs", this.ee.GetPropertyHelpText(CSheetName, "Analogue Inputs"));
            SetPropertyHelp("AnalogueOutputs", this.ee.GetPropertyHelpText(CSheetName, "Analogue Outputs"));

            return true;
        }

        /// <summary>
        /// This walks every grid entry and applies the range to all properties with a matching
        /// name, not just the first one.
        /// </summary>
        private void SetRanges(string propertyName, int min, int max)
        {
            foreach (object obj in pgSettings)
            {
                Property property = obj as Property;
                if (property != null && property.Name == propertyName)
                {
                    PropertyEnumerator pe = pgSettings.FindProperty(property.Id);
                    property.Value.Validator = new WorkshopPropertyGrid.PropertyValidatorRange(min, max);
                }
            }
        }

        /// <summary>
        /// Assigns the com port settings to the sheet
        /// </summary>
        /// <param name="equipmentName">Name of the equipment in the equipmentSettings dictionary</param>
        /// <param name="equipmentSettings">A dictionary containing all the COM port settings.</param>
        protected void AssignEquipmentSettingsProps(string equipmentName, Dictionary<string, Model.QComms.EquipmentSettings> equipmentSettings)
        {
            // An equipment name missing from the dictionary leaves the current port values
            // unchanged.
            if (!equipmentSettings.ContainsKey(equipmentName))
            {
                return;
            }
            Model.QComms.EquipmentSettings equipSettings = equipmentSettings[equipmentName];
            // The view model is used as a Task to reach the port fields, and the cast assumes it
            // is one.
            ViewModel.Task task = ef as ViewModel.Task;

            task.BaudRate = equipSettings.CommPortSettings.BaudRate;
            task.DataBits = equipSettings.CommPortSettings.DataBits;
            task.StopBits = equipSettings.CommPortSettings.StopBits;
            task.Parity = equipSettings.CommPortSettings.Parity;

            // The grid is refreshed so the new port values appear, and help text is reapplied
            // afterwards.
            pgSettings.RefreshProperties();
            SetHelpComments();
        }

        protected override void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyEnum.Property.Name == "Equipment")
            {
                //  The Equipment has been changed so change the COM port settings.

                //  Blow away the settings we've grafted onto equipment settings
                //  so everything gets reset by the schema.
                ResetCommPortSettingsDisplayedValues();

                // After the displayed lists are reset, the port values are reloaded for the newly
                // chosen equipment.
                Model.QCommsMaster qcommsMaster = GetModel();
                AssignEquipmentSettingsProps(qcommsMaster.Equipment, qcommsMaster.EquipmentSettings.EquipmentSettings);
            }
            else if (e.PropertyEnum.Property.Name == "CommPort")
            {
                //  Save the Comm Port Option into the EquipmentSettings map.
                Model.QCommsMaster qCommsMaster = ef.Model as Model.QCommsMaster;
                // The lookup lowercases the equipment name, unlike AssignEquipmentSettingsProps,
                // which uses it as stored. A key that is missing throws here.
                string equipment = qCommsMaster.Equipment.ToLower();
                Model.QComms.EquipmentSettings equipmentSettings = qCommsMaster.EquipmentSettings.EquipmentSettings[equipment];
                equipmentSettings.CommPort = ((Model.QCommsMaster)ef.Model).CommPort;
            }

            base.PropertyChanged(sender, e);
        }

        protected override void DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
        {
            if (e.PropertyEnum.Property.Name == "Equipment")
            {
                EnumOption equipment = m_schema.GetEnumProperty("qcomms master", "equipment option");
                e.DisplayedValuePairs = GetDisplayedValuePairs(equipment.Enum);
            }
            else if (e.PropertyEnum.Property.Name == "CommPort")
            {
                e.DisplayedValuePairs = SchemaCommPortsDisplayedValuePairs("qcomms master");
            }
            else if (e.PropertyEnum.Property.Name == "BaudRate")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("qcomms master", "baud rate", GetStandardBaudRates());
            }
            else if (e.PropertyEnum.Property.Name == "Parity")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("qcomms master", "parity");
            }
            else if (e.PropertyEnum.Property.Name == "StopBits")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("qcomms master", "stop bits");
            }
            else if (e.PropertyEnum.Property.Name == "DataBits")
            {
                e.DisplayedValuePairs = SchemaPortSettingsDisplayedValuePairs("qcomms master", "data bits");
            }
            else
            {
                base.DisplayedValuesNeeded(sender, e);
            }
        }
        #endregion

        #region Private Helpers

        /// <summary>
        /// The model's equipment is used first, and the schema default only when it is empty or
        /// there is no model. For example, empty equipment gives the default from "equipment
        /// option".
        /// </summary>
        private string GetEquipment(string rootKey)
        {
            string equipment = "";
            Model.QCommsMaster qCommsMaster = GetModel();
            if (qCommsMaster != null)
            {
                equipment = qCommsMaster.Equipment;
            }

            if (equipment == "")
            {
                EnumOption equipmentEnum = m_schema.GetEnumProperty(rootKey, "equipment option");
                equipment = equipmentEnum.Default.ToString();
            }
            return equipment;
        }
        /// <summary>
        /// Figures out the displayed values pairs for the comm port options.
        /// </summary>
        /// <returns>Array of displayed values in the form of:
        ///     displayedValue0, acutalValue0, displayedValue1, actualValue1
        /// </returns>
        protected object[] SchemaCommPortsDisplayedValuePairs(string rootKey)
        {
            // The list of available ports depends on which equipment is selected, so it is looked
            // up under that equipment.
            string equipment = GetEquipment(rootKey);

            //  The comm port options can vary with different equipment
            EnumOption ports = m_schema.GetEnumProperty(rootKey, "equipment settings",
                                                                 equipment, "com port option");
            return GetDisplayedValuePairs(ports.Enum);
        }

        /// <summary>
        /// Figure out the displayed values pairs for the port settings like baud, parity, stop bits, and data bits
        /// </summary>
        /// <param name="rootKey">The root key of the schema section</param>
        /// <param name="propertyName">The name of the port property like Baud, Parity, Stop Bits, or Data Bits</param>
        /// <returns></returns>
        protected object[] SchemaPortSettingsDisplayedValuePairs(string rootKey, string propertyName)
        {
            string equipment = GetEquipment(rootKey);

            EnumOption equipSetting = m_schema.GetEnumProperty(rootKey, "equipment settings",
                                                                        equipment, "com port settings", propertyName);
            return GetDisplayedValuePairs(equipSetting.Enum);
        }

        protected object[] SchemaPortSettingsDisplayedValuePairs(string rootKey, string propertyName, List<object> values)
        {
            string equipment = GetEquipment(rootKey);

            RangeOption equipSetting = m_schema.GetDiscreteRangeProperty(rootKey, "equipment settings",
                                                                              equipment, "com port settings", propertyName);
            // The standard value list is filtered to the equipment's range, with the double bounds
            // truncated to ints.
            return GetDisplayedValuePairs(values, (int)(double)equipSetting.Min, (int)(double)equipSetting.Max);
        }
        #endregion
    }
}
