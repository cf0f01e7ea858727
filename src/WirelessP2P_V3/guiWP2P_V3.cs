/*
 * Device handler for a wireless point-to-point unit. It creates one packet handler and passes it
 * to the overview, wireless and programming sheets, then lists those sheets and a label-printing
 * sheet in the parent's tree. Loading and saving ask the overview and wireless sheets to send
 * their packets and add up how many replies each one expects. PacketReceived counts that total
 * down and reports completion to the parent when it reaches zero. A failed reply is counted like a
 * received one, so the countdown still finishes. The printing sheet reads the radio code and
 * channel back through GetRadioCode and GetRadioChannel whenever it is reset.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using FlashMagicARMCortexNET;
using Comms.Base;
using Workbench.Base;

namespace Workbench.WirelessP2P_V3
{
    public class guiWP2P_V3 : DeviceHandlerBase
    {
        #region Member Variables
        private sheetOverview       _sheetOverview;
        private Comms.HopeRFV3Base.sheetHopeRF_V3 _sheetHopeRFV3;
        private sheetPrinting       _sheetPrinting;
        private Workbench.HandlerBase.sheetARMCortexProgram _sheetProgram;
        /// <summary>
        /// Replies still expected from the latest load or save. It is reset and refilled by
        /// LoadFromDevice and SaveToDevice, and PacketReceived counts it down.
        /// </summary>
        private int                 _outstandingPacketReplies;

        /// <summary>
        /// Decides which completion call fires when the reply count reaches zero: true reports a
        /// load to the parent, false reports a save.
        /// </summary>
        bool                        _fLoading;
        #endregion

        #region Properties
        /// <summary>
        /// The device name, no dots or funny characters
        /// </summary>
        override public string DeviceName
        {
            get
            {
                return "Wireless Point to Point V3";
            }
        }

        override public string DeviceShortName
        {
            get
            {
                return ("WPPV3");
            }
        }

        override public string DeviceMenuName
        {
            get
            {
                return ("&Wireless Point to Point V3");
            }
        }

        override public string ProductId
        {
            // Product ID must be a 16 bit hex word.
            get
            {
                return ("0x0020");
            }
        }

        override public string FirmwareVersion
        {
            get
            {
                // Delegates to the overview sheet, so the value reflects whatever that sheet last
                // read from the device.
                return _sheetOverview.FirmwareVersion;
            }
        }
        #endregion
        
        #region Initialism

        /// <summary>
        /// Constructor
        /// </summary>
        public guiWP2P_V3(frmMain parent) 
        {
            _parent = parent;

            // The handler must exist before the sheets below are built, because each of them
            // receives it in its constructor.
            _packetHandler = new Comms.HopeRFV3Base.HopeRF_V3_PacketHandler();
            _packetHandler.USBDisconnected      += _packetHandler_USBDisconnected;
            _packetHandler.PacketReplyFailure   += _packetHandler_PacketReplyFailure;
            
            // The overview and wireless sheets need the HopeRF-specific handler type, so the base
            // field is cast for them; the programming sheet takes the base type.
            _sheetOverview      = new sheetOverview(this, (Comms.HopeRFV3Base.HopeRF_V3_PacketHandler)_packetHandler);
            _sheetHopeRFV3      = new Comms.HopeRFV3Base.sheetHopeRF_V3(this, (Comms.HopeRFV3Base.HopeRF_V3_PacketHandler)_packetHandler, true);
            _sheetPrinting      = new sheetPrinting(this);
            _sheetProgram       = new Workbench.HandlerBase.sheetARMCortexProgram(this, _packetHandler, 12, Devices.LPC1113FBD48_301,
                                        new String[] { "71569451", "624955435" });
        }

        void _packetHandler_PacketReplyFailure(string Reason)
        {
            // A failed reply is treated as a reply so the outstanding count still reaches zero and
            // the load or save completion still fires. The guard skips this when nothing is
            // pending.
            if (_outstandingPacketReplies > 0)
            {
                PacketReceived();
            }
        }

        void _packetHandler_USBDisconnected()
        {
            _parent.MakeOffline(true);
        }

        override public void Initialise() 
        {
            _parent.InitTreeView();
            
            // The root node is tied to the overview sheet, and the four entries below are added
            // under it.
            System.Windows.Forms.TreeNode Categories = _parent.AddTreeNode("Categories", _sheetOverview, 0, null);
            _parent.AddTreeNode("Overview"  , _sheetOverview, 5, Categories);
            _parent.AddTreeNode("Wireless"  , _sheetHopeRFV3, 27, Categories);
            _parent.AddTreeNode("Label Printing", _sheetPrinting, 13, Categories);
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, Categories);
            
            _parent.EndInitTreeView();
        }

        
        #endregion

        #region Device Communications

        override public bool ConnectToDevice(string port)
        {
            return _packetHandler.OpenPort(port);
        }

        override public void LoadFromDevice()
        {
            _fLoading = true;

            // The reset must come before the sums, so counts left over from an earlier load or
            // save are dropped. Example: if the sheets report 3 and 2 packets, the total is 5, and
            // the fifth PacketReceived call triggers the load completion.
            _outstandingPacketReplies  = 0;

            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetHopeRFV3.LoadRTUData();
        }

        override public void SaveToDevice()
        {
            // Clearing the flag makes the final PacketReceived call report SaveComplete instead of
            // LoadComplete.
            _fLoading = false;

            _outstandingPacketReplies = 0;

            _outstandingPacketReplies += _sheetOverview.SaveRTUData();
            _outstandingPacketReplies += _sheetHopeRFV3.SaveRTUData();
            _sheetHopeRFV3.LoadRTUData();
        }

        override public void DisconnectFromDevice()
        {
            // The base disconnect runs first; after that the local sheets are cleared.
            base                    .DisconnectFromDevice();

            if (_sheetOverview != null)
            {
                // Clearing the MAC address and refreshing the grid removes the disconnected unit's
                // identity from the overview.
                _sheetOverview      .ClearMACAddress();
                ForceGridRefresh();
            }

            if (_sheetPrinting != null)
            {
                // Resetting the printing sheet clears both serial numbers, re-reads the radio code
                // and channel, and disables both print buttons.
                _sheetPrinting      .Initialise();
            }
        }
        #endregion

        #region Functions

        override public void PacketReceived()
        {
            // Returning early when nothing is pending keeps stray or extra replies from driving
            // the count below zero.
            if (_outstandingPacketReplies == 0)
            {
                return;
            }

            _outstandingPacketReplies--;

            if (_outstandingPacketReplies == 0)
            {
                if (_fLoading)
                {
                    // The printing sheet is reset before the completion calls, so its labels show
                    // the radio code and channel that were just loaded.
                    _sheetPrinting.    Initialise();
                    _sheetOverview.    LoadComplete();
                    _parent.LoadComplete();
                }
                else
                {
                    _parent.SaveComplete();
                }
            }
        }

        public string GetMacAddress()
        {
            string strMacRet = String.Empty;

            if (_sheetOverview != null)
            {
                // Returns an empty string while the overview sheet is null.
                strMacRet = _sheetOverview.MACAddress;
            }

            return strMacRet;
        }

        public string GetRadioCode()
        {
            string strRadioCode = String.Empty;

            if (_sheetHopeRFV3 != null)
            {
                strRadioCode = _sheetHopeRFV3.RadioCode;
            }

            return strRadioCode;
        }

        public string GetRadioChannel()
        {
            string strRadioCode = String.Empty;

            if (_sheetHopeRFV3 != null)
            {
                // The channel is prefixed with "#", so channel 5 gives "#5". The result is empty
                // while the wireless sheet is null.
                strRadioCode = "#" + _sheetHopeRFV3.RadioChannel.ToString();
            }

            return strRadioCode;
        }

        override public void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            // Only the wireless sheet's settings are written to the file, and LoadFromDisk reads
            // back only those.
            _sheetHopeRFV3.SaveToDisk(saveFile);
        }

        override public void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            _sheetHopeRFV3.LoadFromDisk(loadFile);
        }

        #endregion
    }
}
