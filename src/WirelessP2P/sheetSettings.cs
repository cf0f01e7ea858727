/*
 * Holds the wireless radio settings of one WP2P device, shows them in a property grid, and moves
 * them between the grid, the device and INI files. The constructor subscribes to four reply events
 * of the packet handler. LoadRTUData sends a read request, and the read reply later overwrites the
 * fields. SaveRTUData packs the fields into a write packet, plus a runtime packet when that value
 * was edited. Three of the four reply handlers call back into the parent guiWP2P through
 * PacketReceived, and the factory-defaults property drives the parent and handler directly. The
 * nested converter decides which properties the grid lists.
 */
using System;
using System.IO.Ports;
using VellaZa.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using Comms.WirelessP2P;


namespace Workbench.WirelessP2P
{
    /// <summary>
    /// Wireless RTU Settings for a datatran class.
    /// </summary>
    [TypeConverter(typeof(PropertiesConverter))]
    public class sheetSettings
    {
        #region Class Constants

        /// <summary>
        /// Default radio code used before any device read and as the fallback in LoadFromDisk.
        /// </summary>
        private const string DEF_RADIOCODE = "799.999";

        private const WP2PPacketHandler.ePowerLevel DEF_POWER = WP2PPacketHandler.ePowerLevel.Level1;
        private const WP2PPacketHandler.eOperatingMode DEF_MODE = WP2PPacketHandler.eOperatingMode.P2P;
        private const WP2PPacketHandler.eDataRate DEF_DATA = WP2PPacketHandler.eDataRate.DR_9600;

        /// <summary>
        /// Serves both as the grid category name and as the INI section name in SaveToDisk and
        /// LoadFromDisk.
        /// </summary>
        private const string Category = "Wireless";

        #endregion

        #region Class Members

        WP2PPacketHandler.eOperatingMode _operatingMode = sheetSettings.DEF_MODE;
        WP2PPacketHandler.ePowerLevel _powerLevel = sheetSettings.DEF_POWER;
        WP2PPacketHandler.eDataRate _dataRate = sheetSettings.DEF_DATA;
        string _radioCode = sheetSettings.DEF_RADIOCODE;
        /// <summary>
        /// Starts at 0 and is kept in 0–15 by the grid validator, because SaveRTUData adds it below
        /// the remainder shifted left by four bits.
        /// </summary>
        int _slaveId;

        bool _setFactory = false;
        TimeSpan _runtimeHours = TimeSpan.Zero;
        /// <summary>
        /// Set only by the RuntimeHours setter, so a value read from the device is not written back
        /// unless the user edits it; SaveRTUData clears it after sending.
        /// </summary>
        bool _fRuntimeHoursEdited = false;

        guiWP2P _parent;
        WP2PPacketHandler _packetHandler;


        #endregion

        #region Construction / Destruction

        /// <summary>
        /// Creates the settings sheet and hooks up the packet handler replies.
        /// </summary>
        /// <param name="Parent"></param>
        /// <param name="pktHandler"></param>
        public sheetSettings(guiWP2P Parent, WP2PPacketHandler pktHandler)
        {
            _parent = Parent;
            _packetHandler = pktHandler;

            // Handlers must be attached before LoadRTUData is first called, otherwise the read
            // reply would not reach this sheet.
            InitialisePacketHandlers();
        }

        /// <summary>
        /// Subscribes to the packet handler replies.
        /// </summary>
        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketReadHopeRFReply +=new PacketReadHopeRFReplyDelegate(_packetHandler_PacketReadHopeRFReply);
            _packetHandler.PacketWriteHopeRFReply +=new PacketWriteHopeRFReplyDelegate(_packetHandler_PacketWriteHopeRFReply);
            _packetHandler.PacketReadRuntimeReply += new PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketWriteRuntimeReply += new PacketWriteRuntimeReplyDelegate(_packetHandler_PacketWriteRuntimeReply);
        }

        #endregion

        #region Accessors

        [Description("Specifies the type or usage of the device."),
        Category(sheetSettings.Category), DisplayName("Operating Mode"),
        VisualHint.SmartPropertyGrid.SortedProperty(1), 
        TypeConverter(typeof(HandlerBase.EnumDescriptionTypeConverter))]
        public WP2PPacketHandler.eOperatingMode OperatingMode
        {
            get { return _operatingMode; }
            set { _operatingMode = value; }
        }

