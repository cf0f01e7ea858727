/*
 * Backs the property grid for a QDR radio's settings and moves those settings between the grid,
 * the radio and INI files. The constructor subscribes to the packet handler's reply events.
 * LoadRTUData sends a read request, and the read reply fills the fields, rebuilds UnitId and
 * notifies the parent. SaveRTUData encodes the current values and sends write packets. The setters
 * that feed UnitId also call back into the parent to refresh the grid, so a non-null parent is
 * needed before any of them run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using Workbench.HandlerBase;
using VellaZa.Controls;

namespace Workbench.QDR
{
    /// <summary>
    /// Routes the grid's property list through PropertiesConverter, which filters out some
    /// properties on non-VellaZa builds.
    /// </summary>
    [TypeConverter(typeof(PropertiesConverter))]
    public class sheetSettings
    {
        /// <summary>
        /// The grid shows the Description text 1 to 6, while the underlying values are 0 to 5;
        /// UnitId adds 1, but the packets carry the raw 0 to 5 value.
        /// </summary>
        public enum eHoppingSeq
        {
            [Description("1")]
            hs1,

            [Description("2")]
            hs2,

            [Description("3")]
            hs3,

            [Description("4")]
            hs4,

            [Description("5")]
            hs5,

            [Description("6")]
            hs6
        }

        #region Private Variables
        private const String DEF_CUSTOMER = "255";
        private const String DEF_SITE = "255";
        private const String DEF_RADIO = "255";
        private const Comms.QDR.QDRPacketHandler.eRadioType DEF_TYPE = Comms.QDR.QDRPacketHandler.eRadioType.TwoWire485;
        private const Comms.QDR.QDRPacketHandler.ePowerLevel DEF_POWER = Comms.QDR.QDRPacketHandler.ePowerLevel.Level6;
        private const eHoppingSeq DEF_CHANNEL = eHoppingSeq.hs6;
        /// <summary>
        /// Fallback mute threshold, used for unparseable or out-of-range input, for the save
        /// encoding and for a missing INI key.
        /// </summary>
        private const String DEF_RSSITHRESH = "-96";

        /// <summary>
        /// Becomes true only through the SetFactory setter and is cleared again by LoadRTUData.
        /// </summary>
        private bool _setFactory = false;
        private guiQDR _parent = null;
        private Comms.QDR.QDRPacketHandler _packetHandler;

        // Settings
        private Comms.QDR.QDRPacketHandler.eRadioType _radioType = Comms.QDR.QDRPacketHandler.eRadioType.TwoWire485;
        private Comms.QDR.QDRPacketHandler.ePowerLevel _powerLevel = Comms.QDR.QDRPacketHandler.ePowerLevel.Level6;

        private eHoppingSeq _hoppingSeq = eHoppingSeq.hs6;
        private String _siteNum = "255";
        private String _radioNum = "255";
        private String _rssiThreshold = "-96";

        private String _customerNum = "255";
        private String _unitId = "";

        // Runtime hours
        private bool _fRuntimeHoursEdited = false;
        /// <summary>
        /// Written by the grid setter, which also raises _fRuntimeHoursEdited, or by the runtime
        /// read reply, which leaves that flag alone so a value read from the radio is not written
        /// back.
        /// </summary>
        private TimeSpan _runtimeHours = TimeSpan.Zero;

        /// <summary>
        /// Serves both as the grid category and as the INI section name in SaveToDisk and
        /// LoadFromDisk.
        /// </summary>
        const String Category = "Settings";
        #endregion

        #region Packet Handlers
        /// <summary>
        /// Runs once from the constructor; a second call would subscribe every handler twice and
        /// run each reply handler twice.
        /// </summary>
        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketReadHopeRFReply += new Comms.QDR.PacketReadHopeRFReplyDelegate(_packetHandler_PacketReadHopeRFReply);
            _packetHandler.PacketWriteHopeRFReply += new Comms.QDR.PacketWriteHopeRFReplyDelegate(_packetHandler_PacketWriteHopeRFReply);

            _packetHandler.PacketReadRuntimeReply += new Comms.QDR.PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketWriteRuntimeReply += new Comms.QDR.PacketWriteRuntimeReplyDelegate(_packetHandler_PacketWriteRuntimeReply);
        }
        #endregion

        #region Construction
        public sheetSettings(guiQDR Parent, Comms.QDR.QDRPacketHandler pktHandler)
        {
            _parent = Parent;
            _packetHandler = pktHandler;
            InitialisePacketHandlers();
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Builds customer.type.hop.site.radio, for example customer "12", hs3, site "4" and radio
        /// "7" give "12.&lt;type value&gt;.3.4.7". The byte casts keep only the low 8 bits, so a
        /// value such as 300 loaded from disk would show as 44.
        /// </summary>
        private void UpdateUnitId()
        {
            UnitId = String.Format("{0}.{1}.{2}.{3}.{4}",
                        (byte)CustomSheetBase.StringToInt(_customerNum, byte.MaxValue),
                        (int)_radioType,
                        (int)_hoppingSeq + 1,
                        (byte)CustomSheetBase.StringToInt(_siteNum, byte.MaxValue),
                        (byte)CustomSheetBase.StringToInt(_radioNum, byte.MaxValue));
            _parent.ForceGridRefresh();
        }
        #endregion

        #region Settings Properties
        [Category(Category)]
        [Description("Specifies the type or usage of the Digital Radio. E.g. RS232 Repeater.")]
        [DisplayName("Radio Type")]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public Comms.QDR.QDRPacketHandler.eRadioType RadioType
        {
            get { return _radioType; }
            set
            {
                // Radio type is part of UnitId, so the quick-reference string is rebuilt on every
                // change.
                _radioType = value;
                UpdateUnitId();
            }
        }

        [Category(Category)]
        [DisplayName("Hopping Sequence")]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        [Description("Specifies the seed to the hopping sequences. Use this to help avoid packet collisions.")]
        public eHoppingSeq HoppingSeq
        {
            get { return _hoppingSeq; }
            set
            {
                _hoppingSeq = value;
                UpdateUnitId();
            }
        }

        [Category(Category)]
        [DisplayName("Power Level")]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        [Description("Specifies the output power of the device. Along with the type of aerial connected, this affects the transmission distance.")]
        public Comms.QDR.QDRPacketHandler.ePowerLevel PowerLevel
        {
            get { return _powerLevel; }
            set
            {
                // Power level is not part of UnitId, so this setter neither rebuilds it nor
                // refreshes the grid.
                _powerLevel = value;
            }
        }

        [Category(Category)]
        [DisplayName("Site Number")]
        [Description("The unique number per group of radios. Valid values are between 1 to 255.")]
        public String SiteNum
        {
            get { return _siteNum; }
            set
            {
                // A failed parse leaves temp at 0, so non-numeric text and values outside 1 to 255
                // both become "1" rather than the "255" field default. Accepted text is stored
                // exactly as typed.
                Int32 temp = 0;
                Int32.TryParse(value, out temp);
                if (temp < 1 || temp > 255)
                    _siteNum = "1";
                else
                    _siteNum = value;
                UpdateUnitId();
            }
        }

        [Category(Category)]
        [DisplayName("Radio Number")]
        [Description("The unique radio number per site. Valid values are between 1 and 255.")]
        public String RadioNum
        {
            get { return _radioNum; }
            set
            {
                // Same rule as SiteNum: anything unparseable or outside 1 to 255 is stored as "1".
                Int32 temp = 0;
                Int32.TryParse(value, out temp);
                if (temp < 1 || temp > 255)
                    _radioNum = "1";
                else
                    _radioNum = value;
                UpdateUnitId();
            }
        }

        [Category(Category)]
        [Description("Specifies signal threshold that must be reached to put the radio into mute.")]
        [DisplayName("RSSI Mute Threshold (dBm)")]
        public String RSSIThreshold
        {
            get { return _rssiThreshold; }
            set
            {
                // Non-numeric text falls back to -96. Values from -128 to 0 are kept, and 1 to 128
                // are negated, so "90" becomes "-90". Anything else, such as "-200", falls back to
                // -96. The threshold is not in UnitId, so no refresh follows.
                Int32 val = 0;
                if (!Int32.TryParse(value, out val))
                {
                    _rssiThreshold = DEF_RSSITHRESH;
                    return;
                }

                if (val >= -128 && val <= 0)
                    _rssiThreshold = value;
                else if (val > 0 && val <= 128)
                    _rssiThreshold = (-val).ToString();
                else
                    _rssiThreshold = DEF_RSSITHRESH;
            }
        }

        [Category("Customer Specific")]
        [DisplayName("Customer Number")]
        [Description("A unique number referencing this customer. Valid values are between 1 and 255.")]
        public String CustomerNum
        {
            get { return _customerNum; }
            set
            {
                // Same 1 to 255 rule as SiteNum, with "1" as the replacement value.
                Int32 temp = 0;
                Int32.TryParse(value, out temp);
                if (temp < 1 || temp > 255)
                    _customerNum = "1";
                else
                    _customerNum = value;
                UpdateUnitId();
            }
        }

        [Category("Customer Specific")]
        [DisplayName("Unit Id")]
        [Description("Settings quick reference")]
        [ReadOnly(true)]

        public String UnitId
        {
            // Shown read-only in the grid; the value comes only from UpdateUnitId.
            get { return _unitId; }
            set { _unitId = value; }
        }
        #endregion

        #region System Properties
        [Category("System")]
        [DisplayName("Apply Factory Defaults Now")]
        [Description("When toggled will apply the factory defaults and reload the data.")]
        [TypeConverter(typeof(BooleanYesNoTypeConverter))]
        public bool SetFactory
        {
            get { return _setFactory; }
            set
            {
                // Any assignment, true or false, triggers the sequence. The grid is refreshed
                // first, then the defaults request is sent, then the parent reloads the data from
                // the radio.
                _setFactory = value;
                _parent.ForceGridRefresh();
                _packetHandler.SendFactoryDefaults();
                _parent.ReloadRTUData();
            }
        }

        [Category("System")]
        [DisplayName("Runtime Hours")]
        [Description("The length of time that the device has actually been powered up")]
        [Editor(typeof(RuntimeHoursEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(RuntimeHoursTypeConverter))]
        public TimeSpan RuntimeHours
        {
            get { return _runtimeHours; }
            set
            {
                // Marks the value as edited so the next SaveRTUData sends it, on VellaZa builds
                // only.
                _runtimeHours = value;
                _fRuntimeHoursEdited = true;
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Requests only the HopeRF settings. The return value is the number of packets sent here,
        /// matching the 1 or 2 returned by SaveRTUData.
        /// </summary>
        public int LoadRTUData()
        {
            _setFactory = false;

            _packetHandler.SendReadHopeRFPacket();
            return 1;
        }

        public int SaveRTUData()
        {
            // Encodes the threshold as 256 minus twice its magnitude, with the magnitude capped at
            // 128. For example, -96 gives 256 - 192 = 64. A threshold of 0 would give 256, which
            // is clamped to 255.
            Int32 tempRSSI = Math.Abs(CustomSheetBase.StringToInt(_rssiThreshold, int.Parse(DEF_RSSITHRESH)));
            if (tempRSSI > 128)
                tempRSSI = 128;
            tempRSSI = 256 - (tempRSSI * 2);
            if (tempRSSI > 255)
                tempRSSI = 255;

            // Numbers that fail to parse are sent with byte.MaxValue as the fallback argument.
            // Hopping sequence goes out as its raw 0 to 5 value.
            _packetHandler.SendWriteHopeRFPacket(
                (byte)CustomSheetBase.StringToInt(_customerNum, byte.MaxValue),
                (byte)CustomSheetBase.StringToInt(_siteNum, byte.MaxValue),
                (byte)CustomSheetBase.StringToInt(_radioNum, byte.MaxValue),
                (byte)_radioType,
                (byte)_hoppingSeq,
                (byte)_powerLevel,
                (byte)tempRSSI);

            // Runtime hours go out only when the grid value was edited on a VellaZa build. The
            // flag is cleared before sending so the next save does not resend them.
            if (Program.IsVellaZa() && _fRuntimeHoursEdited)
            {
                _fRuntimeHoursEdited = false;
                _packetHandler.SendWriteRuntimePacket(_runtimeHours);

                return 2;
            }

            return 1;
        }
        #endregion

        #region Packet Handling (Read and Write)
        /// <summary>
        /// Assigns the fields directly, bypassing the setters' range checks. The enum casts take
        /// the bytes as they are, even if no member matches.
        /// </summary>
        void _packetHandler_PacketReadHopeRFReply(byte CustNo, byte SiteId, byte RadioId, byte RadioType, byte HopSeq, byte PowerLev, byte RSSIThreshold)
        {
            _customerNum = CustNo.ToString();

            _siteNum = SiteId.ToString();
            _radioNum = RadioId.ToString();
            _radioType = (Comms.QDR.QDRPacketHandler.eRadioType)RadioType;
            _hoppingSeq = (eHoppingSeq)HopSeq;
            _powerLevel = (Comms.QDR.QDRPacketHandler.ePowerLevel)PowerLev;

            // Reverses the save encoding: byte 64 gives (256 - 64) / 2 = 96, shown as "-96".
            // Integer division makes 255 decode to "-0".
            Int16 val = (Int16)((256 - RSSIThreshold) / 2);
            _rssiThreshold = String.Format("-{0}", val);

            _parent.PacketReceived();
            // Rebuilds UnitId from the new values and refreshes the grid after the parent is told
            // a reply arrived.
            UpdateUnitId();
        }

        /// <summary>
        /// A write acknowledgement only tells the parent that a reply arrived; no fields change.
        /// </summary>
        void _packetHandler_PacketWriteHopeRFReply()
        {
            _parent.PacketReceived();
        }

        void _packetHandler_PacketWriteRuntimeReply()
        {
            _parent.PacketReceived();
        }

        /// <summary>
        /// Updates only the backing field. There is no grid refresh and no edited flag, so the
        /// value shows on the next grid repaint.
        /// </summary>
        void _packetHandler_PacketReadRuntimeReply(TimeSpan runtimeHours)
        {
            _runtimeHours = runtimeHours;
        }
        #endregion

        #region Sheet Save/Load
        #region Save
        /// <summary>
        /// Writes six keys, with enums stored by name. Customer number, UnitId and runtime hours
        /// are not written.
        /// </summary>
        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "RadioType", _radioType.ToString());
            saveFile.IniWriteValue(Category, "HoppingSeq", _hoppingSeq.ToString());
            saveFile.IniWriteValue(Category, "PowerLevel", _powerLevel.ToString());

            saveFile.IniWriteValue(Category, "SiteNum", _siteNum);
            saveFile.IniWriteValue(Category, "RadioNum", _radioNum);
            saveFile.IniWriteValue(Category, "MuteThreshold", _rssiThreshold);
        }
        #endregion

        #region Load
        /// <summary>
        /// Missing keys fall back to Unknown, hs1, Level6, "1", "1" and -96. These differ from the
        /// field initialisers. The values are not range-checked and UnitId is not rebuilt, so the
        /// grid keeps the old UnitId until a setter or a read reply runs.
        /// </summary>
        public void LoadFromDisk(IniFile loadFile)
        {
            _radioType = loadFile.IniReadEnum<Comms.QDR.QDRPacketHandler.eRadioType>(Category, "RadioType", Comms.QDR.QDRPacketHandler.eRadioType.Unknown);
            _hoppingSeq = loadFile.IniReadEnum<eHoppingSeq>(Category, "HoppingSeq", eHoppingSeq.hs1);
            _powerLevel = loadFile.IniReadEnum<Comms.QDR.QDRPacketHandler.ePowerLevel>(Category, "PowerLevel", Comms.QDR.QDRPacketHandler.ePowerLevel.Level6);

            _siteNum = loadFile.IniReadValue(Category, "SiteNum", "1");
            _radioNum = loadFile.IniReadValue(Category, "RadioNum", "1");
            _rssiThreshold = loadFile.IniReadValue(Category, "MuteThreshold", DEF_RSSITHRESH);
        }
        #endregion
        #endregion

        #region Custom ENUM TypeConverter handling
        /// <summary>
        /// Removes CustomerNum, RuntimeHours and UnitId from the grid unless this is a VellaZa
        /// build. All other properties pass through unchanged.
        /// </summary>
        public class PropertiesConverter : ExpandableObjectConverter
        {
            /// <summary>
            /// Copies the base property list and skips the three VellaZa-only properties when
            /// Program.IsVellaZa() is false.
            /// </summary>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
                PropertyDescriptorCollection collection = base.GetProperties(context, value, attributes);

                // Hide
                foreach (PropertyDescriptor p in collection)
                {
                    if (p.Name == "CustomerNum")
                    {
                        if (!Program.IsVellaZa())
                            continue;
                    }

                    if (p.Name == "RuntimeHours")
                    {
                        if (!Program.IsVellaZa())
                            continue;
                    }

                    if (p.Name == "UnitId")
                    {
                        if (!Program.IsVellaZa())
                            continue;
                    }

                    properties.Add(p);
                }

                // The true argument makes the returned collection read-only, so callers cannot add
                // or remove descriptors.
                PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(properties.ToArray(), true);
                return pdc;
            }

            /// <summary>
            /// Tells the grid that this converter supplies a property list, so GetProperties is
            /// used when the object is expanded.
            /// </summary>
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }
        #endregion
    }
}
