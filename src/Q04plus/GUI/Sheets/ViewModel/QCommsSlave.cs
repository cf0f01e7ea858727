/*
 * Presents a QComms slave port's model to the property grid. Each property reads and writes the
 * wrapped Model.QCommsSlave, converting units and placeholders on the way. Equipment shows an
 * empty string as "none", and the two retry delays are shown in seconds but stored in
 * milliseconds. The connection settings are looked up from the active equipment's entry on every
 * access and fall back to blank or zero when there is none. The sort-order and id constants fix
 * where each property sits in its category.
 */
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using System.ComponentModel.Design;
using Workbench.Q04plus.Model.QComms;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
	public class QCommsSlave : Slave
	{		
		#region Global Constants

			/// <summary>
			/// Each group has a base value and members at base+1 upwards; the order values set the
			/// position within the grid category, and the id values go to PropertyId.
			/// </summary>
			public const int QCommsSlaveBaseOrder = 3;

				public const int EquipmentPropertyOrder = QCommsSlaveBaseOrder+1;

			/// <summary>
			/// Base id 3 gives Equipment id 4, the same number as its order value.
			/// </summary>
			public const int QCommsSlaveBaseId = 3;

				public const int EquipmentPropertyId = QCommsSlaveBaseId+1;

			/// <summary>
			/// The timing properties sort from 11 to 16 and take ids 101 to 106, so their ids lie
			/// apart from the other groups.
			/// </summary>
			public const int QCommsSlaveBehaviourBaseOrder = 10;

				public const int CoSEnabledPropertyOrder = QCommsSlaveBehaviourBaseOrder+1;

				public const int HeadBytesPropertyOrder = QCommsSlaveBehaviourBaseOrder+2;

				public const int TailBytesPropertyOrder = QCommsSlaveBehaviourBaseOrder+3;

				public const int MaxAttemptsPropertyOrder = QCommsSlaveBehaviourBaseOrder+4;

				public const int ShortRetryDelayPropertyOrder = QCommsSlaveBehaviourBaseOrder+5;

				public const int LongRetryDelayPropertyOrder = QCommsSlaveBehaviourBaseOrder+6;

			public const int QCommsSlaveBehaviourBaseId = 100;

				public const int CoSEnabledPropertyId = QCommsSlaveBehaviourBaseId+1;

				public const int HeadBytesPropertyId = QCommsSlaveBehaviourBaseId+2;

				public const int TailBytesPropertyId = QCommsSlaveBehaviourBaseId+3;

				public const int MaxAttemptsPropertyId = QCommsSlaveBehaviourBaseId+4;

				public const int ShortRetryDelayPropertyId = QCommsSlaveBehaviourBaseId+5;

				public const int LongRetryDelayPropertyId = QCommsSlaveBehaviourBaseId+6;

			public const string CConnectionSettingsLabel = "Connection Settings";

			/// <summary>
			/// The connection properties sort from 5 to 10 within their own category.
			/// </summary>
			public const int ConnectionSettingsBaseOrder = 4;

				public const int IpAddressPropertyOrder = ConnectionSettingsBaseOrder+1;

				public const int TcpPortPropertyOrder = ConnectionSettingsBaseOrder+2;

				public const int APNPropertyOrder = ConnectionSettingsBaseOrder+3;

				public const int UsernamePropertyOrder = ConnectionSettingsBaseOrder+4;

				public const int PasswordPropertyOrder = ConnectionSettingsBaseOrder+5;

				public const int ConnectionWaitTimePropertyOrder = ConnectionSettingsBaseOrder+6;

			/// <summary>
			/// Base id 4 gives IpAddress id 5; the other connection properties declare no
			/// PropertyId.
			/// </summary>
			public const int ConnectionSettingsBasePropertyId = 4;

				public const int IpAddressPropertyId = ConnectionSettingsBasePropertyId+1;

		#endregion

		#region Private Fields


		#endregion

		#region Public Properties

			#region Data Properties

			/// <summary>
			/// Hidden from the grid; it gives m_model cast with as, so it is null when the model is
			/// not a QCommsSlave.
			/// </summary>
			[Browsable(false)]
			public Workbench.Q04plus.Model.QCommsSlave Data
			{
				get
				{
					return m_model as Workbench.Q04plus.Model.QCommsSlave;
				}
				set
				{
					m_model = value;
				}
			}

			#endregion

			#region Configuration


				/// <summary>
				/// The active Equipment (radio, modem etc) mode on the QComms port
				/// </summary>
				[SortedProperty(QCommsSlaveBaseOrder+1)]
				[SortedCategory("\tConfiguration", 1)]
				[Category("\tConfiguration")]
				[DisplayName("Equipment")]
				[Description("Specifies the equipment options for the port including radios, modems or set to transparent for a serial wireline connection.")]
				[PropertyFeel("list")]
				public string Equipment
				{
					get
					{
						// Example: a stored "" is shown as "none", and picking "none" stores ""
						// again, so the placeholder round-trips.
						return (this.Data.Equipment == "") ? "none" : this.Data.Equipment;
					}
					set
					{
						this.Data.Equipment = (value == "none") ? "" : value;
					}
				}

			#endregion

			#region Timing Settings

				/// <summary>
				/// Timing Settings uses category rank 2, after Configuration at rank 1.
				/// </summary>
				[SortedProperty(QCommsSlaveBehaviourBaseOrder+1)]
				[PropertyId(CoSEnabledPropertyId)]
				[SortedCategory("Timing Settings", 2)]
				[Category("Timing Settings")]
				[DisplayName("COS Enabled")]
				[Description("Specifies whether the RTU will send Change Of State Messages.")]
				[PropertyFeel("checkbox")]
				[PropertyLook(typeof(PropertyCheckboxLook))]
				public bool CoSEnabled
				{
					get
					{
						return this.Data.CoSEnabled;
					}
					set
					{
						this.Data.CoSEnabled = (bool)value;
					}
				}

				[SortedProperty(QCommsSlaveBehaviourBaseOrder+2)]
				[PropertyId(HeadBytesPropertyId)]
				[SortedCategory("Timing Settings", 2)]
				[Category("Timing Settings")]
				[DisplayName("Lead-In Bytes")]
				[Description("Specifies the number of leading bytes.")]
				[PropertyFeel("edit")]
				public int HeadBytes
				{
					get
					{
						return this.Data.HeadBytes;
					}
					set
					{
						this.Data.HeadBytes = (int)value;
					}
				}

				[SortedProperty(QCommsSlaveBehaviourBaseOrder+3)]
				[PropertyId(TailBytesPropertyId)]
				[SortedCategory("Timing Settings", 2)]
				[Category("Timing Settings")]
				[DisplayName("Lead-Out Bytes")]
				[Description("Specifies the number of trailing bytes.")]
				[PropertyFeel("edit")]
				public int TailBytes
				{
					get
					{
						return this.Data.TailBytes;
					}
					set
					{
						this.Data.TailBytes = (int)value;
					}
				}

				[SortedProperty(QCommsSlaveBehaviourBaseOrder+4)]
				[PropertyId(MaxAttemptsPropertyId)]
				[SortedCategory("Timing Settings", 2)]
				[Category("Timing Settings")]
				[DisplayName("Max Attempts")]
				[Description("Specifies the number of attempts to reconnect to the remote device.")]
				[PropertyFeel("edit")]
				public int MaxAttempts
				{
					get
					{
						return this.Data.MaxAttempts;
					}
					set
					{
						this.Data.MaxAttempts = (int)value;
					}
				}

				/// <summary>
				/// Supplies the "s" unit text, which ValueAddedToProperty attaches to
				/// ShortRetryDelay for its editunit feel.
				/// </summary>
				[ValueAddedToProperty("unit", "ShortRetryDelay")]
				public string ShortRetryDelayUnit
				{
					get
					{
						return "s";
					}
				}

				/// <summary>
				/// Shown in seconds and stored in milliseconds, for example entering 5 stores 5000.
				/// The validator allows 1 to 60 seconds.
				/// </summary>
				[SortedProperty(QCommsSlaveBehaviourBaseOrder+5)]
				[PropertyId(ShortRetryDelayPropertyId)]
				[SortedCategory("Timing Settings", 2)]
				[Category("Timing Settings")]
				[DisplayName("Short Retry Delay")]
				[Description("Specifies the delay between the first <MaxAttempts> reconnection attempts.")]
				[PropertyLook(typeof(PropertyUnitLook))]
				[PropertyFeel("editunit")]				
				[PropertyValidator(typeof(PropertyValidatorRange), 1, 60)]
				public int ShortRetryDelay
				{
					get
					{
						// Integer division drops any remainder, so a stored 2500 ms is shown as 2.
						return this.Data.ShortRetryDelay/1000;
					}
					set
					{
						this.Data.ShortRetryDelay = (int)value * 1000;
					}
				}

				/// <summary>
				/// Supplies the "s" unit text attached to LongRetryDelay.
				/// </summary>
				[ValueAddedToProperty("unit", "LongRetryDelay")]
				public string LongRetryDelayUnit
				{
					get
					{
						return "s";
					}
				}

				/// <summary>
				/// Uses the same scaling as ShortRetryDelay; the upper limit 24*60*60 is 86400 s,
				/// stored as 86,400,000 ms, which fits in an int.
				/// </summary>
				[SortedProperty(QCommsSlaveBehaviourBaseOrder+6)]
				[PropertyId(LongRetryDelayPropertyId)]
				[SortedCategory("Timing Settings", 2)]
				[Category("Timing Settings")]
				[DisplayName("Long Retry Delay")]
				[Description("Specifies the delay before retrying (after the first <MaxAttempts> reconnection attempts).")]
				[PropertyLook(typeof(PropertyUnitLook))]
				[PropertyFeel("editunit")]
				[PropertyValidator(typeof(PropertyValidatorRange), 10, 24*60*60)]
				public int LongRetryDelay
				{
					get
					{
						return this.Data.LongRetryDelay/1000;
					}
					set
					{
						this.Data.LongRetryDelay = (int)value * 1000;
					}
				}

			#endregion

			#region Configuration Fields/Properties

				/// <summary>
				/// Null when the active equipment has no settings entry; the connection properties
				/// below then read defaults and ignore writes.
				/// </summary>
				[Browsable(false)]
				public ConnectionSettings ConnectionSettingsData
				{
					get
					{
						// A hard cast, unlike Data, so a model of another type throws here instead
						// of giving null.
						Workbench.Q04plus.Model.QCommsSlave slaveData = (Workbench.Q04plus.Model.QCommsSlave)m_model;

						// Get the connection settings for the specified port mode
						EquipmentSettings modeSettings = slaveData.GetActiveEquipmentSettings();
						if (modeSettings == null)
						{
							// There is no configuration for this port mode, return null
							return null;
						}
						else
						{
							return modeSettings.ConnectionSettings;
						}
					}
				}


				/// <summary>
				/// Each connection property fetches the active settings again on every access, so
				/// changing Equipment switches which entry they read and write.
				/// </summary>
				[SortedProperty(ConnectionSettingsBaseOrder+1)]
				[PropertyId(IpAddressPropertyId)]
				[SortedCategory("Connection Settings", 2)]
				[Category("Connection Settings")]
				[DisplayName("IP Address")]
				[Description("A static IP Address that the base station will respond to.")]
				[PropertyFeel("FeelIpAddress")]
				public string IpAddress
				{
					get
					{
						return (this.ConnectionSettingsData == null) ? "" : this.ConnectionSettingsData.IpAddress;
					}
					set
					{
						if (this.ConnectionSettingsData != null)
							this.ConnectionSettingsData.IpAddress = value;
					}
				}

				/// <summary>
				/// The grid accepts 1 to 65535; the value is stored as entered, and it reads as 0
				/// when there are no active settings.
				/// </summary>
				[SortedProperty(ConnectionSettingsBaseOrder+2)]
				[Category("Connection Settings")]
				[DisplayName("TCP Port")]
				[Description("The TCP Port that base station is listening on. Must be in the range 1 to 65000.")]
				[PropertyFeel("maskededit")]
				[PropertyValidator(typeof(PropertyValidatorRange), 1, 65535)]
				public int TcpPort
				{
					get
					{
						return (this.ConnectionSettingsData == null) ? 0 : this.ConnectionSettingsData.TcpPort;
					}
					set
					{
						if (this.ConnectionSettingsData != null)
							this.ConnectionSettingsData.TcpPort = (int)value;
					}
				}

				/// <summary>
				/// Shown to the user as "PDP Address" but stored as the settings' APN string, and
				/// blank when there are no active settings.
				/// </summary>
				[SortedProperty(ConnectionSettingsBaseOrder+3)]
				[Category("Connection Settings")]
				[DisplayName("PDP Address")]
				[Description("The APN used to connect to the specific telco. Vodafone = www.vodafone.net.nz; Telecom = internet.telecom.co.nz; 2 Degrees = Internet")]
				[PropertyFeel("maskededit")]
				public string APN
				{
					get
					{
						return (this.ConnectionSettingsData == null) ? "" : this.ConnectionSettingsData.APN;
					}
					set
					{
						if (this.ConnectionSettingsData != null)
							this.ConnectionSettingsData.APN = value;
					}
				}

				/// <summary>
				/// Blank when there are no active settings, and a write is then ignored.
				/// </summary>
				[SortedProperty(ConnectionSettingsBaseOrder+4)]
				[Category("Connection Settings")]
				[DisplayName("PDP Username")]
				[Description("Leave blank unless connecting to a private network such as Telecom Office Anywhere")]
				[PropertyFeel("maskededit")]
				public string Username
				{
					get
					{
						return (this.ConnectionSettingsData == null) ? "" : this.ConnectionSettingsData.Username;
					}
					set
					{
						if (this.ConnectionSettingsData != null)
							this.ConnectionSettingsData.Username = value;
					}
				}

				/// <summary>
				/// Edited with the editpwd feel and drawn with the password look; blank when there
				/// are no active settings, and a write is then ignored.
				/// </summary>
				[SortedProperty(ConnectionSettingsBaseOrder+5)]
				[Category("Connection Settings")]
				[DisplayName("PDP Password")]
				[Description("Leave blank unless connecting to a private network such as Telecom Office Anywhere")]
				[PropertyFeel("editpwd")]
				[PropertyLook(typeof(PropertyPasswordLook))]
				public string Password
				{
					get
					{
						return (this.ConnectionSettingsData == null) ? "" : this.ConnectionSettingsData.Password;
					}
					set
					{
						if (this.ConnectionSettingsData != null)
							this.ConnectionSettingsData.Password = value;
					}
				}

				/// <summary>
				/// Stored as entered, with no unit conversion or range validator, unlike the retry
				/// delays; it reads as 0 when there are no active settings.
				/// </summary>
				[SortedProperty(ConnectionSettingsBaseOrder+6)]
				[Category("Connection Settings")]
				[DisplayName("Connection Wait Time")]
				[Description("Specifies the connection wait time.")]
				[PropertyFeel("maskededit")]
				public int ConnectionWaitTime
				{
					get
					{
						return (this.ConnectionSettingsData == null) ? 0 : this.ConnectionSettingsData.ConnectionWaitTime;
					}
					set
					{
						if (this.ConnectionSettingsData != null)
							this.ConnectionSettingsData.ConnectionWaitTime = (int)value;
					}
				}

			#endregion

		#endregion

		#region Private Methods
		#endregion

		#region Protected Methods
		#endregion

		#region Public Methods

			#region Constructor

			#endregion

			#region Typeconverter methods


			#endregion

		#endregion
	}
}
