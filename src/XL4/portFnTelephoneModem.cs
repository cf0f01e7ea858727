/*
 * Presents the telephone-modem settings of an RTU serial port as property-grid rows and moves them
 * between the grid, the RTU and an INI file. The constructor hooks two reply events on the packet
 * handler. LoadDeviceFunctionSpecificProperties builds the grid rows, then either asks the RTU for
 * its settings, whose replies later fill the fields and refresh the grid, or applies the current
 * fields at once. The base-comms choice and the caller-ID flag travel packed in one flags byte, in
 * the low three bits and bit 0x10; WriteModemSettings and SaveToDisk pack it, and the reply
 * handler and LoadFromDisk unpack it. Every load and save step also passes on to the "Packet
 * Config" port function, whose rows follow the modem rows.
 */
using Comms.XL4;
using VellaZa.Controls;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using VisualHint.SmartPropertyGrid;
using Workbench.HandlerBase;
using WorkshopPropertyGrid;

namespace Workbench.XL4
{
    public class portFnTelephoneModem : portFnBase
    {
        private const string _portFnName = "Telephone Modem";

        private const string Category = "Modem";
        //--------------------------------------------
        // Properties that are read/written to the RTU
        //--------------------------------------------
        private int _rtuAddress = 1;                                            // 1-250
        private XL4PacketHandler.ModemType _modemType;
        private byte _modemFlags;
        private string _modemInit = "ATE0M0L0";                                 // Modem initialisation string
        private BaseCommunications _baseComms;
        private string _basePhoneNo = "+6421000000";                            // Base station phone no
        private bool _authBaseNumber;
        private int _numRetries = 3;                                            // Number of call retries
        private XL4PacketHandler.PollingPeriods _retryDelay = XL4PacketHandler.PollingPeriods.sec300;	// Re-try period

        // Property grid
        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        // Fields required to communicate
        private XL4PacketHandler _packetHandler;
        private guiXL4 _parent;
        private portFnPacketConfig _packetConfig;
        /// <summary>
        /// Id of the Modem Type grid row, recorded when the rows are built and used to find that
        /// row again; until then PropertyChanged and EnableCommsSettings have nothing to match.
        /// </summary>
        private int _modemTypePropId = -1;

        /// <summary>
        /// These numeric values are the numbers kept in the low three bits of the modem flags byte.
        /// </summary>
        public enum BaseCommunications
        {
            [Description("Not Used")]
            Disabled = 0,
            [Description("Main Comms")]
            MainComms = 1,
            [Description("Backup Comms")]
            BackupComms = 2,
            [Description("Auxilary Comms")]
            AuxComms = 3
        };
        #region Workbench code
        // The main Workbench types that are required to be overidden
        public override string PortFunctionName
        {
            get { return _portFnName; }
        }

        public override XL4PacketHandler.RS232BaudRates PortBaudRate
        {
            get { return XL4PacketHandler.RS232BaudRates.Baud9600; }
        }

