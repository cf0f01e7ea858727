#region Using Directives

using System;
using System.Collections.Generic;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Model.Schema;

#endregion

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// Takes care of the Q-Comms Slave sheet. The equipment chosen decides the port lists, the
    /// port settings and whether connection settings are shown.
    /// </summary>
    public class QCommsSlave : Slave
    {
        #region Constants
        /// <summary>The name of the sheet</summary>
        private const string CSheetName = "QCommsSlave";

        /// <summary>The root key of this task in the schema</summary>
        private const string CSchemaRootKey = "qcomms slave";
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
        /// This constructor is called when a Q-Comms Slave sheet is created.
        /// </summary>
        /// <param name="owner">The Q04 object that owns this sheet.</param>
        /// <param name="schema">The schema document</param>
        public QCommsSlave(Q04plus owner, Schema schema)
            : base(owner, schema)
        {
            // This call is required by the designer.
            InitializeComponent();
            ef = new ViewModel.QCommsSlave();
        }
        #endregion

        #region Methods
        private Model.QCommsSlave GetModel()
        {
            if (ef == null)
            {
                return null;
            }
            return ef.Model as Model.QCommsSlave;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// When a Q-Comms slave sheet is selected, then this base function is called.
        /// </summary>
        /// <param name="data">The Q-Comms slave setup to show.</param>
        public override void SheetSelected(object data)
        {
            pgSettings.BeginUpdate();
            ef.Model = data as Model.QCommsSlave;
            pgSettings.SelectedObject = ef;

            base.SheetSelected(data);

            AssignEquipmentSettingsProps();
            pgSettings.EndUpdate();
        }

        protected override string GetSheetName()
        {
            return CSheetName;
        }

        /// <summary>
        /// Set the help comments.
        /// </summary>
        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Enabled", ee.GetPropertyHelpText(CSheetName, "Enabled"));
            SetPropertyHelp("Address", ee.GetPropertyHelpText(CSheetName, "Address"));
            SetPropertyHelp("Equipment", ee.GetPropertyHelpText(CSheetName, "Equipment"));
            return true;
        }

        /// <summary>
        /// Copies the chosen equipment's port settings into the grid and shows the connection
        /// settings only when that equipment has them.
        /// </summary>
        private void AssignEquipmentSettingsProps()
        {
            Model.QCommsSlave qCommsSlave = GetModel();
            if (qCommsSlave == null)
            {
                return;
            }

            Model.QComms.EquipmentSettings equipSettings = qCommsSlave.GetActiveEquipmentSettings();
            ViewModel.Task task = ef as ViewModel.Task;
            if (equipSettings != null)
            {
                task.BaudRate = equipSettings.CommPortSettings.BaudRate;
                task.DataBits = equipSettings.CommPortSettings.DataBits;
                task.StopBits = equipSettings.CommPortSettings.StopBits;
                task.Parity = equipSettings.CommPortSettings.Parity;
            }

            PropertyEnumerator connection = FindPropertyByDisplayName(ViewModel.QCommsSlave.CConnectionSettingsLabel);
            if (connection != null)
            {
                pgSettings.ShowProperty(connection, equipSettings != null && equipSettings.ConnectionSettings != null);
            }

            pgSettings.RefreshProperties();
            SetHelpComments();
        }

        protected override void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyEnum.Property.Name == "Equipment")
            {
                // The lists depend on the equipment, so they are rebuilt from the schema.
                ResetCommPortSettingsDisplayedValues();
                AssignEquipmentSettingsProps();
            }
            else if (e.PropertyEnum.Property.Name == "CommPort")
            {
                // The port is kept per equipment, so it is stored in that equipment's settings too.
                Model.QCommsSlave qCommsSlave = GetModel();
                Model.QComms.EquipmentSettings equipSettings = qCommsSlave.GetActiveEquipmentSettings();
                if (equipSettings != null)
                {
                    equipSettings.CommPort = qCommsSlave.CommPort;
                }
            }

            base.PropertyChanged(sender, e);
        }

        protected override void DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
        {
            if (e.PropertyEnum.Property.Name == "Equipment")
            {
                EnumOption equipment = m_schema.GetEnumProperty(CSchemaRootKey, "equipment option");
                e.DisplayedValuePairs = GetDisplayedValuePairs(equipment.Enum);
            }
            else if (e.PropertyEnum.Property.Name == "CommPort")
            {
                EnumOption ports = m_schema.GetEnumProperty(CSchemaRootKey, "equipment settings", GetEquipment(), "com port option");
                e.DisplayedValuePairs = GetDisplayedValuePairs(ports.Enum);
            }
            else if (e.PropertyEnum.Property.Name == "BaudRate")
            {
                RangeOption range = m_schema.GetDiscreteRangeProperty(CSchemaRootKey, "equipment settings", GetEquipment(), "com port settings", "baud rate");
                e.DisplayedValuePairs = GetDisplayedValuePairs(GetStandardBaudRates(), (int)(double)range.Min, (int)(double)range.Max);
            }
            else if (e.PropertyEnum.Property.Name == "Parity" || e.PropertyEnum.Property.Name == "StopBits" || e.PropertyEnum.Property.Name == "DataBits")
            {
                string setting = e.PropertyEnum.Property.Name == "Parity" ? "parity" : (e.PropertyEnum.Property.Name == "StopBits" ? "stop bits" : "data bits");
                EnumOption values = m_schema.GetEnumProperty(CSchemaRootKey, "equipment settings", GetEquipment(), "com port settings", setting);
                e.DisplayedValuePairs = GetDisplayedValuePairs(values.Enum);
            }
            else
            {
                base.DisplayedValuesNeeded(sender, e);
            }
        }
        #endregion

        #region Private Helpers
        /// <summary>
        /// The model's equipment, or the schema default when it is empty.
        /// </summary>
        private string GetEquipment()
        {
            Model.QCommsSlave qCommsSlave = GetModel();
            string equipment = qCommsSlave != null ? qCommsSlave.Equipment : "";
            if (equipment == "")
            {
                equipment = m_schema.GetEnumProperty(CSchemaRootKey, "equipment option").Default.ToString();
            }
            return equipment;
        }
        #endregion
    }
}
