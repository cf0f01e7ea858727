/*
 * Holds the authentication settings for two devices as properties edited in a property grid, and
 * exchanges them with the device through a SACPacketHandler. LoadRTUData only sends a read
 * request. The reply arrives later through an event, and its handler copies all eight values into
 * the properties and notifies the parent guiSAC. SaveRTUData sends the current values, narrowed to
 * bytes, and the write reply also notifies the parent. Until a read reply arrives, the field
 * defaults shown here are what the grid displays.
 */
using System.ComponentModel;
using System.Windows.Forms;
using VellaZa.Controls;
using Comms.SAC;
using WorkshopPropertyGrid;
using VisualHint.SmartPropertyGrid;

namespace Workbench.SAC
{
	public class sheetAuthConfig
	{
		#region Constants
		const string Category = "Authentication";
		#endregion

		#region Data
		guiSAC _parent = null;
		SACPacketHandler _packetHandler;
		
		//for device 1
		int _maxPinAttempts1 = 3;
		/// <summary>
		/// Defaults for device 1: 3 attempts, a 30 second timeout, card and PIN, schedules on.
		/// Device 2 starts the same.
		/// </summary>
		int _pinTimeout1 = 30;
		SACPacketHandler.eAuthMode _authMode1 = SACPacketHandler.eAuthMode.CardandPin;
		bool _useSchedule1 = true;

		//for device 2
		int _maxPinAttempts2 = 3;
		int _pinTimeout2 = 30;
		SACPacketHandler.eAuthMode _authMode2 = SACPacketHandler.eAuthMode.CardandPin;
		bool _useSchedule2 = true;		
		#endregion

		/// <summary>
		/// sheetAuthConfig constructor
		/// </summary>
		public sheetAuthConfig(guiSAC Parent, SACPacketHandler pktHandler)
		{
			//save our parent because we need to talk back to it.
			_parent = Parent;
			_packetHandler = pktHandler;
			// Subscriptions are made once per sheet, and no code here removes them.
			InitialisePacketHandlers();
		}

		/// <summary>
		/// Initialise all the packet handlers for this sheet
		/// </summary>
		private void InitialisePacketHandlers()
		{
			// register packet handlers
			_packetHandler.PacketReadAuthConfigReply += new PacketReadAuthConfigReplyDelegate(_packetHandler_PacketReadAuthConfigReply);
			_packetHandler.PacketWriteAuthConfigReply += new PacketWriteAuthConfigReplyDelegate(_packetHandler_PacketWriteAuthConfigReply);
		}
		#region Device1 Config RD
		/// <summary>
		/// The grid limits this to 1–10, which fits in the byte it is cast to in SaveRTUData.
		/// </summary>
		[PropertyValidator(typeof(PropertyValidatorRange), 1, 10)]
		[DisplayName("Maximum PIN Entry Attempts")]
		[SortedProperty(1)]
		[Category("Device 1")]
		[Description("The maximum attempts a user can have before the card is rejected")]
		public int MaxPINAttempts1
		{
			get { return _maxPinAttempts1; }
			set { _maxPinAttempts1 = value; }
		}

		/// <summary>
		/// Supplies the "sec" unit text that the attribute attaches to PINTimeout1 for the unit
		/// editor.
		/// </summary>
		[ValueAddedToProperty("unit", "PINTimeout1")]
		public string PINTimeout1Unit
		{
			get { return "sec"; }
		}

		[DisplayName("PIN Entry Timeout")]
		[Description("The number of seconds a user has to enter their PIN number")]
		[PropertyLook(typeof(PropertyUnitLook))]
		[PropertyFeel("editunit")]
		[SortedProperty(2)]
		[PropertyValidator(typeof(PropertyValidatorRange), 1, 60)]
		[Category("Device 1")]
		public int PINTimeout1
		{
			get { return _pinTimeout1; }
			set { _pinTimeout1 = value; }
		}

