/*
 * Holds the HopeRF V3 radio settings that a SmartPropertyGrid shows and edits. Attributes on each
 * public property set its category, sort order, caption, help text, id and editor, while private
 * fields keep the values. The fields start from the public static DEF_ values or from fixed
 * literals, so each new instance opens with the same defaults. Two checkbox properties each read
 * and write one bit of a shared flags integer, which is also exposed whole but hidden from the
 * grid. Setters store what they are given, except the channel number, which is parsed from text.
 */
using System;
using VisualHint.SmartPropertyGrid;
using System.ComponentModel;
using Workbench.HandlerBase;

namespace Comms.HopeRFV3Base
{
	public class sheetHopeRFV3Properties
	{
		/// <summary>
		/// These defaults are read by the field initialisers below. Because they are static and
		/// assignable, a change to one affects only instances created after it, not instances that
		/// already exist.
		/// </summary>
		public static HopeRF_V3_PacketHandler.eOperatingMode DEF_MODE = HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_P2P;
		public static HopeRF_V3_PacketHandler.eOperatingTestMode DEF_TESTMODE = HopeRF_V3_PacketHandler.eOperatingTestMode.MODE_STD;
		public static HopeRF_V3_PacketHandler.eDataRate DEF_BAUD = HopeRF_V3_PacketHandler.eDataRate.DR_9600;
		/// <summary>
		/// Default radio code, in the four dotted parts that the RadioCode description lays out.
		/// </summary>
		public static string DEF_RADIOCODE = "192.168.0.0";
		public static int DEF_CHANNUM = 1;

		private HopeRF_V3_PacketHandler.eOperatingMode _operatingMode = DEF_MODE;
		private HopeRF_V3_PacketHandler.eOperatingTestMode _operatingTestMode = DEF_TESTMODE;
		/// <summary>
		/// Bit 0 (value 1) backs FlagsUseRepeater and bit 1 (value 2) backs FlagsAutoPower. Those
		/// two setters leave every other bit as it is, so other bits change only through
		/// OperatingFlags.
		/// </summary>
		private int _operatingFlags;
		private string _powerLevel = "1mW";
		private HopeRF_V3_PacketHandler.eDataRate _dataRate = DEF_BAUD;
		private string _radioCode = DEF_RADIOCODE;
		private int _channelNumber = DEF_CHANNUM;
		private string _modeDefault = "WP2P Standard";
		private int _pollRate = 1;
		private int _nSlaves;
		private string _slave1 = "";
		private string _slave2 = "";
		private string _slave3 = "";

		/// <summary>
		/// Hidden from the grid, so the flags appear only as the two checkbox rows. Assigning a
		/// value here replaces both bits at once: 3 turns both checkboxes on and 0 turns both off.
		/// </summary>
		[Browsable(false)]
		public int OperatingFlags
		{
			get { return _operatingFlags; }
			set { _operatingFlags = value; }
		}

		[SortedProperty(1)]
		[SortedCategory("Wireless", 1)]
		[Description("Specifies the type or usage of the device.")]
		[DisplayName ("Operating Mode")]
		[PropertyId(100)]
		[PropertyFeel("list")]
		public string OperatingMode2
		{
			get { return _modeDefault; }
			set { _modeDefault = value; }
		}

		[SortedProperty(2)]
		[DisplayName("Operating Flags - Use via repeater")]
		[SortedCategory("Wireless", 1)]
		[Description("If set this device can only communicate via a repeater")]
		[PropertyId(101)]
		[PropertyValueDisplayedAs("Yes", "No")]
		[PropertyLook(typeof(PropertyCheckboxLook))]
		[PropertyFeel("checkbox")]
		public bool FlagsUseRepeater
		{
			// Masks bit 0, so flags 3 gives true and flags 2 gives false.
			get { return (_operatingFlags & 1) != 0; }
			// Sets or clears only bit 0. With flags 3, assigning false gives 3 & ~1 = 2, which
			// leaves auto power on.
			set { if (value == true) _operatingFlags |= 1; else _operatingFlags &= ~1; }
		}

		[SortedProperty(3)]
		[DisplayName("Operating Flags - Auto power adjustments")]
		[SortedCategory("Wireless", 1)]
		[Description("If set this device will attempt to auto power adjust to reach the optimum level for communication.")]
		[PropertyId(102)]
		[PropertyValueDisplayedAs("Yes", "No")]
		[PropertyLook(typeof(PropertyCheckboxLook))]
		[PropertyFeel("checkbox")]
		public bool FlagsAutoPower
		{
			// Masks bit 1, so flags 1 gives 1 & 2 = 0 and the result is false.
			get { return (_operatingFlags & 2) != 0; }
			// Clearing with ~2 keeps bit 0, so flags 3 becomes 1.
			set { if (value == true) _operatingFlags |= 2; else _operatingFlags &= ~2; }
		}

