using Workbench.Q04plus.Comms;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.GUI.UserControls;
using Workbench.Q04plus.GUI.ViewModel;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Validation;
using Modbus = Workbench.Q04plus.Comms.WorkbenchProtocol.Setup.TcpAddrs;
using Setup = Workbench.Q04plus.Comms.WorkbenchProtocol.Setup;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Model.Schema;
using NamedMeta = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.NamedMeta;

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
        /// Binds the grid to a new view model, then renames the "Address" row to "Uid".
        /// </summary>
        protected override Model.ModbusModule PrepareDataAndProperties(object data)
        {
            Model.ModbusTcpModule datum = data as Model.ModbusTcpModule;
            m_propertyMasks = new ViewModel.ModbusTcpModule();
            m_propertyMasks.Model = datum;
            pgSettings.SelectedObject = m_propertyMasks;

            // The walk stops before LastProperty, so that row is never checked. It stops at the
            // first match, so only one row is renamed.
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
