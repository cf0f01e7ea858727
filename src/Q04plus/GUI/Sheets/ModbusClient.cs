/*
 * Property sheet for Modbus client settings. SheetSelected binds the passed model to the view
 * model and shows it, hides the comm port settings and installs range validators for polling
 * interval and request gap from the "modbus client" schema section. All of this runs between
 * BeginUpdate and EndUpdate so the grid redraws once.
 */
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
    public class ModbusClient : Master
    {
        const string CSheetName = "ModbusClient";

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

        public ModbusClient(Q04plus owner, Schema schema)
            : base(owner, schema)
        {
            InitializeComponent();
            ef = new Workbench.Q04plus.GUI.Sheets.ViewModel.ModbusClient();
        }

        public override void SheetSelected(object data)
        {
            // Everything up to EndUpdate is batched; a return or exception before EndUpdate would
            // leave the grid in update mode.
            pgSettings.BeginUpdate();
            Workbench.Q04plus.Model.ModbusClient ms = data as Workbench.Q04plus.Model.ModbusClient;
            ef.Model = ms;
            pgSettings.SelectedObject = ef;
            // Hiding runs after SelectedObject is set, since the grid's properties only exist once
            // the view model is attached.
            HideCommPortSettings();
            SetValidators();
            base.SheetSelected(data);
            pgSettings.EndUpdate();
        }

        private void SetValidators()
        {
            // Validators are reinstalled on every selection, with bounds taken from the schema
            // path given.
            SetRangeValidator(25, new String[] {"modbus client", "polling interval"});
            SetRangeValidator(26, new String[] {"modbus client", "request gap"});
        }

        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Enabled", ee.GetPropertyHelpText(CSheetName, "Enabled"));
            return true;
        }

    }
}