		[DisplayName("Authentication Mode")]
		[SortedProperty(3)]
		[Category("Device 1")]
		[TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
		[Description("Specifies how the user is authenticated by the device connected to this port.")]
		public SACPacketHandler.eAuthMode AuthMode1
		{
			get { return _authMode1; }
			set { _authMode1 = value; }
		}

		[DisplayName("Use Schedule")]
		[Description("Specifies if schedules are used for the device connected to this port.")]
		[SortedProperty(4)]
		[SortedCategory("Day Light Savings", 2)]
		[Category("Device 1")]
		[TypeConverter(typeof(Workbench.HandlerBase.BooleanYesNoTypeConverter))]
		public bool UseSchedule1
		{
			get { return _useSchedule1; }
			set { _useSchedule1 = value; }
		}

		#endregion

		#region Device2 Config RD
		[PropertyValidator(typeof(PropertyValidatorRange), 1, 10)]
		[DisplayName("Maximum PIN Entry Attempts")]
		[SortedProperty(1)]
		[Category("Device 2")]
		[Description("The maximum attempts a user can have before the card is rejected")]
		public int MaxPINAttempts2
		{
			get { return _maxPinAttempts2; }
			set { _maxPinAttempts2 = value; }
		}

		/// <summary>
		/// Same unit text as PINTimeout1Unit, attached here to PINTimeout2.
		/// </summary>
		[ValueAddedToProperty("unit", "PINTimeout2")]
		public string PINTimeout2Unit
		{
			get { return "sec"; }
		}

		[DisplayName("PIN Entry Timeout")]
		[Description("The number of seconds a user has to enter their PIN number")]
		[PropertyLook(typeof(PropertyUnitLook))]
		[PropertyFeel("editunit")]
		[SortedProperty(2)]
		[PropertyValidator(typeof(PropertyValidatorRange), 1, 60)]
		[Category("Device 2")]
		public int PINTimeout2
		{
			get { return _pinTimeout2; }
			set { _pinTimeout2 = value; }
		}


		[TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
		[DisplayName("Authentication Mode")]
		[SortedProperty(3)]
		[Category("Device 2")]
		[Description("Specifies how the user is authenticated by the device connected to this port.")]
		public SACPacketHandler.eAuthMode AuthMode2
		{
			get { return _authMode2; }
			set { _authMode2 = value; }
		}

		[Description("Specifies if schedules are used for the device connected to this port.")]
		[SortedProperty(4)]
		[SortedCategory("Day Light Savings", 2)]
		[DisplayName("Use Schedule")]
		[Category("Device 2")]
		[TypeConverter(typeof(Workbench.HandlerBase.BooleanYesNoTypeConverter))]
		public bool UseSchedule2
		{
			get { return _useSchedule2; }
			set { _useSchedule2 = value; }
		}

		#endregion

		#region CustomSheetBase Implementation

		/// <summary>
		/// Returns 1 as soon as the request is queued; the values arrive later in
		/// _packetHandler_PacketReadAuthConfigReply.
		/// </summary>
		public int LoadRTUData()
		{
			_packetHandler.SendReadAuthenticationConfiguration();

			return 1;
		}

		public int SaveRTUData()
		{
			// Each cast keeps only the low byte, so a value above 255 would wrap; the grid ranges
			// stay below that. The argument order must match the order the read reply delivers
			// them in.
			_packetHandler.SendWriteAuthenticationConfiguration((byte)MaxPINAttempts1, (byte)PINTimeout1, AuthMode1, UseSchedule1,
																(byte)MaxPINAttempts2, (byte)PINTimeout2, AuthMode2, UseSchedule2);
			return 1;
		}
		#endregion

		#region Events

		#region WriteAuthConfig
		private void _packetHandler_PacketWriteAuthConfigReply()
		{
			_parent.PacketReceived();
		}
		#endregion

		#region ReadAuthConfig
		/// <summary>
		/// The parameter order mirrors SaveRTUData's argument order, device 1 first and then device
		/// 2.
		/// </summary>
		private void _packetHandler_PacketReadAuthConfigReply(byte maxPinAttempts1, byte pinTimeout1, SACPacketHandler.eAuthMode authMode1, bool useSchedule1, byte maxPinAttempts2, byte pinTimeout2, SACPacketHandler.eAuthMode authMode2, bool useSchedule2)
		{
			MaxPINAttempts1 = maxPinAttempts1;
			PINTimeout1 = pinTimeout1;
			AuthMode1 = authMode1;
			UseSchedule1 = useSchedule1;

			MaxPINAttempts2 = maxPinAttempts2;
			PINTimeout2 = pinTimeout2;
			AuthMode2 = authMode2;
			UseSchedule2 = useSchedule2;
			
			// The parent is told only after all eight properties have been updated.
			_parent.PacketReceived();
		}
		#endregion

		#endregion

		#region Load & Save to PC
		/// <summary>
		/// Nothing is written, so these settings are not kept in the ini file.
		/// </summary>
		public void SaveToDisk(IniFile saveFile)
		{
		}

		public void LoadFromDisk(IniFile loadFile)
		{
		}


		#endregion
	}
}