        /// <summary>
        /// Attached to sheetSettings by the class-level TypeConverter attribute, so the property
        /// grid asks it which properties to show.
        /// </summary>
        public class PropertiesConverter : ExpandableObjectConverter
        {
            /// <summary>
            /// Hide Runtime property
            /// </summary>
            /// <param name="context"></param>
            /// <param name="value"></param>
            /// <param name="attributes"></param>
            /// <returns></returns>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                List<PropertyDescriptor> propList = new List<PropertyDescriptor>();
                // The base converter supplies the public properties with the attributes filter
                // applied; the loop below only drops entries.
                PropertyDescriptorCollection coll = base.GetProperties(context, value, attributes);
                foreach (PropertyDescriptor p in coll)
                {
                    // RuntimeHours is left out of the grid unless Program.IsVellaZa() is true;
                    // every other property passes through.
                    if (!(p.Name == "RuntimeHours" && !Program.IsVellaZa()))
                    {
                        propList.Add(p);
                    }
                }
                PropertyDescriptor[] props = propList.ToArray();
                // The collection is created read-only, so callers cannot add or remove descriptors
                // from it.
                return new PropertyDescriptorCollection(props, true);
            }
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // Returning true tells the grid to use GetProperties above instead of its default
                // property list.
                return true;
            }
        }

        [DisplayName("Power Level"),
        Description("Specifies the output power of the device. Along with the type of aerial connected, this affects the transmission distance."),
        Category(sheetSettings.Category),
        VisualHint.SmartPropertyGrid.SortedProperty(2), 
        TypeConverter(typeof(HandlerBase.EnumDescriptionTypeConverter))]
        public WP2PPacketHandler.ePowerLevel PowerLevel
        {
            get { return _powerLevel; }
            set { _powerLevel = value; }
        }

        [Category(sheetSettings.Category),
        Description("The baud rate for data transfer between master and slave point to point Devices. Note, the faster the baud rate, the the shorter transmission distance."),
        DisplayName("Data Rate"),
        VisualHint.SmartPropertyGrid.SortedProperty(3), 
        TypeConverter(typeof(HandlerBase.EnumDescriptionTypeConverter))]
        public WP2PPacketHandler.eDataRate DataRate
        {
            get { return _dataRate; }
            set { _dataRate = value; }
        }

        [VisualHint.SmartPropertyGrid.SortedProperty(4),
        Description("A code that uniquely identifies a group of wireless devices. Only units with the same code can commuinicate together."),
        DisplayName("Master Device Radio Code"), Category(sheetSettings.Category),
        TypeConverter(typeof(HandlerBase.RadioCodeTypeConverter)), 
        Editor(typeof(HandlerBase.RadioCodeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string RadioCode
        {
            get { return _radioCode; }
            set { _radioCode = value; }
        }

        /// <summary>
        /// The validator limits entry to 0–15, which fits the four low bits that SaveRTUData
        /// reserves for the slave id.
        /// </summary>
        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 0, 0xf),
        Description("Specifies an offset from the Master Radio Code for this WP2P device. (Valid values 0 - 15)"),
        DisplayName("Slave Id"), VisualHint.SmartPropertyGrid.SortedProperty(5),
        Category(sheetSettings.Category)]
        public int SlaveId
        {
            get { return _slaveId; }
            set { _slaveId = value; }
        }

        /// <summary>
        /// Apply factory settings, should happen when this property
        /// is applied for the first time.
        /// </summary>
        [DisplayName("Apply Factory Defaults Now"),
        Description("When toggled will apply the factory defaults and reload the data."),
        Category("System"),
        TypeConverter(typeof(HandlerBase.BooleanYesNoTypeConverter))]
        public bool SetFactory
        {
            get { return _setFactory; }
            set 
            { 
                // Any assignment, true or false, runs the whole sequence: refresh the grid, send
                // the factory defaults packet, then ask the parent to reload.
                _setFactory = value;
                _parent.ForceGridRefresh();
                _packetHandler.SendFactoryDefaults();
                _parent.ReloadRTUData();
            }
        }

        [Description("The length of time that the device has actually been powered up"),
        Category("System"), DisplayName("Runtime Hours"),
        TypeConverter(typeof(HandlerBase.RuntimeHoursTypeConverter)),
        Editor(typeof(HandlerBase.RuntimeHoursEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public TimeSpan RuntimeHours
        {
            get { return _runtimeHours; }
            set 
            {
                _runtimeHours = value;
                // Marks the value as user-edited so the next SaveRTUData sends it.
                _fRuntimeHoursEdited = true;
            }
        }

        #endregion

        #region Methodz

        /// <summary>
        /// Requests the settings from the device.
        /// </summary>
        public int LoadRTUData()
        {
            // Clears the factory flag so the grid shows No again after a reload; the field is set
            // directly to avoid the setter's packet send.
            _setFactory = false;
            _packetHandler.SendReadHopeRFPacket();
            // Returns the count of request packets sent, matching SaveRTUData's return convention.
            return 1;
        }

        /// <summary>
        /// Writes the settings to the device, returns the number of packets sent.
        /// </summary>
        public int SaveRTUData()
        {
            byte CID = 0;
            ushort CustID = 0;
            ushort Remainder = 0;

            // Splits the radio code string into its three parts, because the packet handler takes
            // them as separate arguments.
            HandlerBase.RadioCodeEditor.RadioCodeToComponents(_radioCode, ref CID, ref CustID, ref Remainder);

            // The site id carries the remainder in the upper bits and the slave id in the low four
            // bits: remainder 5 and slave id 3 give 5*16+3 = 83 (0x53). The read reply handler
            // reverses this split.
            _packetHandler.SendWriteHopeRFPacket(CustID, (ushort)((ushort)(Remainder * 16) + SlaveId),
                (byte)_operatingMode, CID, (byte)_powerLevel, (byte)_dataRate);

            // Runtime is written only when Program.IsVellaZa() is true, the same condition under
            // which the grid shows the property, and only after a user edit.
            if (Program.IsVellaZa() && _fRuntimeHoursEdited)
            {
                _fRuntimeHoursEdited = false;
                _packetHandler.SendWriteRuntimePacket(_runtimeHours);
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Read packet has arrived
        /// </summary>
        /// <param name="CustId"></param>
        /// <param name="SiteId"></param>
        /// <param name="OpMode"></param>
        /// <param name="ChanNo"></param>
        /// <param name="PowerLev"></param>
        /// <param name="DataRate"></param>
        void _packetHandler_PacketReadHopeRFReply(ushort CustId, ushort SiteId, byte OpMode, byte ChanNo, byte PowerLev, byte DataRate)
        {
            // Reverses SaveRTUData's packing: site id 0x53 gives slaveId 0x53 & 0xf = 3 and
            // remainder 0x53 >> 4 = 5.
            int slaveId = SiteId & 0xf;
            int remainder = SiteId >> 4;

            // ChanNo fills the position that SaveRTUData fills with CID, so the code round-trips
            // through the device.
            _radioCode = HandlerBase.RadioCodeEditor.RadioCodeFromComponents(ChanNo, CustId, (ushort)remainder);

            this._slaveId = slaveId;

            // The bytes are cast without a range check; a byte with no named enum member is stored
            // as is.
            this._operatingMode = (WP2PPacketHandler.eOperatingMode)OpMode;
            this._powerLevel = (WP2PPacketHandler.ePowerLevel)PowerLev;
            this._dataRate = (WP2PPacketHandler.eDataRate)DataRate;

            // The fields are assigned before this call, so the parent sees the new values when it
            // is told a reply has arrived.
            _parent.PacketReceived();
        }

        /// <summary>
        /// Write packet has arrived
        /// </summary>
        void _packetHandler_PacketWriteHopeRFReply()
        {
            _parent.PacketReceived();
        }

        /// <summary>
        /// Wireless Opcode for write runtime arrived
        /// </summary>
        void _packetHandler_PacketWriteRuntimeReply() 
        {
            _parent.PacketReceived();
        }

        /// <summary>
        /// Logic not required, only store received value
        /// </summary>
        /// <param name="runtimeHours"></param>
        void _packetHandler_PacketReadRuntimeReply(TimeSpan runtimeHours)
        {
            // Assigns the field directly rather than through the RuntimeHours setter, so the edit
            // flag stays false and the value is not sent back on the next save. Unlike the other
            // handlers, it makes no PacketReceived call.
            _runtimeHours = runtimeHours;
        }

        /// <summary>
        /// Saves the settings to the given file.
        /// </summary>
        /// <param name="saveFile"></param>
        public void SaveToDisk(IniFile saveFile)
        {
            // Only operating mode, power level and radio code are written; the enums are stored by
            // name so LoadFromDisk can parse them back.
            saveFile.IniWriteValue(sheetSettings.Category, "OperatingMode", _operatingMode.ToString());
            saveFile.IniWriteValue(sheetSettings.Category, "PowerLevel", _powerLevel.ToString());
            saveFile.IniWriteValue(sheetSettings.Category, "RadioCode", _radioCode);
        }

        /// <summary>
        /// Loads the settings from the given file.
        /// </summary>
        /// <param name="loadFile"></param>
        public void LoadFromDisk(IniFile loadFile)
        {
            // Each read passes the matching DEF_ constant as its fallback value. Data rate and
            // slave id are not read here, so they keep their current values.
            _operatingMode = loadFile.IniReadEnum<WP2PPacketHandler.eOperatingMode>(Category, "OperatingMode", sheetSettings.DEF_MODE);
            _powerLevel = loadFile.IniReadEnum<WP2PPacketHandler.ePowerLevel>(Category, "PowerLevel", sheetSettings.DEF_POWER);
            _radioCode = loadFile.IniReadValue(Category, "RadioCode", sheetSettings.DEF_RADIOCODE);
        }

        #endregion
    }
}
