using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Workbench.HandlerBase;
using Workbench.Base;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.PropertyGridVisualStyles;

using VellaZa.Controls;


using System.Runtime.InteropServices;

namespace Comms.HopeRFV3Base
{
	/// <summary>
	/// Summary description for sheetHopeRFV3.
	/// </summary>
	public class sheetHopeRF_V3 : CustomSheetBase
	{
        // Category for the save/load functionality
        private const string Category = "Wireless";

		private System.ComponentModel.Container components = null;
		private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
		private System.Windows.Forms.Label lblTitle;


        private DeviceHandlerBase _parent;
        private HopeRF_V3_PacketHandler _packetHandler;

        private sheetHopeRFV3Properties _sheetProperties;
        private Timer _tmrUpdatePackets;

        private bool _showRSSI;

        private bool _isQ48OrSlave;
        private bool _isOldVersion;

        // Power levels available for the low and medium power devices
        private string[] _powerLevelsLow = new string[] { "1mW", "2mW", "3mW", "7mW", "13mW", "25mW", "50mW", "100mW" };
        private string[] _powerLevelsMedium = new string[] { "2mW", "4mW", "7mW", "16mW", "32mW", "63mW", "125mW", "260mW" };

        // Radio channels available for the different firmware versions
        private string[] _oldRadioChannel = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" };
        private string[] _newRadioChannel = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "16", "17", "18", "19", "20", "21", "22", "23", "24", "25" };
        private string[] _ormRadioChannel = new string[] { "15", "16", "17", "18", "19", "20", "21", "22", "23" };
        private string[] _Q48MPCRadioChannel = new string[] { "16", "17" };

        // Operating mode descriptions available for each device
        private string[] _modeDescAll = new string[] { "WP2P Standard", "WP2P as a Multi Point Slave", "WP2P Low Power Repeater", "RA2 as a standard key fob", "Q48 Multi Point Controller", "Q48 point to point system", "QDR in standard operating mode", "QDR in repeater mode", "SAC standard security access controller", "EP3 as a WDL Data bucket", "WDL standard wireless data logger", "WP2P Point to Point Analog", "WP2P Rifle Range", "WP2P Star" };
        private string[] _modeDescWP2PV3 = new string[] { "WP2P Standard", "WP2P as a Multi Point Slave", "WP2P Low Power Repeater", "WP2P Star", "WP2P as Valve Controller" };
        private string[] _modeDescWP2PAnalog = new string[] { "WP2P Point to Point Analog" };
        private string[] _modeDescQ48MPM = new string[] { "Q48 Multi Point Controller" };
        private string[] _modeDescRA2v3 = new string[] { "RA2 as a standard key fob" };
        private string[] _modeDescSAC = new string[] { "SAC standard security access controller" };

		/// <summary>
		/// Builds the grid over a fresh settings object, then forces the operating mode to one
		/// valid for the parent's device name. The device type and version are worked out before
		/// that, so they reflect the properties' initial mode rather than the forced one.
		/// </summary>
		public sheetHopeRF_V3(DeviceHandlerBase Parent, HopeRF_V3_PacketHandler pktHandler, bool showRSSI)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Create a class definition for the wework wireless RTU settings
			_sheetProperties = new sheetHopeRFV3Properties();

            _parent = Parent;
            _packetHandler = pktHandler;

            _showRSSI = showRSSI;

            //Get a valid device type from the firmware revision.
            this.GetDeviceTypeAndVersion();

            //Force a valid Device Type
            _sheetProperties.OperatingMode2 = GetDefaultOperatingMode();

            // Attach the event handler for the different changes
            pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(pgSettings_PropertyChanged);
            // The grid asks for drop-down contents through this event. Mode, power and channel
            // lists are therefore rebuilt from the current state each time, not fixed when the
            // grid is built.
            pgSettings.DisplayedValuesNeeded += new VisualHint.SmartPropertyGrid.PropertyGrid.DisplayedValuesNeededEventHandler(pgSettings_DisplayedValuesNeeded);

            // Overrides the ControlDark colour set in InitializeComponent, so read-only rows use
            // the normal text colour.
            pgSettings.DisabledForeColor = SystemColors.ControlText;            // Elimiate any grey value from being displayed


            // Tell the grid which object to take it's data from
            pgSettings.SelectedObject = _sheetProperties;

            // Reply handlers are attached here and never detached in Dispose. A packet handler
            // that outlives the sheet keeps a reference to it.
            _packetHandler.PacketReadHopeRFReply += new PacketReadHopeRFReplyDelegate(_packetHandler_PacketReadHopeRFReply);
            _packetHandler.PacketWriteHopeRFReply += new PacketWriteHopeRFReplyDelegate(_packetHandler_PacketWriteHopeRFReply);
            _packetHandler.PacketReadStatsReply += new PacketReadStatsReplyDelegate(_packetHandler_PacketReadStatsReply);

