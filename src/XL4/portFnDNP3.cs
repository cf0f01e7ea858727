/*
 * Provides the DNP3 slave port function for an XL4 unit. Its settings live in private fields and
 * are exposed as properties that rows in a property grid bind to by name. Settings arrive from the
 * unit through the packet handler's reply event, and LoadFromDisk reads them from an INI file.
 * SaveDeviceFunctionSpecificProperties writes them to the unit and registers or clears an extended
 * IO module on the parent. The single _allowUnsolicited byte is shared: bits 0-2 follow the
 * enabled state of three delay rows, and bit 7 follows the AllowUnsolicited checkbox. Grid
 * enabling only happens after LoadDeviceFunctionSpecificProperties has stored the grid.
 */
using System.Windows.Forms;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using Comms.XL4;
using WorkshopPropertyGrid;
using VellaZa.Controls;


namespace Workbench.XL4
{
    public class portFnDNP3 : portFnBase
	{
        /// <summary>
        /// Display name returned by PortFunctionName.
        /// </summary>
        const string _portFnName = "DNP3 (RTU as Slave)";
		/// <summary>
		/// Used both as the key passed to UpdateIPBModules and as both address arguments of the
		/// IPBModule built on save.
		/// </summary>
		const byte _ipbAddress = 244;
        #region portFnBase Overridden Properties and Methods

        public override string PortFunctionName
        {
            get
            {
                return _portFnName;
            }
        }
        
        #endregion

        #region Private Constants

        /// <summary>
        /// INI section name used by SaveToDisk and LoadFromDisk.
        /// </summary>
        const string Category = "DNP3";
        /// <summary>
        /// Key of the unit value attached to each seconds row; its text comes from UnitSeconds.
        /// </summary>
        const string SUFFIXUNIT = "unit";
        /// <summary>
        /// Class masks are single bits (1, 2, 4), so class 3 uses 4 (bit 2) rather than 3.
        /// </summary>
        const int DNP3_UNSOLIC_CLASS_1 = 1;
        const int DNP3_UNSOLIC_CLASS_2 = 2;
        const int DNP3_UNSOLIC_CLASS_3 = 4;
        /// <summary>
        /// Bit 7 (128); this is the only bit the AllowUnsolicited property reads or writes.
        /// </summary>
        const int DNP3_DEBUG_BIT = 128;
        #endregion

        #region Private Fields

        /// <summary>
        /// Defaults 1 and 2 match the fallbacks LoadFromDisk uses for missing keys.
        /// </summary>
        private int _masterAddress = 1;
        private int _slaveAddress = 2;

        /// <summary>
        /// Extra IO counts; when all four are zero, saving passes null to the parent instead of a
        /// module.
        /// </summary>
        private int _extendedDI;
        private int _extendedDO;
        private int _extendedAI;
        private int _extendedAO;
        
        private int _allowUnsolicited;  //  bit 7
                                        //  bit 0 = DNP3 Unsolicited Enable Class 1 IO (normally binary input)
                                        //  bit 1 = DNP3 Unsolicited Enable Class 2 IO (normally analogue input)
                                        //  bit 2 = DNP3 Unsolicited Enable Class 3 IO (normally counters)

        private int _maxUnsolC1Delay = 5;
        /// <summary>
        /// Delays and timeouts are in seconds (the rows show "Seconds") and are validated to 0-255,
        /// so each fits the byte sent to the unit.
        /// </summary>
        private int _maxUnsolC2Delay = 5;
        private int _maxUnsolC3Delay = 5;
        private int _unsolConfTimeout = 10;
        private int _unsolRetryDelay = 5;

        //Property IDs used for enabling and disabling the unsolcited settings
        private int _class1Id;
        /// <summary>
        /// Grid row ids of the class 1-3 delay rows, recorded while building the grid so
        /// FindProperty can locate those rows later.
        /// </summary>
        private int _class2Id;
        private int _class3Id;

        /// <summary>
        /// Stays null until LoadDeviceFunctionSpecificProperties runs; every grid access checks for
        /// this.
        /// </summary>
        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        private XL4PacketHandler _packetHandler;
        /// <summary>
        /// Receives extended IO module updates on save.
        /// </summary>
        private guiXL4 _parent;

        #endregion //Private Fields

        #region Constructor
        
        /// <summary>
        /// Subscribing here means a reply to SendReadDNP3Settings updates the fields even before
        /// the grid is built.
        /// </summary>
        public portFnDNP3(guiXL4 parent, XL4PacketHandler packetHandler)
		{
            _packetHandler = packetHandler;
            _parent = parent;
            _packetHandler.PacketReadDNP3SettingsReply += _packetHandler_PacketReadDNP3SettingsReply;
        }
        
