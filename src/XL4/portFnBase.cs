/*
 * Holds the settings for one port function, meaning the role a communications port plays. The base
 * class returns fixed defaults: the name "Not Configured", 1200 baud, no parity, no flow control
 * and TCP port 20000. It also has empty hooks for building the property grid, saving, disk
 * persistence, property changes and defaults, which subclasses override as they need.
 * SetBaudParityFlow writes serial settings into grid properties 1 to 4 and enables or disables
 * each one. portFnQ53Ethernet overrides the name and adds one IP address property to the grid,
 * which the grid binds to its IPAddress property by name.
 */
using Comms.XL4;

namespace Workbench.XL4
{
    public class portFnBase
    {
        /// <summary>
        /// Subclasses override this to give their display name; the base returns the shared "Not
        /// Configured" constant.
        /// </summary>
        public virtual string PortFunctionName
        {
            get
            {
                return portFnBase.PortNotConfigured;
            }
        }

        public const string PortNotConfigured = "Not Configured";
        const string _portFnName = "Not Configured";

        const XL4PacketHandler.RS232BaudRates _rS232Baud = XL4PacketHandler.RS232BaudRates.Baud1200;
        const XL4PacketHandler.RS232Parity _rs232Parity = XL4PacketHandler.RS232Parity.ParityNone;
        const XL4PacketHandler.RS232FlowControl _rs232Flow = XL4PacketHandler.RS232FlowControl.FlowNone;

        const int _ethernetTCPPort = 20000;

        public virtual XL4PacketHandler.RS232BaudRates PortBaudRate
        {
            get
            {
                return XL4PacketHandler.RS232BaudRates.Baud1200;
            }
        }

        public virtual XL4PacketHandler.RS232Parity PortParity
        {
            get
            {
                return XL4PacketHandler.RS232Parity.ParityNone;
            }
        }
        public virtual XL4PacketHandler.RS232FlowControl PortFlowControl
        {
            get
            {
                return XL4PacketHandler.RS232FlowControl.FlowNone;
            }
        }

        /// <summary>
        /// Every subclass shown keeps the 20000 default, because none of them overrides this
        /// property.
        /// </summary>
        public virtual int PortTCPPort
        {
            get
            {
                return _ethernetTCPPort;
            }
        }

        /// <summary>
        /// Adds a function's own rows to the settings grid; overrides must advance id for every row
        /// they append, so the caller's later ids stay unique.
        /// </summary>
        public virtual void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgGrid, VisualHint.SmartPropertyGrid.PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
        }

        public virtual void SaveDeviceFunctionSpecificProperties()
        {
        }

        public virtual void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
        }

        public virtual void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
        }

        public virtual void PropertyChanged(int propId)
        {
        }

        public virtual void DefaultSettings()
        {
        }

        /// <summary>
        /// Assumes the grid's properties 1 to 4 hold baud, parity, stop bits and flow, in that
        /// order. If enableOnly is true, a field that is being enabled keeps its current value, and
        /// only fields being disabled are forced to the given value. Example: with enableOnly=true
        /// and enableBaud=false, the baud is set to baud and then greyed out; with
        /// enableOnly=false, all four values are written.
        /// </summary>
        public void SetBaudParityFlow(bool enableOnly,
            WorkshopPropertyGrid.WorkshopPropertyGrid wpg,
            XL4PacketHandler.RS232BaudRates baud, bool enableBaud,
            XL4PacketHandler.RS232Parity parity, bool enableParity,
            XL4PacketHandler.RS232StopBits stopBits, bool enableStop,
            XL4PacketHandler.RS232FlowControl flow, bool enableFlow)
        {
            // The result of FindProperty is used without a null check, so property id 1 must
            // already exist in the grid.
            VisualHint.SmartPropertyGrid.PropertyEnumerator enumProp = wpg.FindProperty(1);
            if (!enableOnly || !enableBaud)
                enumProp.Property.Value.SetValue(baud);
            wpg.EnableProperty(enumProp, enableBaud);

            enumProp = wpg.FindProperty(2);
            if (!enableOnly || !enableParity)
                enumProp.Property.Value.SetValue(parity);
            wpg.EnableProperty(enumProp, enableParity);

            enumProp = wpg.FindProperty(3);
            if (!enableOnly || !enableStop)
                enumProp.Property.Value.SetValue(stopBits);
            wpg.EnableProperty(enumProp, enableStop);

            enumProp = wpg.FindProperty(4);
            if (!enableOnly || !enableFlow)
                enumProp.Property.Value.SetValue(flow);
            wpg.EnableProperty(enumProp, enableFlow);
        }
    }

    public class portFnQ53Ethernet : portFnBase
    {
        public override string PortFunctionName
        {
            get
            {
                return _portFnName;
            }
        }

        /// <summary>
        /// Hides the base's private constant, so PortFunctionName and the grid category both use
        /// this name.
        /// </summary>
        const string _portFnName = "DATRAN Q53 Ethernet Comms";
        const string Category = "Module";

        /// <summary>
        /// Kept from LoadDeviceFunctionSpecificProperties so the grid can be reached later; it is
        /// null until that method runs.
        /// </summary>
        WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        XL4PacketHandler _packetHandler;
        guiXL4 _parent;
        string _ipAddress = "192.168.0.0";

        public portFnQ53Ethernet(guiXL4 parent, XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;
        }

        /// <summary>
        /// Uses two ids: one for the category and one for the IP row, so the caller's id comes back
        /// increased by 2.
        /// </summary>
        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, VisualHint.SmartPropertyGrid.PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            _wpgSettings = wpgSettings;

            rootEnum = _wpgSettings.AppendRootCategory(id++, _portFnName);
            // The string "IPAddress" binds this row to the IPAddress property of this object by
            // name, so renaming that property breaks the row.
            _wpgSettings.AppendProperty(rootEnum, id++, "Q53 IP Address", this, "IPAddress",
                "A static IP Address used by the Q53 Serial to Ethernet Adaptor.");
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
        }

        public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
        }

        /// <summary>
        /// These attributes give the row the grid's IP address editor and display instead of a
        /// plain text box.
        /// </summary>
        [VisualHint.SmartPropertyGrid.PropertyFeel("FeelIpAddress")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.SpgSfpeAdapter.PropertyIpAddressLook))]
        public string IPAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
            }
        }
    }
}
