/*
 * Holds the settings of the port function named "DF1 - PLC Module": how many digital and analogue
 * points of each kind are used, where each kind starts in the N9 table, and the PLC address,
 * polling period, retry count and addressing mode. The values are shown for editing in a property
 * grid and filled from a settings reply from the device. On save they go to the device through the
 * packet handler and into the parent's IPB module table. The same values are stored in, and read
 * back from, the "PLC" section of an INI file. The reply handler refreshes the grid only after
 * LoadDeviceFunctionSpecificProperties has stored it.
 */
using System;
using Comms.XL4;
using WorkshopPropertyGrid;
using VellaZa.Controls;
using VisualHint.SmartPropertyGrid;

namespace Workbench.XL4
{
    public class portFnPLC : portFnBase
    {
        private const string _portFnName = "DF1 - PLC Module";
        /// <summary>
        /// Key of this function's entry in the parent's IPB module table; 0xf0 is 240 decimal, the
        /// same number UpdateIPBTable passes to the IPBModule constructor.
        /// </summary>
        private const byte _ipbAddress = 0xf0;

        public override string PortFunctionName { get { return _portFnName; } }

        /// <summary>
        /// Used as the INI section name by both LoadFromDisk and SaveToDisk.
        /// </summary>
        private const string Category = "PLC";

        #region PLC Data Config members

        /// <summary>
        /// The four point counts are stored in the IPB module entry rather than sent to the device.
        /// UpdateIPBTable casts them to byte, which the 0 to 255 validator range keeps within.
        /// </summary>
        private int _numRDIs = 0;
        /// <summary>
        /// Specifies the number of pre-configured IO points of this type in the N9 table in the PLC.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255, 16)]
        public int NumRDIs
        {
            get { return _numRDIs; }
            set { _numRDIs = value; }
        }

        private int _n9RDIStart = 0;
        /// <summary>
        /// The offset address of the first IO point fo this type in the N9 table.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int N9RDIStart
        {
            get { return _n9RDIStart; }
            set { _n9RDIStart = value; }
        }

        private int _numRDOs = 0;
        /// <summary>
        /// Specifies the number of pre-configured IO points of this type in the N9 table in the PLC.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255, 16)]
        public int NumRDOs
        {
            get { return _numRDOs; }
            set { _numRDOs = value; }
        }

        /// <summary>
        /// The N9 start defaults of 0, 16, 32 and 64 are repeated as fallbacks in LoadFromDisk, so
        /// a change here should be made there too.
        /// </summary>
        private int _n9RDOStart = 16;
        /// <summary>
        /// The offset address of the first IO point fo this type in the N9 table.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int N9RDOStart
        {
            get { return _n9RDOStart; }
            set { _n9RDOStart = value; }
        }

        private int _numRAIs = 0;
        /// <summary>
        /// Specifies the number of pre-configured IO points of this type in the N9 table in the PLC.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int NumRAIs
        {
            get { return _numRAIs; }
            set { _numRAIs = value; }
        }

        private int _n9RAIStart = 32;
        /// <summary>
        /// The offset address of the first IO point fo this type in the N9 table.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int N9RAIStart
        {
            get { return _n9RAIStart; }
            set { _n9RAIStart = value; }
        }

        private int _numRAOs = 0;
        /// <summary>
        /// Specifies the number of pre-configured IO points of this type in the N9 table in the PLC.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int NumRAOs
        {
            get { return _numRAOs; }
            set { _numRAOs = value; }
        }

        private int _n9RAOStart = 64;
        /// <summary>
        /// The offset address of the first IO point fo this type in the N9 table.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int N9RAOStart
        {
            get { return _n9RAOStart; }
            set { _n9RAOStart = value; }
        }

        /// <summary>
        /// Sent to the device as the first value of the write, and overwritten by the device's
        /// value when a settings reply arrives.
        /// </summary>
        private int _plcAddress = 1;
        /// <summary>
        /// The network address of the PLC that the RTU is communicating with.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 255)]
        public int PLCAddress
        {
            get { return _plcAddress; }
            set { _plcAddress = value; }
        }