		[SortedProperty(4)]
		[DisplayName("Test Mode")]
		[SortedCategory("Wireless", 1)]
		[Description("Standard (normal mode), Test or Calibration (for workshop use)")]
		[PropertyId(103)]
		[TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public HopeRF_V3_PacketHandler.eOperatingTestMode OperatingTestMode
		{
			get { return _operatingTestMode; }
			set { _operatingTestMode = value; }
		}

		[SortedProperty(5)]
		[DisplayName("Power Level")]
		[SortedCategory("Wireless", 1)]
		[Description("Specifies the output power of the device. This coupled with the type of aerial used affects the transmission distance. Note. This will be ignored if Auto Power Adjust is used.")]
		[PropertyId(104)]
		[PropertyFeel("list")]
		public string PowerLevel
		{
			get { return _powerLevel; }
			set { _powerLevel = value; }
		}

		[SortedProperty(6)]
		[DisplayName("Radio Data Transfer Rate")]
		[SortedCategory("Wireless",1)]
		[Description("The rate for data transfer over the radio network. Note, the faster the rate, the the shorter transmission distance.")]
		[PropertyId(105)]
		[TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public HopeRF_V3_PacketHandler.eDataRate DataRate
		{
			get { return _dataRate; }
			set { _dataRate = value; }
		}

		/// <summary>
		/// The dotted value is edited with the grid's IP address look and feel. It is stored as one
		/// string and is not split into its four parts.
		/// </summary>
		[SortedProperty(7)]
		[DisplayName("Radio Address")]
		[SortedCategory("Wireless", 1)]
		[Category("Wireless")]
		[Description("In the format: [Cust Id - Hi].[Cust Id - Lo].[Site Id].[Module Id]")]
		[PropertyId(106)]
		[PropertyLook(typeof(VisualHint.SmartPropertyGrid.SpgSfpeAdapter.PropertyIpAddressLook))]
		[PropertyFeel("FeelIpAddress")]
		public string RadioCode
		{
			get { return _radioCode; }
			set { _radioCode = value; }
		}

		[SortedProperty(8)]
		[DisplayName("Channel Number")]
		[SortedCategory("Wireless", 1)]
		[Description("Defines the fixed frequency radio channel. Note this is ignored when frequency hopping is used.")]
		[PropertyId(107)]
		[PropertyFeel("list")]
		public string ChannelNumber
		{
			// Kept as an int but exposed as text for the list feel, so the default 1 shows as "1".
			get { return _channelNumber.ToString(); }
			// int.Parse accepts only integer text. "7" stores 7, while non-numeric text throws
			// FormatException and null throws ArgumentNullException; in both cases the previous
			// channel stays in place.
			set {_channelNumber = int.Parse(value); }
		}

		/// <summary>
		/// PollRates starts at 1 and takes any int without a range check.
		/// </summary>
		[SortedCategory("Slave Details", 1)]
		[Category("Slave Details")]
		[Description("Slave Details.")]
		[DisplayName("Poll Rate")]
		[PropertyId(108)]
		public int PollRates
		{
			get { return _pollRate; }
			set { _pollRate = value; }
		}

		/// <summary>
		/// The slave count is stored apart from Slave1 to Slave3, and nothing here ties the count
		/// to which slave strings hold text.
		/// </summary>
		[SortedCategory("Slave Details", 2)]
		[Category("Slave Details")]
		[Description("Slave Details.")]
		[DisplayName("Number of Slaves")]
		[PropertyId(109)]
		[PropertyFeel("list")]
		public int NSlaves
		{
			get { return _nSlaves; }
			set { _nSlaves = value; }
		}

		[SortedCategory("Slave Details", 3)]
		[Category("Slave Details")]
		[Description("Slave Details.")]
		[DisplayName("Slave 1")]
		[PropertyId(110)]
		public string Slave1
		{
			get { return _slave1; }
			set { _slave1 = value; }
		}

		[SortedCategory("Slave Details", 4)]
		[Category("Slave Details")]
		[Description("Slave Details.")]
		[DisplayName("Slave 2")]
		[PropertyId(111)]
		public string Slave2
		{
			get { return _slave2; }
			set { _slave2 = value; }
		}

		[SortedCategory("Slave Details", 5)]
		[Category("Slave Details")]
		[Description("Slave Details.")]
		[DisplayName("Slave 3")]
		[PropertyId(112)]
		public string Slave3
		{
			get { return _slave3; }
			set { _slave3 = value; }
		}
	}
}