            // Start the timer to get periodci packets
            _tmrUpdatePackets = new Timer();            // Create a timer to invoke the eTest packets

            // The timer is created stopped. Only SheetSelected starts it, and only while the
            // parent is online, so no stats packets go out before the sheet is shown.
            _tmrUpdatePackets.Tick += new EventHandler(_tmrUpdatePackets_Tick);
            _tmrUpdatePackets.Interval = 1000;          // 1 sec update rate;
            _tmrUpdatePackets.Stop();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.lblTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsHeight = 65;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 32);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Extended;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 363);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.OnlyShowControlsWhenEditing;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(152, 16);
            this.lblTitle.TabIndex = 38;
            this.lblTitle.Text = "Wireless Configuration";
            // 
            // sheetHopeRF_V3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetHopeRF_V3";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}

        /// <summary>
        /// Return the default operating mode for the selected device
        /// </summary>
        /// <returns></returns>
        private string GetDefaultOperatingMode()
        {
            // Stays empty when the device name matches no case. Callers must handle an empty mode
            // string.
            string defaultValue = "";

            // Select an VALID operating mode for a given device
            switch (_parent.DeviceName)
            {
                case "Multi Point Controller":
                    defaultValue = "Q48 Multi Point Controller";
                    break;

                case "Radio Access Controller V3":
                    // Each named device gets exactly one mode, which matches the only entry in
                    // that device's list in pgSettings_DisplayedValuesNeeded.
                    defaultValue = "RA2 as a standard key fob";           // Make the default device a valid device for the earlier RTu types
                    break;

                case "Security Access Controller":
                    defaultValue = "SAC standard security access controller";
                    break;
                // "Wireless Point to Point" (without V3) has no case here. It falls through to an
                // empty default, although it does get the WP2P V3 mode list.
                case "Wireless Point to Point V3":
                    defaultValue = "WP2P Standard";
                    break;
                case "Wireless Point to Point Analog":
                    defaultValue = "WP2P Point to Point Analog";
                    break;
            }
            return defaultValue;
        }

        /// <summary>
        /// Placeholder shown until the first stats reply arrives and replaces it.
        /// </summary>
        private string _pktRSSI = "???dBm";
        public string PktRSSI
        {
            get { return _pktRSSI; }
        }

        /// <summary>
        /// Polling starts only if the device is online when the sheet is selected. Going online
        /// later does not start it until the sheet is selected again.
        /// </summary>
        public override void SheetSelected()
        {
            // Send the packets down to the device
            if (_parent.IsOnline)
            {
                _tmrUpdatePackets.Start();
                if(_showRSSI)
                {
                    // Setting SelectedObject again rebuilds the grid from the properties object.
                    // This drops the RSSI category added on an earlier selection, so it is not
                    // appended twice.
                    pgSettings.SelectedObject = _sheetProperties;

                    // Lets show the signal strenght (only applies to GlideBug)
                    int i = 500;
                    PropertyEnumerator enRootGpsOptions = pgSettings.AppendRootCategory(i++, "Signal Strength");
                    // Bound by name to PktRSSI on this sheet, so that property must stay public
                    // with this exact name.
                    pgSettings.AppendProperty(enRootGpsOptions, i++, "RSSI", this, "PktRSSI", "The signal strength of the last received packet. If online this will automatically update periodically");
                }
            }
        }

        public override void SheetDeselected()
        {
            _tmrUpdatePackets.Stop();
        }
        private void _tmrUpdatePackets_Tick(object sender, EventArgs e)
        {
            // Stops polling as soon as the link drops, so no stats request is sent while offline.
            if (!_parent.IsOnline)
            {
                _tmrUpdatePackets.Stop();
                return;
            }
            _packetHandler.SendReadStatsPacket();
        }

        public string RadioCode
        {
            get { return _sheetProperties.RadioCode; }
        }
        public int RadioChannel
        {
            // Throws if ChannelNumber is not numeric text. Every list assigned here holds only
            // digit strings.
            get { return int.Parse(_sheetProperties.ChannelNumber); }
        }
        /// <summary>
        /// Called when the user has changed a property. In this case we want to check for an operating mode change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pgSettings_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            // Matches on the display name, so renaming the "Operating Mode" attribute would
            // silently disable this handler.
            if (e.PropertyEnum.Property.DisplayName == "Operating Mode")      // This is done because the property names are not available from the packet handler laye
            {
                // Cache the power level value before refreshing
                int oldIndex = this.FromPowerLevel(_sheetProperties.PowerLevel);          // Get the old index so we can copy it over

                // Get the channel number that currently exists and verify that this is a valid value
                string availableChannel = GetAvailableChannel(_sheetProperties.ChannelNumber);


                // Refreshing first makes the grid fetch new drop-down lists. The power and channel
                // values are written after it so they match those lists.
                pgSettings.RefreshProperties();

                _sheetProperties.PowerLevel = this.ToPowerLevel(oldIndex);          // Get the new power level
                _sheetProperties.ChannelNumber = availableChannel;
            }
        }
        /// <summary>
        /// This method will handle the accessed value name to return valid items
        /// To check what value is being requested check the PropertyDescriptor parameter in the
        /// event argument (e). 
        /// </summary>
        private void pgSettings_DisplayedValuesNeeded(object sender,
            DisplayedValuesNeededEventArgs e)
        {
            // Generate the Valid POwer Level depending on the Operating Mode
            switch (e.PropertyEnum.Property.DisplayName)
            {
                case "Operating Mode":
                    switch (_parent.DeviceName)
                    {
                        // Both WP2P names share the V3 mode list.
                        case "Wireless Point to Point":
                            e.DisplayedValues = _modeDescWP2PV3;
                            break;

                        case "Wireless Point to Point V3":      // 26/09/2013 Added for the full version of the program
                            e.DisplayedValues = _modeDescWP2PV3;
                            break;

                        case "Wireless Point to Point Analog":      // 30/09/2013 Added for the Standard Version of the program
                            e.DisplayedValues = _modeDescWP2PAnalog;
                            break;

                        case "Multi Point Controller":
                            e.DisplayedValues = _modeDescQ48MPM;
                            break;

                        case "Radio Access Controller V3":
                            e.DisplayedValues = _modeDescRA2v3;
                            break;

                        case "Security Access Controller":
                            e.DisplayedValues = _modeDescSAC;
                            break;
                        // Any unmatched device name gets every mode description except "WP2P as
                        // Valve Controller", which appears only in the WP2P V3 list.
                        default:
                            e.DisplayedValues = _modeDescAll;
                            break;
                    }
                    break;

                case "Power Level":

                    // Depends on the current operating mode. A mode change must refresh the grid
                    // before this list is valid again.
                    if (IsLowPowerLevel())
                        e.DisplayedValues = this._powerLevelsLow;
                    else
                        e.DisplayedValues = this._powerLevelsMedium;
                    break;

                // Repeats the selection logic in GetChannelList. Both must be kept identical, or
                // the drop-down and the validation will disagree.
                case "Channel Number":
                    // Get the values from the device and operating mode
                    this.GetDeviceTypeAndVersion();            // Force a refresh on the new and old device types

                    // Filter by Device and Firmware Version
                    if (_isQ48OrSlave)
                    {
                        if (_isOldVersion)
                        {
                            e.DisplayedValues = _oldRadioChannel;
                        }
                        else
                        {
                            e.DisplayedValues = _newRadioChannel;
                        }
                    }
                    else
                    {
                        if (_isOldVersion)
                        {
                            e.DisplayedValues = _oldRadioChannel;
                        }
                        else
                        {
                            e.DisplayedValues = _newRadioChannel;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Return the requested channel if possible. Otherwise return an available channel
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        private string GetAvailableChannel(string channel)
        {
            // Channels are compared as exact strings, so "05" would not match "5".
            string availableChannel = channel;
            bool bOldChannel = false;

            // Make sure the channel exists
            string[] channelList = GetChannelList();
            // channelList is never empty for the lists in this class, so channelList[0] below
            // cannot fail.
            for (int i = 0; i < channelList.Length; i++)
            {
                if (channelList[i] == channel)
                {
                    bOldChannel = true;
                    break;
                }
            }

            // If we didn't find the channel then set it to the first value
            if (!bOldChannel)
            {
                // New channel is the first channel
                availableChannel = channelList[0];
            }
            return availableChannel;
        }

        /// <summary>
        /// Return the channel list based on the Device and Firmware revisions
        /// </summary>
        /// <returns></returns>
        private string[] GetChannelList()
        {
            
            // Refreshed before selection because the mode may have changed since the last call.
            GetDeviceTypeAndVersion();            // Force a refresh on the new and old device types
            string[] channelList;

            // Filter by Device and Firmware Version
            if (_isQ48OrSlave)
            {
                if (_isOldVersion)
                {
                    channelList = _oldRadioChannel;
                }
                else
                {
                    channelList = _newRadioChannel;
                }
            }
            else
            {
                if (_isOldVersion)
                {
                    channelList = _oldRadioChannel;
                }
                else
                {
                    channelList = _newRadioChannel;
                }
            }
            return channelList;
        }

        /// <summary>
        /// Returns true if the device is a low power device
        /// </summary>
        /// <returns></returns>
        private bool IsLowPowerLevel()
        {
            // Filter all devices apart from the Q48 and QDRs, which use the medium power levels
            if (_sheetProperties.OperatingMode2.StartsWith("QDR") || _sheetProperties.OperatingMode2.StartsWith("Q48"))
                return false;           // Medimum power mode
 
            return true;        // Low Power Mode
        }

        /// <summary>
        /// Set the combo index to the equal power level
        /// </summary>
        /// <param name="powerLevel"></param>
        private int FromPowerLevel(string powerLevel)
        {
            // The lookup uses the table for the current mode. Calling it after a mode change can
            // miss the stored string and return 0.
            if (IsLowPowerLevel())
            {
                for (int i = 0; i < _powerLevelsLow.GetLength(0); i++)
                    if (_powerLevelsLow[i] == powerLevel)
                        return i;           // Return the value in the array position
            }
            else
            {
                for (int i = 0; i < _powerLevelsMedium.GetLength(0); i++)
                    if (_powerLevelsMedium[i] == powerLevel)
                        return i;
            }
            // An unknown or empty power string maps to index 0, the lowest level.
            return 0;       // Couldn't find it
        }

        /// <summary>
        /// Return the power level relevant to the low power setting
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private string ToPowerLevel(int level)
        {
            // Bounds are checked against the low table only; both tables have 8 entries. An index
            // from the device outside 0..7 falls back to 0 rather than throwing.
            if(level < _powerLevelsLow.GetLowerBound(0) || level > _powerLevelsLow.GetUpperBound(0))
            {
                level = 0;
            }
            // Ignore any null cases
            if (IsLowPowerLevel())
                return _powerLevelsLow[level];
            else
                return _powerLevelsMedium[level];
        }
        /// <summary>
        /// Determine the Device Type from the FirmwareVersion and Device Name
        /// </summary>
        private void GetDeviceTypeAndVersion()
        {
            // Must run first: the version rules below depend on the operating mode, not on the
            // firmware alone.
            DeviceType();

            double version = 0;
            // Drops the first character of the firmware string, e.g. "V2.1" is parsed as 2.1. This
            // throws if FirmwareVersion is empty and fails on null.
            string stFirmware = _parent.FirmwareVersion.Substring(1);

            // Parsing uses the current culture, so a decimal point may not parse on some locales.
            // That case is treated as old firmware.
            if (!Double.TryParse(stFirmware, out version))
            {
                _isOldVersion = true;           // Default to the old version
                return;
            }
            if (IsQ48Unit())
            {
                // Original Firmware version for Q48 was not compatable with the old radio channels. Therfore only have a valid response from
                // packets
                if (version < 2.0)
                    _isOldVersion = true;
                else
                    _isOldVersion = false;
            }
            else
            {
                // Original firmware for the radios was v0x06. Any revisions after this should have the new channels
                 if(version > 6.0)
                    _isOldVersion = false;
                 else
                    _isOldVersion = true;
            }
        }

        /// <summary>
        /// Determines the state of the device type flag
        /// </summary>
        private void DeviceType()
        {
            // Exact string comparison against the description text. Renaming a mode description
            // changes this flag without a compile error.
            if (_sheetProperties.OperatingMode2 == "WP2P as a Multi Point Slave" || _sheetProperties.OperatingMode2 == "Q48 Multi Point Controller")
                _isQ48OrSlave = true;
            else
                _isQ48OrSlave = false;
        }
        /// <summary>
        /// Determines the state if the device is using the Q48 Channels
        /// </summary>
        /// <returns></returns>
        private bool IsQ48Unit()
        {
            if (_sheetProperties.OperatingMode2 == "Q48 Multi Point Controller")
                return true;
            else
                return false;
        }

        #region Interface

        /// <summary>
        /// Sends the request and returns at once. The settings are filled in later, when
        /// PacketReadHopeRFReply fires.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendReadHopeRFPacket();            // Send a packet to the serial port.

            return 1;
        }

        public int SaveRTUData()
        {
            // int.Parse throws on a non-numeric channel. The byte casts below silently truncate
            // values above 255.
            int chan = int.Parse(_sheetProperties.ChannelNumber);
            // Returns 0 for a mode description not in the table. 0 is then written to the device
            // as the mode.
            int machIndex = OperatingModeMachineIndex();

            // Power is sent as an index into the current table, not in mW. It must therefore be
            // computed under the same mode that is being written.
            _packetHandler.SendWriteHopeRFPacket(_sheetProperties.RadioCode, (byte)machIndex, (byte)_sheetProperties.OperatingFlags, (byte)_sheetProperties.OperatingTestMode,
                                (byte)chan, (byte)FromPowerLevel(_sheetProperties.PowerLevel),
                                (byte)_sheetProperties.DataRate);
            
            return 1;   // Write was successful
        }




        // This event should be called by the packethandler object.
        /// <summary>
        /// Handles the packet replies back from the device
        /// </summary>
        private void _packetHandler_PacketReadHopeRFReply(string radioCode, byte opMode, byte opFlags, byte opTestMode, byte chanNo,
            byte powerLev, byte dataRate, byte hoppingMode)
        {
            // Update the properties
            _sheetProperties.RadioCode = radioCode;
            // An unknown mode byte produces an empty description. The power and channel lists
            // below then fall back to the low-power and non-Q48 rules.
            _sheetProperties.OperatingMode2 = OperatingModeMapping(opMode);
            _sheetProperties.OperatingFlags = opFlags;

            _sheetProperties.OperatingTestMode = (HopeRF_V3_PacketHandler.eOperatingTestMode)opTestMode;

            // This update will cause a power level refresh based on the device type
            this.pgSettings.RefreshProperties();

            // Treats the device's power byte as an index into the table for the mode just read.
            _sheetProperties.PowerLevel = ToPowerLevel(powerLev);
            _sheetProperties.DataRate = (HopeRF_V3_PacketHandler.eDataRate)dataRate;



            // Update the channel number based on the device type and firmware version

            string channel = GetAvailableChannel(chanNo.ToString());
            _sheetProperties.ChannelNumber = channel;

            // Sent last, after every property has been updated from the reply.
            _parent.PacketReceived();
        }

        private void _packetHandler_PacketWriteHopeRFReply()
        {
            _parent.PacketReceived();
        }

        /// <summary>
        /// Received a repply to the stats read
        /// </summary>
        /// <param name="RSSI"></param>
        private void _packetHandler_PacketReadStatsReply(byte RSSI)
        {
            // Raw RSSI is converted to a magnitude in dB; e.g. 156 gives (256-156)/2 = 50, shown
            // as "-50dBm". The division is integer, so odd differences round down.
            short val = (short)((256 - RSSI)/2);

            // The minus sign is written in the format string, so val must be non-negative. A raw
            // value of 0 gives "-128dBm".
            _pktRSSI = string.Format("-{0}dBm", val) ;

            // The grid reads PktRSSI only when it refreshes, so the new value appears only after
            // this call.
            _parent.ForceGridRefresh();           // From the Device Object
        }

        /// <summary>
        /// Enum overload of the byte-based mapping below. Unknown values give an empty string.
        /// </summary>
        private string OperatingModeMapping(HopeRF_V3_PacketHandler.eOperatingMode operatingMode)
        {
            string modeStr = "";
            switch (operatingMode)
            {
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_P2P:
                    modeStr = "WP2P Standard";                              // 0x01,     //!< Standard WP2P, point to point or point to mulipoint, p2p
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_Gate:
                    // "W2P2" spelling must match the other tables exactly, since modes are
                    // compared as strings.
                    modeStr = "W2P2 with RA2 as a Gate Controller";        // 0x02,     //!< Same as standard P2P, but must have logic operate accordingly to the
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_MPS:
                    modeStr = "WP2P as a Multi Point Slave";                     // 0x03,     //!< P2P radio when paired with a Q48 will communicate to the Q48
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_RPTR:
                    modeStr = "WP2P Low Power Repeater";                    // 0x04,     //!< Low power repeater mode, no processing, just forward address mapping,rptr
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_RA2_STD:
                    modeStr = "RA2 as a standard key fob";                // 0x05,     //!< This is normal radio for RA2 unit, 15-20mW (I think 17-18mW)
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_Q48_MPM:
                    modeStr = "Q48 Multi Point Controller";                      // 0x06,     //!< Q48 Mulit-Point checks for TDMA,
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_Q48_P2P:
                    modeStr = "Q48 point to point system";                       // 0x07,     //!< TDMA is an option on P2P and Q48 at 9 and 25mW
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_QDR_STD:
                    modeStr = "QDR in standard operating mode";                  // 0x08,     //!< qsc, 53mW high power operating mode
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_QDR_RPT:
                    modeStr = "QDR in repeater mode";                           // 0x09,     //!< QDR in repeater mode, there should be NO TDMA on repeater
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_SAC_STD:
                    modeStr = "SAC standard security access controller";                   // 0x0A
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_EP3_WDL:
                    modeStr = "EP3 as a WDL Data bucket";                   // 0x0B,     //!< EP3 Logger can read data from a WDL datalogger
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_WDL_STD:
                    modeStr = "WDL standard wireless data logger";          // 0x0C,     //!< WDL will set device in standard search mode
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_ANL:
                    modeStr = "WP2P Point to Point Analog";                 // 0x0D,     //!< WP2P V2 Analog, 9 or 20mW, low power
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_RFL:
                    modeStr = "WP2P Rifle Range";
                    break;
                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_RA2_RFL:
                    modeStr = "RA2 Rifle Range";
                    break;

                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_RA2_STAR:
                    // MODE_RA2_STAR is shown as "WP2P Star". OperatingModeCode and
                    // GetEOperatingModeDesc use the same pairing, so it survives save and load.
                    modeStr = "WP2P Star";
                    break;

                case HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_WVC:
                    modeStr = "WP2P as Valve Controller";
                    break;

            }
            return modeStr;
        }

        private string OperatingModeMapping(byte operatingMode)
        {
            string modeStr = "";
            // Byte codes run 0x01 to 0x11 and must agree with OperatingModeMachineIndex in both
            // directions. A value outside this range gives an empty string.
            switch (operatingMode)
            {
                case 0x01:
                    modeStr = "WP2P Standard";                              // 0x01,     //!< Standard WP2P, point to point or point to mulipoint, p2p
                    break;
                case 0x02:
                    modeStr = "W2P2 with RA2 as a Gate Controller";        // 0x02,     //!< Same as standard P2P, but must have logic operate accordingly to the
                    break;
                case 0x03:
                    modeStr = "WP2P as a Multi Point Slave";                     // 0x03,     //!< P2P radio when paired with a Q48 will communicate to the Q48
                    break;
                case 0x04:
                    modeStr = "WP2P Low Power Repeater";                    // 0x04,     //!< Low power repeater mode, no processing, just forward address mapping,
                    break;
                case 0x05:
                    modeStr = "RA2 as a standard key fob";                // 0x05,     //!< This is normal radio for RA2 unit, 15-20mW (I think 17-18mW)
                    break;
                case 0x06:
                    modeStr = "Q48 Multi Point Controller";                      // 0x06,     //!< Q48 Mulit-Point checks for TDMA,
                    break;
                case 0x07:
                    modeStr = "Q48 point to point system";                       // 0x07,     //!< TDMA is an option on P2P and Q48 at 9 and 25mW
                    break;
                case 0x08:
                    modeStr = "QDR in standard operating mode";                  // 0x08,     //!< qsc, 53mW high power operating mode
                    break;
                case 0x09:
                    modeStr = "QDR in repeater mode";                           // 0x09,     //!< QDR in repeater mode, there should be NO TDMA on repeater
                    break;
                case 0x0a:
                    modeStr = "SAC standard security access controller";                   // 0x0A
                    break;
                case 0x0b:
                    modeStr = "EP3 as a WDL Data bucket";                   // 0x0B,     //!< EP3 Logger can read data from a WDL datalogger sheet.
                    break;
                case 0x0c:
                    modeStr = "WDL standard wireless data logger";          // 0x0C,     //!< WDL will set device in standard search mode
                    break;
                case 0x0d:
                    modeStr = "WP2P Point to Point Analog";                 // 0x0D,     //!< WP2P V2 Analog, 9 or 20mW, low power
                    break;
                case 0x0e:
                    modeStr = "WP2P Rifle Range";
                    break;
                case 0x0F:
                    modeStr = "RA2 Rifle Range";
                    break;
                case 0x10:
                    modeStr = "WP2P Star";                  // Have multi GLB in star configuration
                    break;
                case 0x11:
                    modeStr = "WP2P as Valve Controller";
                    break;

            }
            return modeStr;
        }
        /// <summary>
        /// Get the definition of the OopereatingMode for saving to disk
        /// </summary>
        private string OperatingModeCode()
        {
            // Produces the enum-style names written to the settings file. GetEOperatingModeDesc
            // must accept every name returned here.
            string definition = "";

            switch (_sheetProperties.OperatingMode2)
            {
                case "WP2P Standard":
                    definition = "MODE_WP2P_P2P";                              // 0x01,     //!< Standard WP2P, point to point or point to mulipoint, p2p
                    break;
                case "W2P2 with RA2 as a Gate Controller":
                    // Mixed case here; GetEOperatingModeDesc upper-cases before matching, so
                    // "MODE_WP2P_Gate" still reads back.
                    definition = "MODE_WP2P_Gate";        // 0x02,     //!< Same as standard P2P, but must have logic operate accordingly to the
                    break;
                case "WP2P as a Multi Point Slave":
                    definition = "MODE_WP2P_MPS";                     // 0x03,     //!< P2P radio when paired with a Q48 will communicate to the Q48
                    break;
                case "WP2P Low Power Repeater":
                    definition = "MODE_WP2P_RPTR";                    // 0x04,     //!< Low power repeater mode, no processing, just forward address mapping,
                    break;
                case "RA2 as a standard key fob":
                    definition = "MODE_RA2_STD";                // 0x05,     //!< This is normal radio for RA2 unit, 15-20mW (I think 17-18mW)
                    break;
                case "Q48 Multi Point Controller":
                    definition = "MODE_Q48_MPM";                      // 0x06,     //!< Q48 Mulit-Point checks for TDMA,
                    break;
                case "Q48 point to point system":
                    definition = "MODE_Q48_P2P";                       // 0x07,     //!< TDMA is an option on P2P and Q48 at 9 and 25mW
                    break;
                case "QDR in standard operating mode":
                    definition = "MODE_QDR_STD";                  // 0x08,     //!< qsc, 53mW high power operating mode
                    break;
                case "QDR in repeater mode":
                    definition = "MODE_QDR_RPT";                           // 0x09,     //!< QDR in repeater mode, there should be NO TDMA on repeater
                    break;
                case "SAC standard security access controller":
                    definition = "MODE_SAC_STD";                   // 0x0A
                    break;
                case "EP3 as a WDL Data bucket":
                    definition = "MODE_EP3_WDL";                   // 0x0B,     //!< EP3 Logger can read data from a WDL datalogger sheet.
                    break;
                case "WDL standard wireless data logger":
                    definition = "MODE_WDL_STD";          // 0x0C,     //!< WDL will set device in standard search mode
                    break;
                case "WP2P Point to Point Analog":
                    definition = "MODE_WP2P_ANL";                 // 0x0D,     //!< WP2P V2 Analog, 9 or 20mW, low power
                    break;
                case "WP2P Rifle Range":
                    definition = "MODE_WP2P_RFL";
                    break;
                case "RA2 Rifle Range":
                    definition = "MODE_RA2_RFL";
                    break;
                case "WP2P Star":
                    definition = "MODE_RA2_STAR";
                    break;
                case "WP2P as Valve Controller":
                    definition = "MODE_WP2P_WVC";
                    break;
            }
            return definition;
        }

        /// <summary>
        /// Converts the operating mode string back into a number defiition used by the device to calculate browups in the machine routine
        /// </summary>
        /// <returns></returns>
        private int OperatingModeMachineIndex()
        {
            // Returned for an empty or unrecognised description, and sent to the device as-is by
            // SaveRTUData.
            int invalid = 0;
            switch (_sheetProperties.OperatingMode2)
            {
                case "WP2P Standard":
                    return 1;                              // 0x01,     //!< Standard WP2P, point to point or point to mulipoint, p2p
                case "W2P2 with RA2 as a Gate Controller":
                    return 2;        // 0x02,     //!< Same as standard P2P, but must have logic operate accordingly to the
                case "WP2P as a Multi Point Slave":
                    return 3;                     // 0x03,     //!< P2P radio when paired with a Q48 will communicate to the Q48
                case "WP2P Low Power Repeater":
                    return 4;                    // 0x04,     //!< Low power repeater mode, no processing, just forward address mapping,
                case "RA2 as a standard key fob":
                    return 5;                // 0x05,     //!< This is normal radio for RA2 unit, 15-20mW (I think 17-18mW)
                case "Q48 Multi Point Controller":
                    return 6;                      // 0x06,     //!< Q48 Mulit-Point checks for TDMA,
                case "Q48 point to point system":
                    return 7;                       // 0x07,     //!< TDMA is an option on P2P and Q48 at 9 and 25mW
                case "QDR in standard operating mode":
                    return 8;                  // 0x08,     //!< qsc, 53mW high power operating mode
                case "QDR in repeater mode":
                    return 9;                           // 0x09,     //!< QDR in repeater mode, there should be NO TDMA on repeater
                case "SAC standard security access controller":
                    return 10;                   // 0x0A
                case "EP3 as a WDL Data bucket":
                    return 11;                   // 0x0B,     //!< EP3 Logger can read data from a WDL datalogger sheet.
                case "WDL standard wireless data logger":
                    return 12;          // 0x0C,     //!< WDL will set device in standard search mode
                case "WP2P Point to Point Analog":
                    return 13;                 // 0x0D,     //!< WP2P V2 Analog, 9 or 20mW, low power
                case "WP2P Rifle Range":
                    return 14;
                case "RA2 Rifle Range":
                    return 15;
                case "WP2P Star":
                    return 16;
                case "WP2P as Valve Controller":
                    return 17;
            }
            return invalid;
        }

        /// <summary>
        /// Save the properties to a predefined location on disk. The device also requires this method.
        /// </summary>
        /// <param name="saveFile"></param>
        public void SaveToDisk(IniFile saveFile)
        {
            // Save any of the information back to the disk
            saveFile.IniWriteValue(Category, "OperatingMode", OperatingModeCode());
            // The power level is saved as its display string, e.g. "25mW".
            saveFile.IniWriteValue(Category, "PowerLevel", _sheetProperties.PowerLevel);
            saveFile.IniWriteValue(Category, "DataRate", _sheetProperties.DataRate.ToString());
            saveFile.IniWriteValue(Category, "RadioCode", _sheetProperties.RadioCode);
            // Saved as text; LoadFromDisk reads it back with IniReadInt.
            saveFile.IniWriteValue(Category, "ChannelNumber", _sheetProperties.ChannelNumber.ToString());
            saveFile.IniWriteValue(Category, "OperatingFlags", _sheetProperties.OperatingFlags.ToString());
        }

        /// <summary>
        /// Load the data into the from the saved information
        /// </summary>
        /// <param name="loadFile"></param>
        public void LoadFromDisk(IniFile loadFile)
        {
            // Note of caution: when using enumerators if the value doesn't exist in the list then 0 is returned.
            // IniReadString returns "" instead of null if key no exist.

            string defaultOperatingModeDesc = GetDefaultOperatingMode();

            // Get the mode description
            string operatingModeDesc = GetEOperatingModeDesc(loadFile.IniReadValue(Category, "OperatingMode", ""));

            // If it's still blank then use the default value
            if (string.IsNullOrEmpty(operatingModeDesc))
                operatingModeDesc = defaultOperatingModeDesc;

            // Falls back to the device default when the key is missing or names an unknown mode.
            // "MODE_SAC_Q50" resolves to a description that no mode list offers.
            _sheetProperties.OperatingMode2 = operatingModeDesc;

            // Update the grid
            pgSettings.RefreshProperties();


            // The power level is read back as its display string, e.g. "25mW".
            _sheetProperties.PowerLevel = loadFile.IniReadValue(Category, "PowerLevel", _sheetProperties.PowerLevel);
            _sheetProperties.DataRate = loadFile.IniReadEnum<HopeRF_V3_PacketHandler.eDataRate>(Category, "DataRate", sheetHopeRFV3Properties.DEF_BAUD);
            _sheetProperties.RadioCode = loadFile.IniReadValue(Category, "RadioCode", sheetHopeRFV3Properties.DEF_RADIOCODE);       

            // The loaded channel is not checked against GetChannelList; a stored value that is not
            // allowed is kept as-is.
            int channum = loadFile.IniReadInt(Category, "ChannelNumber", sheetHopeRFV3Properties.DEF_CHANNUM);
            _sheetProperties.ChannelNumber = channum.ToString();

            // OperatingTestMode is neither saved nor loaded and keeps its current value.
            _sheetProperties.OperatingFlags = loadFile.IniReadInt(Category, "OperatingFlags", 0);

            pgSettings.Refresh();
        }

        /// <summary>
        /// Returns the Operating mode Description based on the machine value
        /// </summary>
        /// <param name="eOperatingMode"></param>
        /// <returns></returns>
        private string GetEOperatingModeDesc(string eOperatingMode)
        {
            string modeDescription = "";

            // Matching is case-insensitive because the key is upper-cased first. Every case label
            // must be written in upper case to match.
            switch (eOperatingMode.ToUpper())
            {
                case "MODE_Q48_MPM":
                    modeDescription = "Q48 Multi Point Controller";
                    break;
                case "MODE_RA2_STD":
                    modeDescription = "RA2 as a standard key fob";
                    break;
                case "MODE_WP2P_P2P":
                    modeDescription = "WP2P Standard";
                    break;
                case "MODE_WP2P_ANL":
                    modeDescription = "WP2P Point to Point Analog";
                    break;
                case "MODE_WP2P_GATE":
                    modeDescription = "W2P2 with RA2 as a Gate Controller";
                    break;
                case "MODE_WP2P_MPS":
                    modeDescription = "WP2P as a Multi Point Slave";
                    break;
                case "MODE_WP2P_RPTR":
                    modeDescription = "WP2P Low Power Repeater";
                    break;
                case "MODE_Q48_P2P":
                    modeDescription = "Q48 point to point system";
                    break;
                case "MODE_QDR_STD":
                    modeDescription = "QDR in standard operating mode";
                    break;
                case "MODE_QDR_RPT":
                    modeDescription = "QDR in repeater mode";
                    break;
                case "MODE_SAC_STD":
                    modeDescription = "SAC standard security access controller";
                    break;
                case "MODE_EP3_WDL":
                    modeDescription = "EP3 as a WDL Data bucket";
                    break;
                case "MODE_WDL_STD":
                    modeDescription = "WDL standard wireless data logger";
                    break;
                case "MODE_WP2P_RFL":
                    modeDescription = "WP2P Rifle Range";
                    break;

                case "MODE_RA2_RFL":
                    modeDescription = "RA2 Rifle Range";
                    break;

                case "MODE_RA2_STAR":
                    modeDescription = "WP2P Star";
                    break;

                case "MODE_WP2P_WVC":
                    modeDescription = "WP2P as Valve Controller";
                    break;

                // The only file name with no counterpart in OperatingModeCode, so it can appear
                // only in files not written by this sheet.
                case "MODE_SAC_Q50":        // This is an actual device not an operating mode on the existing device
                    modeDescription = "SAC-Q50 in standard operating mode";
                    break;
            }
            return modeDescription;
        }
        #endregion

    }
}
