using System.Linq;
using System.Windows.Forms;

using Comms.Base;
using VellaZa.Controls;
using Workbench.Base;
using Workbench.HandlerBase;

using Comms.HopeRFV3Base;

namespace Workbench.WirelessP2P_Analog
{
    /// <summary>
    /// Device handler for the wireless point-to-point analogue unit; it owns the sheets and counts
    /// outstanding replies so the parent is told once a load or save has fully finished.
    /// </summary>
    public class guiWP2P_Analog : DeviceHandlerBase
    {
        private sheetOverview _sheetOverview;
        private sheetHopeRF_V3 _sheetHopeRFV3;
        private sheetPrinting _sheetPrinting;
        private sheetARMCortexProgram _sheetProgram;

        // Number of asynchronous packets we are waiting on replies for
        private int _outstandingPacketReplies;

        // Used to determine if we're performing a load or a save
        private bool _fLoading;

        #region Abstract Functions

        // Friendly name of the device
        public override string DeviceName { get { return @"Wireless Point to Point Analog"; } }
        public override string DeviceShortName { get { return @"WPPANL"; } }
        public override string DeviceMenuName { get { return @"Wireless Point to Point &Analog"; } }
        public override string ProductId { get { return @"0x0028"; } }

        // Return the firmware's default operating mode
        public override int GetDefaultOperatingMode() { return (int)HopeRF_V3_PacketHandler.eOperatingMode.MODE_WP2P_ANL; }

        #endregion
        // Returns the firmware version as the overview sheet knows it
        public override string FirmwareVersion { get { return _sheetOverview.FirmwareVersion; } }

        #region Constructor

        /// <summary>
        /// The packet handler must exist before the sheets are built, because each sheet is given
        /// it in its constructor.
        /// </summary>
        public guiWP2P_Analog(frmMain parent) 
        { 
            _parent = parent;

            _packetHandler = new HopeRF_V3_PacketHandler();

            _packetHandler.USBDisconnected += new USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            _packetHandler.PacketReplyFailure += new PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);

            // Initialise Sheets
            _sheetOverview = new sheetOverview(this, (HopeRF_V3_PacketHandler)_packetHandler);
            // This sheet and the overview sheet need the HopeRF V3 handler type, so the base
            // handler is cast for them.
            _sheetHopeRFV3 = new sheetHopeRF_V3(this, (HopeRF_V3_PacketHandler)_packetHandler, true);
            _sheetPrinting = new sheetPrinting(this);
            // The two strings are passed to the programming sheet unchanged; their meaning is
            // defined there.
            _sheetProgram = new sheetARMCortexProgram(this, _packetHandler, 12.0f, FlashMagicARMCortexNET.Devices.EFM32_WG850, new string[] { @"71569451", @"624955435" });
        }
        #endregion

        #region Event Handlers

        // Called by the packet handler when there is a packet reply fault
        private void _packetHandler_PacketReplyFailure(string Reason)
        {
            // Mark 1 pending response as complete
            if (_outstandingPacketReplies > 0)
                PacketReceived();
        }

        /// <summary>
        /// Losing USB takes the whole application offline instead of leaving a half-open session.
        /// </summary>
        private void _packetHandler_USBDisconnected()
        {
            _parent.MakeOffline(true);
        }

        #endregion

        #region Init, Load, Save, Unload Methods

        // Init: Set up treeview
        public override void Initialise()
        {
            // Nodes are added between InitTreeView and EndInitTreeView; the order below is the
            // order shown in the tree.
            _parent.InitTreeView();

            // Page 1: OVERVIEW
            TreeNode root = _parent.AddTreeNode(@"Categories", _sheetOverview, 0, null);
            _parent.AddTreeNode(@"Overview", _sheetOverview, 5, root);
            _parent.AddTreeNode(@"Wireless", _sheetHopeRFV3, 27, root);
            _parent.AddTreeNode(@"Label Printing", _sheetPrinting, 13, root);
            _parent.AddTreeNode(@"Firmware Upgrade", _sheetProgram, 14, root);

            _parent.EndInitTreeView();
        }