		/// <summary>
		/// The "as" cast yields null if the found function is not a portFnPacketConfig, and the
		/// load and save methods call it without a check, so it must exist before this object is
		/// built. Subscribing here lets replies to the reads sent during grid loading reach this
		/// object.
		/// </summary>
		public portFnTelephoneModem(guiXL4 parent, XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
			_parent = parent;
			_packetConfig = _parent.PortFunctionFromName("Packet Config") as portFnPacketConfig;
            _packetHandler.PacketReadBaseCommsAddressReply += new PacketReadBaseCommsAddressReplyDelegate(_packetHandler_PacketReadBaseCommsAddressReply);
            _packetHandler.PacketReadModemSettingsReply += new PacketReadModemSettingsReplyDelegate(_packetHandler_PacketReadModemSettingsReply);
        }

        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings,
            VisualHint.SmartPropertyGrid.PropertyEnumerator rootEnum, ref	int id, bool loadFromRTU)
        {
	        _wpgSettings = wpgSettings;
	        // Each row takes the next id. Because id is passed by ref, the caller continues
	        // numbering after the rows added here and by Packet Config.
	        wpgSettings.AppendProperty(rootEnum,	id++,	"RTU Address",	this, "RTUAddress", "Specifies the RTUs communications address as used for connectivity with DATRAN (range 1 to 250)");

	        // Saved before the increment, so it holds the id given to the Modem Type row.
	        _modemTypePropId = id;
            wpgSettings.AppendProperty(rootEnum, id++, "Modem Type", this, "ModemType", "The type/brand of modem that is attached to the serial port.");
            wpgSettings.AppendProperty(rootEnum, id++, "Modem Init String", this, "ModemInitString", "AT Command string sent to the modem before the call takes place. (Default ATE0M0L0 (Echo Off, Speaker Off)");
            wpgSettings.AppendProperty(rootEnum, id++, "Base Communications", this, "BaseComms", "Specifies if the Telephone modem is used as a backup means of communicating with the RTU.");

	        wpgSettings.AppendProperty(rootEnum,	id++,	"Authenticate Base Station", this,	"AuthBaseNo", "If set then only the number specified below will be allowed to connect. Note this assumes Caller ID is available.");
	        wpgSettings.AppendProperty(rootEnum,	id++,	"Base Station Phone Number", this, "BasePhoneNo", "If above setting checked, this is the phone number that is allowed to dial in to this RTU. It is also the phone number that will be dialed in the case of a change of state.");
	        wpgSettings.AppendProperty(rootEnum,	id++,	"Number of Retries", this, "NumRetries", "The number of consecutive connection attempts the RTU will performed before waiting for the delay period below.");
	        wpgSettings.AppendProperty(rootEnum,	id++,	"Retry Delay", this, "RetryDelay", "When all retries have been exhausted further retries will continue after this delay period.");
            // Packet Config rows are appended after the modem rows and continue the same id
            // sequence.
            _packetConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);