        /// <summary>
        /// Read by the grid as the "unit" value of the Polling Period row, so the editor shows the
        /// multiplier next to the number.
        /// </summary>
        public string PollingPeriodUnit
        {
            get { return "(x 100ms)"; }            
        }

        /// <summary>
        /// The default of 50 steps of 100 ms gives a 5 second poll.
        /// </summary>
        private int _pollingPeriod = 50;
        /// <summary>
        /// The rate at which the RTU will retrieve the IO from the PLC (specified in multiples of 100ms)
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 255)]
        public int PollingPeriod
        {
            get { return _pollingPeriod; }
            set { _pollingPeriod = value; }
        }

        private int _retries = 3;
        /// <summary>
        /// The number of attempts the RTU will make to retrieve the data in this poll period.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 255)]
        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }

        /// <summary>
        /// On the wire Word is sent as 1 and Byte as 0. Reading back, only 1 maps to Word and any
        /// other value maps to Byte.
        /// </summary>
        private AddressingMode _addressingMode = AddressingMode.Byte;
        /// <summary>
        /// Specifies if the data is retrieved in Bytes or Words.
        /// </summary>
        public AddressingMode AddrMode 
        {
            get { return _addressingMode; }
            set { _addressingMode = value; }
        }

        public enum AddressingMode
        {
            Byte,
            Word
        }
        #endregion

        /// <summary>
        /// Set in the constructor and used for the settings read, the settings write and the reply
        /// event.
        /// </summary>
        private Comms.XL4.XL4PacketHandler _packetHandler;
        /// <summary>
        /// Stays null until LoadDeviceFunctionSpecificProperties runs, which is why the reply
        /// handler checks it before refreshing.
        /// </summary>
        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        private guiXL4 _parent;
        /// <summary>
        /// The reply handler is attached here rather than at load time, so a settings reply updates
        /// these fields even when no grid has been loaded yet.
        /// </summary>
        public portFnPLC(guiXL4 parent, Comms.XL4.XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;
            _packetHandler.PacketReadPLCSettingsReply += new PacketReadPLCSettingsReplyDelegate(_packetHandler_PacketReadPLCSettingsReply);
        }

        /// <summary>
        /// Adds two root categories and twelve properties to the grid. Each one takes the next id
        /// through the ref parameter, so a call entered with id 10 leaves id at 24. The rootEnum
        /// argument is replaced by each new category, not used.
        /// </summary>
        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, 
                                                                  VisualHint.SmartPropertyGrid.PropertyEnumerator rootEnum, 
                                                                  ref int id, bool loadFromRTU)
        {
            _wpgSettings = wpgSettings;

            VisualHint.SmartPropertyGrid.PropertyEnumerator pBaseCategory;

            rootEnum = _wpgSettings.AppendRootCategory(id++, "Input / Output");

                _wpgSettings.AppendProperty(rootEnum, id++, "Number of Digital Inputs", this, "NumRDIs", "Specifies the number of pre-configured IO points of this type in the N9 table in the PLC.");
                _wpgSettings.AppendProperty(rootEnum, id++, "N9 Starting address for Digital Inputs", this, "N9RDIStart", "The offset address of the first IO point fo this type in the N9 table.");

                _wpgSettings.AppendProperty(rootEnum, id++, "Number of Digital Outputs", this, "NumRDOs", "Specifies the number of pre-configured IO points of this type in the N9 table in the PLC.");
                _wpgSettings.AppendProperty(rootEnum, id++, "N9 Starting address for Digital Outputs", this, "N9RDOStart", "The offset address of the first IO point fo this type in the N9 table.");

                _wpgSettings.AppendProperty(rootEnum, id++, "Number of Analogue Inputs", this, "NumRAIs", "Specifies the number of pre-configured IO points of this type in the N9 table in the PLC.");
                _wpgSettings.AppendProperty(rootEnum, id++, "N9 Starting address for Analogue Inputs", this, "N9RAIStart", "The offset address of the first IO point fo this type in the N9 table.");

                _wpgSettings.AppendProperty(rootEnum, id++, "Number of Analogue Outputs", this, "NumRAOs", "Specifies the number of pre-configured IO points of this type in the N9 table in the PLC.");
                _wpgSettings.AppendProperty(rootEnum, id++, "N9 Starting address for Analogue Outputs", this, "N9RAOStart", "The offset address of the first IO point fo this type in the N9 table.");

            rootEnum = _wpgSettings.AppendRootCategory(id++, "PLC Communications");

                _wpgSettings.AppendProperty(rootEnum, id++, "PLC Address", this, "PLCAddress", "The network address of the PLC that the RTU is communicating with.");

                // The returned enumerator is kept so this row can be given a unit value and the
                // matching look and feel.
                pBaseCategory = _wpgSettings.AppendProperty(rootEnum, id++, "Polling Period", this, "PollingPeriod", "The rate at which the RTU will retrieve the IO from the PLC (specified in multiples of 100ms)");                
                pBaseCategory.Property.AddValue("unit", this, "PollingPeriodUnit");
                pBaseCategory.Property.Look = new PropertyUnitLook();
                // Looks up the feel registered under "editunit", which edits the value together
                // with the unit from PollingPeriodUnit.
                pBaseCategory.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");

                _wpgSettings.AppendProperty(rootEnum,
                                            id++, 
                                            "Retries", 
                                            this,
                                            "Retries",
                                            "The number of attempts the RTU will make to retrieve the data in this poll period.",
                                            new UseFeelCacheAttribute());

                _wpgSettings.AppendProperty(rootEnum,
                                            id++,
                                            "Addressing Mode",
                                            this,
                                            "AddrMode",
                                            "Specifies if the data is retrieved in Bytes or Words.",
                                            new UseFeelCacheAttribute());


            // Only a read request is sent here. The device's answer comes through
            // _packetHandler_PacketReadPLCSettingsReply, which overwrites the communication and N9
            // start fields and refreshes the grid.
            if (loadFromRTU)
                _packetHandler.SendReadPLCSettings();

            // Initialize the Settings Cache
            IPBModule ipb = _parent.RetrieveIPBModule(_ipbAddress);
            // When the parent already has a module at 0xf0, its counts replace the current ones.
            // The module carries no start addresses, so those come from the device reply, the disk
            // file or the defaults. With no module, the counts keep their current values.
            if (ipb != null)
            {
                NumRDIs = ipb.RDI;
                NumRDOs = ipb.RDO;
                NumRAIs = ipb.RAI;
                NumRAOs = ipb.RAO;
            }
        }

        /// <summary>
        /// Writes the communication settings and N9 starts to the device first, then records the
        /// point counts in the parent's IPB table.
        /// </summary>
        public override void SaveDeviceFunctionSpecificProperties()
        {
            WritePLCSettings();
            UpdateIPBTable();            
        }

        /// <summary>
        /// Adds, replaces or removes this function's IPB module from the four counts.
        /// </summary>
        private void UpdateIPBTable()
        {
            // When every count is zero the module is removed by passing null; for example 0,0,0,0
            // removes it, while 0,0,1,0 keeps a module with one analogue input.
            if ((_numRDIs == 0) &&
                (_numRDOs == 0) &&
                (_numRAIs == 0) &&
                (_numRAOs == 0))
            {
                _parent.UpdateIPBModules(_ipbAddress, null);
                return;
            }

            // Only the four counts go into the module; the PLC address, period, retries, mode and
            // N9 starts are sent to the device instead.
            IPBModule module = new IPBModule(_ipbAddress, 240, (byte)_numRDIs, (byte)_numRDOs, (byte)_numRAIs, (byte)_numRAOs);
            _parent.UpdateIPBModules(_ipbAddress, module);
        }

        /// <summary>
        /// Applies a settings reply from the device. The reply holds no point counts, so the four
        /// Num values are left unchanged.
        /// </summary>
        private void _packetHandler_PacketReadPLCSettingsReply(int plcAddress,
                                                               int plcPollRate,
                                                               int plcRetries,
                                                               int rdiAddress,
                                                               int rdoAddress,
                                                               int raiAddress,
                                                               int raoAddress,
                                                               int addrMode)
        {
            PLCAddress = plcAddress;
            AddrMode = (addrMode == 0x1 ? AddressingMode.Word : AddressingMode.Byte);
            PollingPeriod = plcPollRate;
            Retries = plcRetries;
            N9RDIStart = rdiAddress;
            N9RDOStart = rdoAddress;
            N9RAIStart = raiAddress;
            N9RAOStart = raoAddress;
            // Redraws the grid so the new values appear. Without the null check a reply that
            // arrives before the grid is loaded would throw.
            if(_wpgSettings != null) _wpgSettings.Refresh();

        }

        /// <summary>
        /// Sends the current values in the same order the reply handler reads them, with the
        /// addressing mode encoded as 1 for Word and 0 for Byte.
        /// </summary>
        private void WritePLCSettings()
        {
            _packetHandler.SendWritePLCSettings(PLCAddress,
                                                PollingPeriod,
                                                Retries,
                                                N9RDIStart,
                                                N9RDOStart,
                                                N9RAIStart,
                                                N9RAOStart,
                                                AddrMode == AddressingMode.Word ? 0x1 : 0x0);
        }

        /// <summary>
        /// Reads each key with the same default as its field initializer, so a missing key gives
        /// the same value as a new object. The closing call means that loading a file also writes
        /// the settings to the device and updates the IPB table.
        /// </summary>
        public override void LoadFromDisk(IniFile loadFile)
        {
            // PLC Settings Section
            PLCAddress = loadFile.IniReadInt(Category, "Address", 1);
            AddrMode = loadFile.IniReadEnum<AddressingMode>(Category, "Address Mode", AddressingMode.Byte);
            PollingPeriod = loadFile.IniReadInt(Category, "Poll Rate", 50);
            Retries = loadFile.IniReadInt(Category, "Retries", 3);

            NumRDIs = loadFile.IniReadInt(Category, "RDI", 0);
            N9RDIStart = loadFile.IniReadInt(Category, "RDI Address", 0);

            NumRDOs = loadFile.IniReadInt(Category, "RDO", 0);
            N9RDOStart = loadFile.IniReadInt(Category, "RDO Address", 16);

            NumRAIs = loadFile.IniReadInt(Category, "RAI", 0);
            N9RAIStart = loadFile.IniReadInt(Category, "RAI Address", 32);

            NumRAOs = loadFile.IniReadInt(Category, "RAO", 0);
            N9RAOStart = loadFile.IniReadInt(Category, "RAO Address", 64);
            SaveDeviceFunctionSpecificProperties();

        }

        /// <summary>
        /// Writes the same keys that LoadFromDisk reads, so a save followed by a load restores
        /// every value, including the point counts.
        /// </summary>
        public override void SaveToDisk(IniFile saveFile)
        {
            // PLC Settings Section
            saveFile.IniWriteValue(Category, "Address", PLCAddress.ToString());
            saveFile.IniWriteEnum(Category, "Address Mode", AddrMode);
            saveFile.IniWriteValue(Category, "Poll Rate", PollingPeriod.ToString());
            saveFile.IniWriteValue(Category, "Retries", Retries.ToString());

            saveFile.IniWriteValue(Category, "RDI", NumRDIs.ToString());
            saveFile.IniWriteValue(Category, "RDI Address", N9RDIStart.ToString());

            saveFile.IniWriteValue(Category, "RDO", NumRDOs.ToString());
            saveFile.IniWriteValue(Category, "RDO Address", N9RDOStart.ToString());

            saveFile.IniWriteValue(Category, "RAI", NumRAIs.ToString());
            saveFile.IniWriteValue(Category, "RAI Address", N9RAIStart.ToString());

            saveFile.IniWriteValue(Category, "RAO", NumRAOs.ToString());
            saveFile.IniWriteValue(Category, "RAO Address", N9RAOStart.ToString());

        }
    }
}