        // ConnectToDevice: Open the port to the device
        public override bool ConnectToDevice(string port) { return _packetHandler.OpenPort(port); }

        // LoadRTUData: Initialise all sheets with page load data
        public override void LoadFromDevice()
        {
            _fLoading = true;
            // The count is reset first so replies left over from an earlier load or save are not
            // carried into this one.
            _outstandingPacketReplies = 0;
            // Each sheet returns how many replies it expects, and PacketReceived counts that total
            // down to zero.
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetHopeRFV3.LoadRTUData();
        }

        // SaveRTUData: Save all sheets and save to RTU
        public override void SaveToDevice()
        {
            _fLoading = false;
            _outstandingPacketReplies = 0;
            _outstandingPacketReplies += _sheetOverview.SaveRTUData();
            // The reload below is not added to the count, so its replies can arrive after the save
            // is reported complete.
            _outstandingPacketReplies += _sheetHopeRFV3.SaveRTUData();

            // Reload sheet to refresh with correctly set radio state
            _sheetHopeRFV3.LoadRTUData();
        }

        // DisconnectFromDevice: Disconnect gracefully from the device
        public override void DisconnectFromDevice()
        {
            // Perform common disconnection operations
            base.DisconnectFromDevice();

            // In addition to base operations, clear MAC address
            if (_sheetOverview != null)
            {
                // Cleared after the base disconnect so a later print or label read does not pick
                // up the previous unit's MAC address.
                _sheetOverview.ClearMACAddress();
                ForceGridRefresh();
            }

            // And clear printing settings
            if (_sheetPrinting != null)
                _sheetPrinting.Initialise();
        }

        #endregion

        // Used to do a two-way synchronous call
        public override void PacketReceived()
        {
            // No pending responses - return
            if (_outstandingPacketReplies == 0)
                return;

            // Mark 1 pending response as complete
            _outstandingPacketReplies--;

            // Last response received - finish loading up
            if (_outstandingPacketReplies == 0)
            {
                // The flag picks which parent notification fires when the count reaches zero, so
                // it must be set before any request is sent.
                if (_fLoading)
                {
                    _sheetPrinting.Initialise();
                    _sheetOverview.LoadComplete();
                    _parent.LoadComplete();
                }
                else
                {
                    _parent.SaveComplete();
                }
            }
        }

        #region Additional External Properties

        /// <summary>
        /// Returns an empty string, not null, when the overview sheet is absent.
        /// </summary>
        public string GetMacAddress()
        {
            string fRetVal = string.Empty;
            if (_sheetOverview != null)
                fRetVal = _sheetOverview.MACAddress;
            return fRetVal;
        }

        public string GetRadioCode()
        {
            string fRetVal = string.Empty;
            if (_sheetHopeRFV3 != null)
                fRetVal = _sheetHopeRFV3.RadioCode;
            return fRetVal;
        }   

        /// <summary>
        /// Formats the channel with a leading hash, for example channel 3 gives "#3"; empty when
        /// the sheet is absent.
        /// </summary>
        public string GetRadioChannel()
        {
            string fRetVal = string.Empty;
            if (_sheetHopeRFV3 != null)
                fRetVal = "#" + _sheetHopeRFV3.RadioChannel.ToString();
            return fRetVal;
        }  

        #endregion

        #region Job Save/Load Methods

        /// <summary>
        /// Only the wireless sheet's settings are written to a job file; the other sheets are not
        /// persisted.
        /// </summary>
        public override void SaveToDisk(IniFile saveFile)
        {
            _sheetHopeRFV3.SaveToDisk(saveFile);
        }

        public override void LoadFromDisk(IniFile loadFile)
        {
            _sheetHopeRFV3.LoadFromDisk(loadFile);
        }

        #endregion
    }
}
