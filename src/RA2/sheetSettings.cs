/*
 * Holds the radio settings shown in a property grid and moves them between the grid, the device
 * and an INI file. The constructor subscribes to four reply events of the packet handler.
 * LoadRTUData and SaveRTUData send requests and return how many replies they started, and each
 * reply handler updates its fields before calling the parent's PacketReceived once. The radio key
 * is read from the device on every load but written only when Program.IsVellaZa returns true. Only
 * power level and radio code are kept on disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

using Comms.RA2;
using Workbench.HandlerBase;
using VellaZa.Controls;

namespace Workbench.RA2
{
    /// <summary>
    /// Settings sheet for the RA2 radio. PropertiesConverter hides RadioKey outside the VellaZa
    /// domain.
    /// </summary>
    [TypeConverter(typeof(sheetSettings.PropertiesConverter))]
    public class sheetSettings
    {
        const String Category = "Wireless";

        private const string DEF_RADIOCODE = "799.999";
        private const RA2PacketHandler.ePowerLevel DEF_POWER = RA2PacketHandler.ePowerLevel.Level1;
        private const string DEF_RADIOKEY = "1000";

        /// <summary>
        /// Records the last value set through the grid; LoadRTUData clears it, so it reads false
        /// after each load.
        /// </summary>
        private bool _setFactory = false;

        private guiRA2 _parent = null;
        private RA2PacketHandler _packetHandler = null;

        /// <summary>
        /// These start at the defaults and are replaced by device replies or by LoadFromDisk.
        /// </summary>
        private RA2PacketHandler.ePowerLevel _powerLevel = DEF_POWER;
        private string _radioCode = DEF_RADIOCODE;
        private string _radioKey = DEF_RADIOKEY;
        
        public sheetSettings(guiRA2 Parent, RA2PacketHandler pktHandler)
        {
            _parent = Parent;
            _packetHandler = pktHandler;

            // The handlers are attached once per instance, so two sheets built on the same packet
            // handler would both receive every reply.
            InitialisePacketHandlers();
        }

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketReadHopeRFReply += new PacketReadHopeRFReplyDelegate(_packetHandler_PacketReadHopeRFReply);
            _packetHandler.PacketWriteHopeRFReply += new PacketWriteHopeRFReplyDelegate(_packetHandler_PacketWriteHopeRFReply);
            _packetHandler.PacketReadRadioKey += new PacketReadRadioKeyDelegate(_packetHandler_PacketReadRadioKey);
            _packetHandler.PacketWriteRadioKey += new PacketWriteRadioKeyDelegate(_packetHandler_PacketWriteRadioKey);
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        [Category(Category), Description("Specifies the output power of the device. Along with the type of aerial connected, this affects the transmission distance."), DisplayName("Power Level")]
        public RA2PacketHandler.ePowerLevel PowerLevel
        {
            get { return (_powerLevel); }
            set
            {
                _powerLevel = value;
            }
        }
        
        [Category(Category), Description("A code that uniquely identifies a group of wireless devices. Only units with the same code can commuinicate together."), DisplayName("Radio Code"), Editor(typeof(RadioCodeEditor), typeof(UITypeEditor)), TypeConverter(typeof(RadioCodeTypeConverter))]
        public string RadioCode
        {
            get { return (_radioCode); }
            set
            {               
                _radioCode = value;
            }
        }

        [TypeConverter(typeof(BooleanYesNoTypeConverter))]
        [Category("System"), Description("When toggled will apply the factory defaults and reload the data."), DisplayName("Apply Factory Defaults Now")]
        public bool SetFactory
        {
            get { return (_setFactory); }
            // Any assignment, true or false, runs the whole sequence: refresh the grid, send the
            // factory-defaults packet, then ask the parent to reload the device data.
            set
            {
                _setFactory = value;
                _parent.ForceGridRefresh();
                _packetHandler.SendFactoryDefaults();
                _parent.ReloadRTUData();
            }
        }

        [Category("System"), Description("Specifies a unique identifier for this RA2 device. Note that this will be used for identifying the RA2 within DATRAN."), DisplayName("Radio Key")]
        public string RadioKey
        {
            get { return (_radioKey); }
            set 
            {
                // A failed parse leaves devkey at 0, so text such as "abc" falls back to
                // DEF_RADIOKEY, and so do values outside 1 to 999999 such as "1000000". An
                // accepted value is stored exactly as typed, so "0042" stays "0042" and
                // SaveRTUData later parses it to 42.
                int devkey = 0;
                Int32.TryParse(value, out devkey);

                if (devkey < 1 || devkey > 999999)
                    _radioKey = DEF_RADIOKEY;
                else
                    _radioKey = value; 
            }
        }

        public int LoadRTUData()
        {
            // The return of 2 matches the two read requests; each is answered by a handler that
            // calls PacketReceived.
            _setFactory = false;
            _packetHandler.SendReadHopeRFPacket();
            _packetHandler.SendReadRadioKey();
            return 2;
        }

        public int SaveRTUData()
        {
            byte goup = 0;
            ushort custid = 0;
            ushort siteid = 0;

            // Splits the radio code into group, customer and site parts. The group goes out in the
            // byte where the read reply returns ChanNo, which matches how that reply rebuilds the
            // code from ChanNo, CustId and SiteId.
            RadioCodeEditor.RadioCodeToComponents(_radioCode, ref goup, ref custid, ref siteid);

            // The power level enum is cast straight to its byte value for the packet.
            _packetHandler.SendWriteHopeRFPacket(custid, siteid, (byte)0x03, goup, (byte)_powerLevel);

            // The key is written only inside the VellaZa domain, which is why the reply count is
            // 2 rather than 1.
            if (Program.IsVellaZa())
            {
                UInt32 devkey = 0;
                // The RadioKey setter and the read reply both leave a decimal number in _radioKey,
                // so the parse succeeds for values that came from either of them.
                UInt32.TryParse(_radioKey, out devkey);
                _packetHandler.SendWriteRadioKey(devkey);
                return 2;
            }
            else
                return 1;
        }

        void _packetHandler_PacketReadHopeRFReply(ushort CustId, ushort SiteId, byte OpMode, byte ChanNo, byte PowerLev)
        {
            // This reverses the split done in SaveRTUData, and the power byte is cast back to the
            // enum unchecked.
            _radioCode = RadioCodeEditor.RadioCodeFromComponents(ChanNo, CustId, SiteId);
            _powerLevel = (RA2PacketHandler.ePowerLevel)PowerLev;
            _parent.PacketReceived();
        }

        /// <summary>
        /// Write replies carry no data and only signal the parent that one more reply arrived.
        /// </summary>
        void _packetHandler_PacketWriteHopeRFReply()
        {
            _parent.PacketReceived();
        }

        void _packetHandler_PacketWriteRadioKey()
        {
            _parent.PacketReceived();
        }
        void _packetHandler_PacketReadRadioKey(uint RadioKey)
        {
            _radioKey = RadioKey.ToString();
            _parent.PacketReceived();
        }

        public void SaveToDisk(IniFile saveFile)
        {
            // The power level is written as its enum member name; the radio key and the factory
            // toggle are not written.
            saveFile.IniWriteValue(Category, "PowerLevel", _powerLevel.ToString());
            saveFile.IniWriteValue(Category, "RadioCode", _radioCode);
        }

        public void LoadFromDisk(IniFile loadFile)
        {
            // The field defaults are passed as fallbacks for entries missing from the file.
            _powerLevel = loadFile.IniReadEnum<RA2PacketHandler.ePowerLevel>(Category, "PowerLevel", DEF_POWER);
            _radioCode = loadFile.IniReadValue(Category, "RadioCode", DEF_RADIOCODE);
        }

        /// <summary>
        /// Applied through the class's TypeConverter attribute, it builds the grid's property list
        /// from the base list and leaves out RadioKey outside the domain.
        /// </summary>
        public class PropertiesConverter : ExpandableObjectConverter
        {

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                List<PropertyDescriptor> pdc = new List<PropertyDescriptor>();

                PropertyDescriptorCollection pdcCollection = base.GetProperties(context, value, attributes);

                foreach (PropertyDescriptor pdescriptor in pdcCollection)
                {
                    // RadioKey is hidden unless the machine is joined to the VellaZa domain. The
                    // domain is queried each time the properties are built.
                    if ((pdescriptor.Name == "RadioKey") && (!Program.IsVellaZa()))
                        continue;
                    pdc.Add(pdescriptor);
                }

                // The collection is created read-only, so the filtered list cannot be changed
                // after it is handed to the grid.
                return new PropertyDescriptorCollection(pdc.ToArray(), true);
            }
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // Returning true tells the grid that this converter supplies the property list.
                return (true);
            }
        }
    }

}
