/*
 * Gives the Modbus TCP module sheet its own settings grid: the incoming model is wrapped in a TCP
 * view model, shown in the inherited grid, and the "Address" row is relabelled "Uid" before the
 * model goes back to the base sheet.
 */
using Workbench.Q04plus.Comms;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class ModbusTcpModule : ModbusModule
    {
        #region Construction
        public ModbusTcpModule(Q04plus owner, Schema schema)
            : base(owner, schema)
        {

        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Returns the same model object it was given, so the base class keeps working on the model
        /// while the grid edits it through the view model.
        /// </summary>
        protected override Model.ModbusModule PrepareDataAndProperties(object data)
        {
            // The "as" cast gives null for any object that is not a Model.ModbusTcpModule, and
            // that null is what the view model receives and what the method returns.
            Model.ModbusTcpModule datum = data as Model.ModbusTcpModule;
            ef = new ViewModel.ModbusTcpModule();
            ef.Model = datum;
            // The grid must hold the view model before it is walked, because its property list is
            // built from the selected object.
            pgSettings.SelectedObject = ef;

            // Only the first row whose display name is exactly "Address" is renamed, and the loop
            // stops there.
            PropertyEnumerator el = pgSettings.FirstProperty;
            while (el != pgSettings.LastProperty)
            {
                if ("Address" == el.Property.DisplayName)
                {
                    el.Property.DisplayName = "Uid";
                    break;
                }
                el.MoveNext();
            }

            return datum;
        }
        #endregion
    }
}