        #endregion //Constructor

        #region PortFunctionBase Overridden Properties

        /// <summary>
        /// Fixed at 9600 baud for this port function, independent of any setting.
        /// </summary>
        public override XL4PacketHandler.RS232BaudRates PortBaudRate
        {
            get
            {
                return XL4PacketHandler.RS232BaudRates.Baud9600;
            }
        }

        /// <summary>
        /// Fixed TCP port 20000 for this port function.
        /// </summary>
        public override int PortTCPPort
        {
            get
            {
                return 20000;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Copies all twelve reply values into the fields, widening them to int, then enables each
        /// class delay row from its bit. For example, a mask of 133 (128+4+1) enables the class 1
        /// and class 3 rows, disables class 2, and shows AllowUnsolicited as Yes.
        /// </summary>
        private void _packetHandler_PacketReadDNP3SettingsReply(ushort masterAddr, ushort slaveAddr, byte extendedDI, byte extendedDO, byte extendedAI, byte extendedAO, byte allowUnsolicited, byte maxUnsolC1Delay, byte maxUnsolC2Delay, byte maxUnsolC3Delay, byte unsolConfTimeout, byte unsolRetryDelay)

        {
            //Update the device related variables.
            _masterAddress = masterAddr;
            _slaveAddress = slaveAddr;

            _extendedDI = extendedDI;
            _extendedDO = extendedDO;
            _extendedAI = extendedAI;
            _extendedAO = extendedAO;

            _allowUnsolicited = allowUnsolicited;
       
            _maxUnsolC1Delay = maxUnsolC1Delay;
            _maxUnsolC2Delay = maxUnsolC2Delay;
            _maxUnsolC3Delay = maxUnsolC3Delay;
            _unsolConfTimeout = unsolConfTimeout;
            _unsolRetryDelay = unsolRetryDelay;
            
            // The rows exist only once LoadDeviceFunctionSpecificProperties has built the grid.
            if (_wpgSettings == null)
            {
                return;
            }
            // Each lookup uses the id recorded when the row was appended; enabling a row is how
            // the class bit is stored for the next save.
            PropertyEnumerator p = _wpgSettings.FindProperty(_class1Id);
            _wpgSettings.EnableProperty(p, ((_allowUnsolicited & DNP3_UNSOLIC_CLASS_1) != 0));

            p = _wpgSettings.FindProperty(_class2Id);
            _wpgSettings.EnableProperty(p, ((_allowUnsolicited & DNP3_UNSOLIC_CLASS_2) != 0));

            p = _wpgSettings.FindProperty(_class3Id);
            _wpgSettings.EnableProperty(p, ((_allowUnsolicited & DNP3_UNSOLIC_CLASS_3) != 0));


            if (_wpgSettings != null)
            {
                // Repaints the grid so it shows the values just copied into the fields.
                _wpgSettings.Refresh();
            }
        }
        /// <summary>
        /// Saves the device specific settings.
        /// 
        /// </summary>
        public override void SaveDeviceFunctionSpecificProperties()
        {
            //Get the state of the class sensitive properties.
            if (_wpgSettings != null)
            {
                // The enabled state of each delay row overrides bits 0-2, while bit 7 is left as
                // set by AllowUnsolicited. For example, with mask 130, row 1 enabled and row 2
                // disabled: 130|1 = 131, then 131&~2 = 129.
                PropertyEnumerator p = _wpgSettings.FindProperty(_class1Id);
                if (p.Property.Enabled)
                {
                    _allowUnsolicited |= DNP3_UNSOLIC_CLASS_1;
                }
                else
                {
                    _allowUnsolicited &= ~DNP3_UNSOLIC_CLASS_1;
                }
            
                p = _wpgSettings.FindProperty(_class2Id);
                if (p.Property.Enabled)
                {
                    _allowUnsolicited |= DNP3_UNSOLIC_CLASS_2;
                }
                else
                {
                    _allowUnsolicited &= ~DNP3_UNSOLIC_CLASS_2;
                }

                p = _wpgSettings.FindProperty(_class3Id);
                if (p.Property.Enabled)
                {
                    _allowUnsolicited |= DNP3_UNSOLIC_CLASS_3;
                }
                else
                {
                    _allowUnsolicited &= ~DNP3_UNSOLIC_CLASS_3;
                }
            }

            // Without a grid, the mask is sent unchanged. The casts rely on the validators:
            // addresses are 1-65000 and fit ushort, and the other values are 0-255 and fit byte.
            _packetHandler.SendWriteDNP3Settings((ushort)_masterAddress,
                                                 (ushort)_slaveAddress,
                                                 (byte)_extendedDI,
                                                 (byte)_extendedDO,
                                                 (byte)_extendedAI,
                                                 (byte)_extendedAO,
                                                 (byte)_allowUnsolicited,
                                                 (byte)_maxUnsolC1Delay,
                                                 (byte)_maxUnsolC2Delay,
                                                 (byte)_maxUnsolC3Delay,
                                                 (byte)_unsolConfTimeout,
                                                 (byte)_unsolRetryDelay);

            //Update extended signals if needed
            if ((_extendedDI == 0) && (_extendedDO == 0) && (_extendedAI == 0) && (_extendedAO == 0))
            {
                // With no extended IO configured, null is passed for address 244 instead of a
                // module.
                _parent.UpdateIPBModules(_ipbAddress, null);
            }
            else
            {
                // The module carries the four extended counts, keyed at address 244.
                IPBModule ipbMod = new IPBModule(_ipbAddress,
                                                 _ipbAddress,
                                                 (byte)_extendedDI,
                                                 (byte)_extendedDO,
                                                 (byte)_extendedAI,
                                                 (byte)_extendedAO);
                _parent.UpdateIPBModules(_ipbAddress, ipbMod);
            }
        }

        /// <summary>
        /// Each value is stored as decimal text under the DNP3 section; the whole mask is written
        /// as one number, so bit 7 and the class bits survive a round trip.
        /// </summary>
        public override void SaveToDisk(IniFile saveFile)
		{
            saveFile.IniWriteValue(Category, "Master Address", _masterAddress.ToString());
            saveFile.IniWriteValue(Category, "Slave Address", _slaveAddress.ToString());

            saveFile.IniWriteValue(Category, "Extended Binary Inputs", _extendedDI.ToString());
            saveFile.IniWriteValue(Category, "Extended Binary Outputs", _extendedDO.ToString());
            saveFile.IniWriteValue(Category, "Extended Analogue Inputs", _extendedAI.ToString());
            saveFile.IniWriteValue(Category, "Extended Analogue Outputs", _extendedAO.ToString());

            saveFile.IniWriteValue(Category, "Unsolicited Class Mask", _allowUnsolicited.ToString());

            saveFile.IniWriteValue(Category, "Max Delay Class 1", _maxUnsolC1Delay.ToString());
            saveFile.IniWriteValue(Category, "Max Delay Class 2", _maxUnsolC2Delay.ToString());
            saveFile.IniWriteValue(Category, "Max Delay Class 3", _maxUnsolC3Delay.ToString());
            saveFile.IniWriteValue(Category, "Unsolicited Confirm Timeout", _unsolConfTimeout.ToString());
            saveFile.IniWriteValue(Category, "Unsolicited Retry Delay", _unsolRetryDelay.ToString());
		}

		/// <summary>
		/// Missing keys fall back to defaults: addresses 1 and 2, and 2 for everything else. So a
		/// file without a mask key gives mask 2, which enables only class 2 and leaves
		/// AllowUnsolicited off.
		/// </summary>
		public override void LoadFromDisk(IniFile loadFile)
		{
            _masterAddress = loadFile.IniReadInt(Category, "Master Address", 1);
            _slaveAddress = loadFile.IniReadInt(Category, "Slave Address", 2);

            _extendedDI = loadFile.IniReadInt(Category, "Extended Binary Inputs", 2);
            _extendedDO = loadFile.IniReadInt(Category, "Extended Binary Outputs", 2);
            _extendedAI = loadFile.IniReadInt(Category, "Extended Analogue Inputs", 2);
            _extendedAO = loadFile.IniReadInt(Category, "Extended Analogue Outputs", 2);

            _allowUnsolicited = loadFile.IniReadInt(Category, "Unsolicited Class Mask", 2);

            _maxUnsolC1Delay = loadFile.IniReadInt(Category, "Max Delay Class 1", 2);
            _maxUnsolC2Delay = loadFile.IniReadInt(Category, "Max Delay Class 2", 2);
            _maxUnsolC3Delay = loadFile.IniReadInt(Category, "Max Delay Class 3", 2);
            _unsolConfTimeout = loadFile.IniReadInt(Category, "Unsolicited Confirm Timeout", 2);
            _unsolRetryDelay = loadFile.IniReadInt(Category, "Unsolicited Retry Delay", 2);

            // Loading a file also sends the settings to the unit. The grid rows are first set
            // from the mask just read, so the class bits sent match the file.
            if (_wpgSettings != null)
            {
                _wpgSettings.EnableProperty(_wpgSettings.FindProperty(_class1Id), ((_allowUnsolicited & DNP3_UNSOLIC_CLASS_1) != 0));
                _wpgSettings.EnableProperty(_wpgSettings.FindProperty(_class2Id), ((_allowUnsolicited & DNP3_UNSOLIC_CLASS_2) != 0));
                _wpgSettings.EnableProperty(_wpgSettings.FindProperty(_class3Id), ((_allowUnsolicited & DNP3_UNSOLIC_CLASS_3) != 0));
            }
            // Saving here also updates the parent's IPB modules, so loading a file with any
            // nonzero extended count registers the module at 244.
            SaveDeviceFunctionSpecificProperties();
        }

        /// <summary>
        /// Appends three categories holding twelve rows, so the caller's id advances by 15.
        /// Starting at id 10, the first delay row gets 20 (stored in _class1Id) and the caller gets
        /// back 25. If loadFromRTU is set, a read request is sent at the end.
        /// </summary>
        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid propGrid, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            // Kept so the reply handler, LoadFromDisk and saving can enable or read rows after
            // this call returns.
            _wpgSettings = propGrid;

            //  Main DNP3 port settings
            rootEnum = _wpgSettings.AppendRootCategory(id++, "DNP3 Addresses");
            // The fourth argument names the property on this object that backs the row, so it must
            // match a property name declared below.
            PropertyEnumerator pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Master Address", this, "MasterAddress", "");
            pEnum.Property.Comment = "The address of the base station. (1-65000)";
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Slave Address", this, "SlaveAddress", "");
            pEnum.Property.Comment = "The address of this RTU (1-65000)";

            //  Extended DNP3 IO settings
            rootEnum = _wpgSettings.AppendRootCategory(id++, "DNP3 Extended IO");
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Extended DI", this, "ExtendedDI", "");
            pEnum.Property.Comment = "Additional Digital Inputs on top of the physical one that can be used within DLPs";
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Extended DO", this, "ExtendedDO", "");
            pEnum.Property.Comment = "Additional Digital Outputs on top of the physical one that can be used within DLPs";
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Extended AI", this, "ExtendedAI", "");
            pEnum.Property.Comment = "Additional Analogue Inputs on top of the physical one that can be used within DLPs";
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Extended AO", this, "ExtendedAO", "");
            pEnum.Property.Comment = "Additional Analogue Outputs on top of the physical one that can be used within DLPs";

            //  Main DNP3 Messaging settings
            rootEnum = _wpgSettings.AppendRootCategory(id++, "DNP3 Unsolicited Messages");
            // The checkbox toggles the bool AllowUnsolicited, which changes only bit 7 of the
            // mask.
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Allow Unsolicited", this, "AllowUnsolicited", "");
            pEnum.Property.Feel = _wpgSettings.GetRegisteredFeel("checkbox");
            pEnum.Property.Look = new PropertyCheckboxLook();
            pEnum.Property.Comment = "Enables or disables unsolicited messages being sent from the RTU.";

            // Captured before the post-increment, so it equals the id this row is appended with.
            _class1Id = id;
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Class 1 Messages Delay", this, "MaxUnsolC1Delay", "");
            // Delay rows start disabled; they become enabled only when a reply or file load sets
            // their class bit, and saving reads that state back into bits 0-2.
            _wpgSettings.SetManuallyDisabled(pEnum, true);
            // Attaches the seconds suffix, which the unit look and editunit feel display beside
            // the value.
            pEnum.Property.AddValue(SUFFIXUNIT, this, "UnitSeconds", null);
            pEnum.Property.Look = new PropertyUnitLook();
            pEnum.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");
            pEnum.Property.Comment = "A delay in seconds between a class 1 IO change (normally Binary Inputs) and the unsolicited packet being transmitted.";

            _class2Id = id;
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Class 2 Messages Delay", this, "MaxUnsolC2Delay", "");
            _wpgSettings.SetManuallyDisabled(pEnum, true);
            pEnum.Property.AddValue(SUFFIXUNIT, this, "UnitSeconds", null);
            pEnum.Property.Look = new PropertyUnitLook();
            pEnum.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");
            pEnum.Property.Comment = "A delay in seconds between a class 2 IO change (normally Analogue Inputs) and the unsolicited packet being transmitted.";
            
            _class3Id = id;
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Class 3 Mesages Delay", this, "MaxUnsolC3Delay", "");
            _wpgSettings.SetManuallyDisabled(pEnum, true);
            pEnum.Property.AddValue(SUFFIXUNIT, this, "UnitSeconds", null);
            pEnum.Property.Look = new PropertyUnitLook();
            pEnum.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");
            pEnum.Property.Comment = "A delay in seconds between a class 3 IO change (normally Counters) and the unsolicited packet being transmitted.";
            
            // The timeout and retry rows are never disabled; their values are sent regardless of
            // the class bits.
            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Confirmation Timeout", this, "UnsolConfTimeout", "");
            pEnum.Property.AddValue(SUFFIXUNIT, this, "UnitSeconds", null);           
            pEnum.Property.Look = new PropertyUnitLook();
            pEnum.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");
            pEnum.Property.Comment = "The maximum number of seconds to wait for an confirmation to an unsolicited packet before assumign it to be lost.";
            

            pEnum = _wpgSettings.AppendProperty(rootEnum, id++, "Retry Delay", this, "UnsolRetryDelay", "");
            pEnum.Property.AddValue(SUFFIXUNIT, this, "UnitSeconds", null);
            pEnum.Property.Look = new PropertyUnitLook();
            pEnum.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");
            pEnum.Property.Comment = "How long to wait after a confirmation timeout before retrying.";

            if (loadFromRTU)
            {
                // The reply arrives through the event subscribed in the constructor; by then the
                // grid exists, so the class rows get enabled.
                _packetHandler.SendReadDNP3Settings();
            }           

        }

        /// <summary>
        /// Constant suffix text bound to the unit value of every delay row.
        /// </summary>
        public string UnitSeconds
        {
            get
            {
                return "Seconds";
            }
        }


        /// <summary>
        /// Addresses are limited to 1-65000, so the ushort cast when sending keeps the full value.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 1, 65000 })]
        public int MasterAddress
        {
            get
            {
                return _masterAddress;
            }
            set
            {
                _masterAddress = value;
            }
        }
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 1, 65000 })]
        public int SlaveAddress
        {
            get
            {
                return _slaveAddress;
            }
            set
            {
                _slaveAddress = value;
            }
        }

 
        /// <summary>
        /// Each extended count is limited to 0-88 and is sent to the unit as a byte.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 88 })]
        public int ExtendedDI
        {
            get
            {
                return _extendedDI;
            }
            set
            {
                _extendedDI = value;
            }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 88 })]
        public int ExtendedDO
        {
            get
            {
                return _extendedDO;
            }
            set
            {
                _extendedDO = value;
            }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 88 })]
        public int ExtendedAI
        {
            get
            {
                return _extendedAI;
            }
            set
            {
                _extendedAI = value;
            }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 88 })]
        public int ExtendedAO
        {
            get
            {
                return _extendedAO;
            }
            set
            {
                _extendedAO = value;
            }
        }

        /// <summary>
        /// Shown as Yes/No; reads and writes only bit 7. For example, setting true on mask 5 gives
        /// 133, and setting false gives 5 again, leaving the class bits alone.
        /// </summary>
        [PropertyValueDisplayedAs(new string[] { "Yes", "No" })]
        public bool AllowUnsolicited
        {
            get
            {
                return (_allowUnsolicited & DNP3_DEBUG_BIT) != 0;
            }
            set
            {
                if (value)
                {
                    _allowUnsolicited |= DNP3_DEBUG_BIT;
                }
                else
                {
                    _allowUnsolicited &= ~DNP3_DEBUG_BIT;
                }
                    
            }
        }

        /// <summary>
        /// The 0-255 range matches the byte the value is cast to when sent.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 255 })]
        public int MaxUnsolC1Delay 
        {
            get
            {
                return _maxUnsolC1Delay;
            }
            set
            {
                _maxUnsolC1Delay = value;
            }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 255 })]
        public int MaxUnsolC2Delay
        {
            get
            {
                return _maxUnsolC2Delay;
            }
            set
            {
                _maxUnsolC2Delay = value;
            }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 255 })]
        public int MaxUnsolC3Delay
        {
            get
            {
                return _maxUnsolC3Delay;
            }
            set
            {
                _maxUnsolC3Delay = value;
            }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 255 })]
        public int UnsolConfTimeout
        {
            get
            {
                return _unsolConfTimeout;
            }
            set
            {
                _unsolConfTimeout = value;
            }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 255 })]
        public int UnsolRetryDelay
        {
            get
            {
                return _unsolRetryDelay;
            }
            set
            {
                _unsolRetryDelay = value;
            }
        }




        #endregion //Properties
    }
}