	        // When reading from the RTU, the fields are set later by the reply handlers, which
	        // then apply the comms settings and refresh the grid. Otherwise the settings are
	        // applied now, from the modem type already in the grid.
	        if (loadFromRTU)
	        {
		        _packetHandler.SendReadBaseCommsAddress();
                _packetHandler.SendReadModemSettings();
	        }
	        else
	        {
		        EnableCommsSettings(true);
	        }
        }

        /// <summary>
        /// Acts only on a change to the Modem Type row, and does nothing until the grid has been
        /// loaded. This is the only caller that passes enableOnly as false; every other call passes
        /// true.
        /// </summary>
        public override void PropertyChanged(int propId)
        {
            if (_wpgSettings == null)
                return;
            if (propId == _modemTypePropId)
            {
                EnableCommsSettings(false);
            }
        }

        /// <summary>
        /// Picks a fixed set of baud, parity, stop-bit and flow values from the modem type selected
        /// in the grid and passes it to SetBaudParityFlow, with each value paired with a flag.
        /// _wpgSettings must already be set, because it is dereferenced here.
        /// </summary>
        private void EnableCommsSettings(bool enableOnly)
        {
            VisualHint.SmartPropertyGrid.PropertyEnumerator property = _wpgSettings.FindProperty(_modemTypePropId);

            // Disable/enable the baud/parity/data/flow settings according to the modem type
            switch (property.Property.Value.SelectedDisplayedValueIndex)
            {
                case (int)XL4PacketHandler.ModemType.CommunicateGSM:
                    SetBaudParityFlow(enableOnly, _wpgSettings,
                                XL4PacketHandler.RS232BaudRates.Baud115200, true,              // baud rate
                                XL4PacketHandler.RS232Parity.ParityNone, false,                 // parity
                                XL4PacketHandler.RS232StopBits.StopBits1, false,                // stop bits
                                XL4PacketHandler.RS232FlowControl.FlowNone, true);              // flow
                    break;

                // These two types share the 57600 baud set.
                case (int)XL4PacketHandler.ModemType.NXTModemCDMA:
                case (int)XL4PacketHandler.ModemType.Active5350:
                    SetBaudParityFlow(enableOnly, _wpgSettings,
                                XL4PacketHandler.RS232BaudRates.Baud57600, true,                // baud rate
                                XL4PacketHandler.RS232Parity.ParityNone, false,                 // parity
                                XL4PacketHandler.RS232StopBits.StopBits1, false,                // stop bits
                                XL4PacketHandler.RS232FlowControl.FlowNone, true);              // flow
                    break;

                // Any other type gets 9600 baud. This is the only case whose parity flag is true.
                default:
                    SetBaudParityFlow(enableOnly, _wpgSettings,
                                XL4PacketHandler.RS232BaudRates.Baud9600, true,                 // baud rate
                                XL4PacketHandler.RS232Parity.ParityNone, true,                  // parity
                                XL4PacketHandler.RS232StopBits.StopBits1, false,                // stop bits
                                XL4PacketHandler.RS232FlowControl.FlowNone, true);              // flow
                    break;
            }
        }

        /// <summary>
        /// Writes to the RTU in a fixed order: the address, then the modem settings, then Packet
        /// Config's own settings.
        /// </summary>
        public override void SaveDeviceFunctionSpecificProperties()
        {
	        // Update main form's pull-down
	        _packetHandler.SendWriteBaseCommsAddress(_rtuAddress);
	        _parent.UpdateMasterAddress(_rtuAddress);
            WriteModemSettings();
            _packetConfig.SaveDeviceFunctionSpecificProperties();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The grid validator enforces the 1 to 250 range; the setter stores any value.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), new object [] { 1, 250 })]
        public int RTUAddress
        {
	        get{return _rtuAddress;}
	        set{_rtuAddress = value;}
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public XL4PacketHandler.ModemType ModemType
        {
            get { return _modemType; }
            set { _modemType = value; }
        }

        public string ModemInitString
        {
            get { return _modemInit; }
            set { _modemInit = value; }
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public BaseCommunications BaseComms
        {
            get { return _baseComms; }
            set { _baseComms = value; }
        }

        public string BasePhoneNo
        {
            get { return _basePhoneNo; }
            set { _basePhoneNo = value; }
        }

        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyValueDisplayedAs(new string[] { "Yes", "No" })]
        public bool AuthBaseNo
        {
            get { return _authBaseNumber; }
            set { _authBaseNumber = value; }
        }

        /// <summary>
        /// Validated to 1 to 250, which fits in the single byte WriteModemSettings sends.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 1, 250 })]
        public int NumRetries
        {
            get { return _numRetries; }
            set { _numRetries = value; }
        }

        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public XL4PacketHandler.PollingPeriods RetryDelay
        {
            get { return _retryDelay; }
            set { _retryDelay = value; }
        }
        #endregion

		#region Communications
		/// <summary>
		/// Stores the address the RTU reports, without refreshing the grid itself.
		/// </summary>
		private void _packetHandler_PacketReadBaseCommsAddressReply(int address)
		{
			_rtuAddress = address;
		}

        /// <summary>
        /// Unpacks the RTU's settings reply. For example, flags 0x12 give BaseComms 2 (Backup
        /// Comms) from the low three bits and turn on caller-ID authentication from bit 0x10. An
        /// empty phone number, a retry count of 0xFF and a delay of 0xFFFF are replaced by the same
        /// defaults the fields start with.
        /// </summary>
        private void _packetHandler_PacketReadModemSettingsReply(XL4PacketHandler.ModemType modemType, byte modemFlags, string modemInit, string basePhoneNo, byte longRetry, ushort longDelay)
        {
            _modemType = modemType;
            _modemFlags = modemFlags;
            _baseComms = (BaseCommunications)(modemFlags & 0x07);
            _modemInit = modemInit;
            _basePhoneNo = basePhoneNo;
            if (_basePhoneNo.Length == 0)
                _basePhoneNo = "+6421000000";
            _authBaseNumber = ((modemFlags & 0x10) != 0);

            _numRetries = (longRetry != 0xFF) ? longRetry : 3;
            _retryDelay = (longDelay != 0xFFFF) ? (XL4PacketHandler.PollingPeriods)longDelay : XL4PacketHandler.PollingPeriods.sec300;

            // The reply can arrive before the grid exists, so the comms settings and the redraw
            // are applied only when it does.
            if (_wpgSettings != null)
            {
                EnableCommsSettings(true);
                _wpgSettings.Refresh();
            }
        }

        /// <summary>
        /// Rebuilds the flags byte from the two settings stored in it, so bits outside 0x07 and
        /// 0x10 from an earlier read are not kept. For example, Backup Comms with authentication
        /// gives 0x02 | 0x10 = 0x12. The retry count is sent as a byte and the delay as the enum's
        /// numeric value in a ushort.
        /// </summary>
        private void WriteModemSettings()
        {
            _modemFlags = (byte)_baseComms;
            if (_authBaseNumber)
                _modemFlags |= 0x10;
            _packetHandler.SendWriteModemSettings(_modemType, _modemFlags, _modemInit, _basePhoneNo, (byte)_numRetries, (ushort)_retryDelay);
        }
        #endregion

        #region Disk
        /// <summary>
        /// A file with a "Base Communication" text key is read by that text, with authentication
        /// off. A file without it falls back to the numeric "Modem Flags" key, split the same way
        /// as the RTU reply. SaveToDisk writes only "Modem Flags", so files it writes take that
        /// second path.
        /// </summary>
        public override void LoadFromDisk(IniFile loadFile)
        {
            RTUAddress = loadFile.IniReadInt(Category, "Address", 1);
            string BaseCommsRead = loadFile.IniReadValue(Category, "Base Communication", "Invalid");
            if (BaseCommsRead == "Invalid")
            {
                _modemFlags = (byte) loadFile.IniReadInt(Category, "Modem Flags", 0);
                _baseComms = (BaseCommunications)(_modemFlags & 0x07);
                _authBaseNumber = ((_modemFlags & 0x10) != 0);
            }
            else
            {
                _authBaseNumber = false;
                // Any text other than the three names matched below leaves base comms Disabled.
                switch (BaseCommsRead)
                {
                    case "Main":
                        _baseComms = BaseCommunications.MainComms;
                        break;
                    case "Backup":
                        _baseComms = BaseCommunications.BackupComms;
                        break;
                    case "Auxilliary":
                        _baseComms = BaseCommunications.AuxComms;
                        break;
                    default:
                        _baseComms = BaseCommunications.Disabled;
                        break;
                }
            }
            // Missing keys fall back to GenericCID and to the same init string, phone number,
            // retry count and delay that the field initialisers use.
            _modemType = loadFile.IniReadEnum<XL4PacketHandler.ModemType>(Category, "Type", XL4PacketHandler.ModemType.GenericCID);
            _modemInit = loadFile.IniReadValue(Category, "Init String", "ATE0M0L0");
            _basePhoneNo = loadFile.IniReadValue(Category, "Phone Number", "+6421000000");
            _numRetries = loadFile.IniReadInt(Category, "Num Retries", 3);
            _retryDelay = loadFile.IniReadEnum<XL4PacketHandler.PollingPeriods>(Category, "Retry Delay", XL4PacketHandler.PollingPeriods.sec300);

            // Packet Config is loaded before the grid refresh, so the redraw covers its rows too.
            _packetConfig.LoadFromDisk(loadFile);

            if (_wpgSettings != null)
            {
                EnableCommsSettings(true);
                _wpgSettings.Refresh();
            }
        }

        /// <summary>
        /// Builds the flags byte in the same layout as WriteModemSettings, updating _modemFlags as
        /// a side effect, and ends by saving the Packet Config settings.
        /// </summary>
        public override void SaveToDisk(IniFile saveFile)
        {
	        // Modem settings
            saveFile.IniWriteValue(Category, "Address", _rtuAddress.ToString());
            saveFile.IniWriteEnum(Category, "Type", _modemType);
            _modemFlags = (byte)_baseComms;
            if (_authBaseNumber)
                _modemFlags |= 0x10;
            saveFile.IniWriteValue(Category, "Modem Flags", _modemFlags.ToString());
            saveFile.IniWriteValue(Category, "Init String", _modemInit);
	        saveFile.IniWriteValue(Category,	"Phone Number",	_basePhoneNo);
	        saveFile.IniWriteValue(Category,	"Num Retries",	_numRetries.ToString());
            saveFile.IniWriteEnum(Category, "Retry Delay", _retryDelay);

            _packetConfig.SaveToDisk(saveFile);
        }
        #endregion
    }
}
