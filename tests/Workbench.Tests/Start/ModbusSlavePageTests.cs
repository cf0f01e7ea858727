// The Q04 Plus Modbus Slave page opened from frmMain's tree (created under Xvfb, not shown): its
// port list, and an Ethernet choice: valid against the shipped configuration schema, and the rows it
// hides and shows.
using System.Collections.Generic;
using System.Linq;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Xunit;
using Spg = VisualHint.SmartPropertyGrid;
using static Workbench.Tests.Reflect;

namespace Workbench.Tests.Start
{
    public class ModbusSlavePageTests
    {
        private static bool Shown(Spg.PropertyGrid grid, string label)
        {
            return Harness.Shown(grid.Cast<Spg.Property>().First(p => p.DisplayName == label));
        }

        [Fact]
        public void PortListHoldsEthernetOnce_AndAnEthernetChoiceLeavesTheConfigurationValid()
        {
            using (frmMain form = new frmMain())
            {
                Call(form, "SelectDevice", Workbench.Q04plus.Q04plus.StaticDeviceShortName);
                Workbench.Q04plus.Q04plus q04 = (Workbench.Q04plus.Q04plus)Field(form, "_curDevice");
                form.tvSelectNode("modbus slave");
                object page = form.PropertyGrid.SelectedObject;
                Spg.PropertyGrid grid = (Spg.PropertyGrid)Field(page, "pgSettings");
                Spg.Property port = grid.FindProperty(ModbusSlave.SlaveServerSelectorComPortId).Property;
                var ports = (List<KeyValuePair<object, string>>)Call(port.Value, "GetDisplayedValues");
                Assert.Equal(new object[] { "none", "RS232A", "RS232B", "RS485", "ethernet" }, ports.Select(p => p.Key));

                // Ethernet is kept as the TCP mode; what Save and Write to Device check stays valid.
                Call(grid, "CommitValue", port, "ethernet");
                Assert.Equal("TCP", ((ModbusSlave)Field(page, "ef")).Mode);
                Assert.Empty((List<Workbench.Q04plus.Model.ValidationError>)Call(q04, "ValidateConfiguration"));
                // The page finds its rows by name (Base.FindPropertyByName): the serial settings hide, the TCP port shows.
                Assert.False(Shown(grid, "Serial Port Settings"));
                Assert.True(Shown(grid, "TCP Port"));
            }
        }
    }
}
