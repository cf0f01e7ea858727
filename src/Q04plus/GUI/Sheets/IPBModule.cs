/*
 * Shows an expansion module in a property grid bound to an IPBModule view model, whose Model is
 * replaced with the object given on each selection. Selecting the sheet disables four fixed
 * property ids. The sheet supplies help text for Name and Address, builds its title from the
 * module's IPBType, and fills the option list of the "Expansion Module Type" property.
 */
using System;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using IPBModuleModel = Workbench.Q04plus.Model.IPBModule;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class IPBModule : ModuleBase
    {
        private const string CSheetName = "IPBModule";
        private IContainer components = null;
        public const int ModbusRangesPropertyId = 100;

        public IPBModule(Q04plus owner, Schema schema)
            : base(owner, schema)
        {
            InitializeComponent();

            // The view model is created once; later selections replace only its Model.
            ef = new ViewModel.IPBModule();
            pgSettings.DisplayedValuesNeeded += new PropertyGrid.DisplayedValuesNeededEventHandler(DisplayedValuesNeeded);
        }

        private IPBModuleModel GetData()
        {
            IPBModuleModel data = ef.Model as IPBModuleModel;
            return data;
        }

        protected override void SetData(object data)
        {
            IPBModuleModel module = data as IPBModuleModel;
            ef.Model = module;
        }

        /// <summary>
        /// SetData runs before SelectedObject is assigned so the grid shows the new module. The
        /// properties with ids 1001 to 1004 are then disabled before the base handler runs.
        /// </summary>
        public override void SheetSelected(object data)
        {
            SetData(data);
            pgSettings.SelectedObject = ef;

            EnableProperty(1001, false);
            EnableProperty(1002, false);
            EnableProperty(1003, false);
            EnableProperty(1004, false);

            base.SheetSelected(data);
        }

        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Name", ee.GetPropertyHelpText(CSheetName, "Name"));
            SetPropertyHelp("Address", ee.GetPropertyHelpText(CSheetName, "Address"));
            return true;
        }

        /// <summary>
        /// Example: an IPBType of "mixed io" gives "Mixed Io Expansion Module"; ToTitleCase leaves
        /// words that are all upper case as they are. Without a model, the base title is used.
        /// </summary>
        protected override string GetSheetTitle()
        {
            IPBModuleModel data = GetData();
            if (data != null)
                return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(data.IPBType) + " Expansion Module";
            return base.GetSheetTitle();
        }

        /// <summary>
        /// Matches by display name, so only the "Expansion Module Type" property gets the "ipb
        /// modules" option list.
        /// </summary>
        protected void DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
        {
            if (e.PropertyEnum.Property.DisplayName == "Expansion Module Type")
                e.DisplayedValuePairs = GetOptions("ipb modules");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
        }

        #endregion
    }
}
