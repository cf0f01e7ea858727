/*
 * Exposes three packet framing settings of the unit as editable rows in the shared settings grid,
 * and moves them between the grid, the unit and the project file. Loading the grid binds each row
 * by name to a public property of this object, and can also ask the unit for its current values.
 * The unit's reply comes through the callback registered in the constructor, which overwrites the
 * fields and refreshes the grid. Saving writes the three values to the unit and then reads them
 * back, so the grid shows what the unit holds. The project file stores the same three values under
 * one INI section.
 */
using VisualHint.SmartPropertyGrid;
using Comms.XL4;
using VellaZa.Controls;
using WorkshopPropertyGrid;

namespace Workbench.XL4
{
    /// <summary>
    /// Port function for the packet framing settings (preamble, postamble and intercharacter
    /// timeout) shared by the radio, line and modem port functions.
    /// </summary>
    public class portFnPacketConfig : portFnBase
    {
        const string _portFnName = "Packet Config";
        /// <summary>
        /// INI section name shared by LoadFromDisk and SaveToDisk.
        /// </summary>
        const string Category = "Packet";

        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings = null;
        private XL4PacketHandler _packetHandler = null;
        private guiXL4 _parent = null;

        public override string PortFunctionName
        {
            get { return (_portFnName); }
        }

        //SETTINGS
        private int _preamble = 0;
        private int _postamble = 0;
        /// <summary>
        /// The starting value of 10 is the same default LoadFromDisk uses when the project file has
        /// no timeout key.
        /// </summary>
        private int _intercharTimeout = 10;

        public portFnPacketConfig(guiXL4 parent, XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;

            // Subscribed once for the object's lifetime, so a reply updates the fields even before
            // the grid is loaded. In that case _wpgSettings is still null and the refresh is
            // skipped.
            _packetHandler.PacketReadPacketConfigReply += new PacketReadPacketConfigReplyDelegate(_packetHandler_PacketReadPacketConfigReply);
        }

        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            PropertyEnumerator enumSettings;
            _wpgSettings = wpgSettings;
            // The rootEnum passed in is replaced by the new category. id is advanced once per row,
            // so each row gets its own grid id and the caller's counter moves past them.
            rootEnum = _wpgSettings.AppendRootCategory(id++, "Packet Configuration");

            // The fourth and fifth arguments bind the row to the property of that name on this
            // object, so these strings must match the property names below.
            _wpgSettings.AppendProperty(rootEnum, id++, "Preamble Bytes", this, "Preamble", "The number of bytes sent before each packet (Range 0-255)");
            _wpgSettings.AppendProperty(rootEnum, id++, "Postamble Bytes", this, "Postamble", "The number of bytes sent after each packet (Range 0-255)");
            enumSettings = _wpgSettings.AppendProperty(rootEnum, id++, "Intercharacter Timeout", this, "IntercharTimeout", "The gap in milliseconds between received characters that ends a packet (Range 0-255)");
            // The unit value is read from PeriodUnit, so the timeout row shows an "ms" suffix
            // through the unit look and the registered edit feel.
            enumSettings.Property.AddValue("unit", this, "PeriodUnit", null);
            enumSettings.Property.Look = new PropertyUnitLook();
            enumSettings.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");

            if (loadFromRTU)
                _packetHandler.SendReadPacketConfig();
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            // When offline nothing is sent, and edits stay only in the fields.
            if (_parent.IsOnline)
            {
                _packetHandler.SendWritePacketConfig((byte)Preamble, (byte)Postamble, (byte)IntercharTimeout);
                // Reading back straight after the write makes the reply handler load the unit's
                // stored values into the fields and the grid.
                _packetHandler.SendReadPacketConfig();
            }
        }

        private void _packetHandler_PacketReadPacketConfigReply(byte preambleBytes, byte postambleBytes, byte intercharTimeout)
        {
            Preamble = preambleBytes;
            Postamble = postambleBytes;
            IntercharTimeout = intercharTimeout;

            if (_wpgSettings != null)
                _wpgSettings.Refresh();
        }

        public override void LoadFromDisk(IniFile loadFile)
        {
            Preamble = loadFile.IniReadInt(Category, "Preamble", 0);
            Postamble = loadFile.IniReadInt(Category, "Postamble", 0);
            IntercharTimeout = loadFile.IniReadInt(Category, "Intercharacter Timeout", 10);
        }

        public override void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Preamble", Preamble.ToString());
            saveFile.IniWriteValue(Category, "Postamble", Postamble.ToString());
            saveFile.IniWriteValue(Category, "Intercharacter Timeout", IntercharTimeout.ToString());
        }

        public string PeriodUnit
        {
            get { return "ms"; }
        }

        /// <summary>
        /// The validator limits grid edits to 0-255, the range of the byte each value is cast to
        /// when it is sent.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int Preamble
        {
            get { return _preamble; }
            set { _preamble = value; }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int Postamble
        {
            get { return _postamble; }
            set { _postamble = value; }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int IntercharTimeout
        {
            get { return _intercharTimeout; }
            set { _intercharTimeout = value; }
        }
    }
}
