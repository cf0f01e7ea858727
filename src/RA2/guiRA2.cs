using System;
using Workbench.Base;
using Workbench.HandlerBase;

namespace Workbench.RA2
{
    /// <summary>
    /// This class handles the main user interface elements for this device.
    /// It creates the comms handler and property sheets to handle specific
    /// device functionality.
    /// </summary>
    public class guiRA2 : DeviceHandlerBase
    {
        sheetOverview _sheetOverview;
        sheetSettings _sheetSettings;
        sheetPrinting _sheetPrinting;
        sheetARMCortexProgram _sheetProgram;

        /// <summary>
        /// Replies still awaited for the current load or save; _fLoading decides whether reaching
        /// zero reports LoadComplete or SaveComplete.
        /// </summary>
        int _outstandingPacketReplies;
        bool _fLoading;

        public override string DeviceName
        {
            get { return "Radio Access Controller"; }
        }

        public override string DeviceShortName
        {
            get { return "RA2"; }
        }

        public override string DeviceMenuName
        {
            get { return "Radio Access Controller"; }
        }

        public override string ProductId
        {
            get { return "0x0012"; }
        }

        public guiRA2(frmMain parent)
        {
            _parent = parent;
            _packetHandler = new Comms.RA2.RA2PacketHandler();

            _packetHandler.USBDisconnected += new Comms.Base.USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            _packetHandler.PacketReplyFailure += new Comms.Base.PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);

            _sheetOverview = new sheetOverview(this, (Comms.RA2.RA2PacketHandler)_packetHandler);
            _sheetSettings = new sheetSettings(this, (Comms.RA2.RA2PacketHandler)_packetHandler);
            _sheetPrinting = new sheetPrinting(this);

            _sheetProgram = new sheetARMCortexProgram(this, _packetHandler, 12.0, FlashMagicARMCortexNET.Devices.LPC1765,
                                    new string[] { "71569451", "624955435" });
        } // Constructor

        private void _packetHandler_PacketReplyFailure(string Reason)
        {
            //  The Setting Label Printing uses the 125 code search style which 
            //  does searching for the code directly - it does not reply to the
            //  PacketReceived. The following is required to ensure that the sheet
            //  is selectable after a packet reply failure - as normal packet
            //  handling (and LoadComplete) will not get called.

            if (_outstandingPacketReplies > 0)
            {
                // Each failure uses up one outstanding reply, so a load with a failed packet still
                // reaches zero and completes.
                PacketReceived();
            }
        }

        private void _packetHandler_USBDisconnected()
        {
            // A USB disconnect takes the whole device offline, not just this handler.
            _parent.MakeOffline(true);
        }

        /// <summary>
        /// Called by parent - if sets up page selection buttons and property sheets
        /// </summary>
        public override void Initialise()
        {
            _parent.InitTreeView();
            // The root node also shows the overview sheet, so selecting "Categories" is never
            // blank.
            System.Windows.Forms.TreeNode node = _parent.AddTreeNode("Categories", _sheetOverview, ImageIndexes.ImageFolderClosed);
            _parent.AddTreeNode("Overview", _sheetOverview, ImageIndexes.ImageOverview, node);
            _parent.AddTreeNode("Settings", _sheetSettings, ImageIndexes.ImageSettings, node);
            _parent.AddTreeNode("Label Printing", _sheetPrinting, ImageIndexes.ImagePrinting, node);
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, ImageIndexes.ImageProgram, node);
            _parent.EndInitTreeView();
        }

        /// <summary>
        /// Called by parent
        /// Opens comms with connected device
        /// </summary>
        /// <param name="port">Port to open</param>
        public override bool ConnectToDevice(string port)
        {
            return _packetHandler.OpenPort(port);
        }

        /// <summary>
        /// Loads data from the connected device
        /// Called by parent
        /// </summary>
        public override void LoadFromDevice()
        {
            // Set before any request goes out, so replies that arrive are reported as a load.
            _fLoading = true;
            _outstandingPacketReplies = 0;
            // Each sheet returns how many replies its requests will produce. Label printing and
            // firmware upgrade add nothing here.
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetSettings.LoadRTUData();
        } // LoadFromDevice

        /// <summary>
        /// Saves data to the connected device, then reloads current settings
        /// Called by parent (override)
        /// </summary>
        public override void SaveToDevice()
        {
            // The reload replies are counted with the save, so completion is reported as a save
            // only after the settings have been read back.
            _fLoading = false;
            
            _outstandingPacketReplies = 0;
            // Only the settings sheet is written; overview values are not saved or reloaded here.
            _outstandingPacketReplies += _sheetSettings.SaveRTUData();
            _outstandingPacketReplies += _sheetSettings.LoadRTUData();
        } // SaveToDevice

        public override void DisconnectFromDevice()
        {
            // The base disconnect runs before the sheets are cleared.
            base.DisconnectFromDevice();

            // Clear RTU information
            if (_sheetOverview != null)
            {
                _sheetOverview.MACAddress = "??????";
                ForceGridRefresh();
            }

            if (_sheetPrinting != null)
            {
                _sheetPrinting.Initialise();        // Need to clear previous codes info
            }
        } // DisconnectFromDevice

        /// <summary>
        /// Called when a reply packet is received
        /// This displays the device as online when all packets are received
        /// </summary>
        public override void PacketReceived()
        {
            // Replies that arrive when nothing is outstanding are ignored, so the count never goes
            // below zero.
            if (_outstandingPacketReplies == 0)
            {
                return;
            }

            _outstandingPacketReplies--;
            if (_outstandingPacketReplies == 0)
            {
                if (_fLoading == true)
                {
                    // The printing sheet is reinitialised only once every load reply is in, and
                    // never after a save.
                    _sheetPrinting.Initialise();
                    _parent.LoadComplete();
                }
                else
                {
                    _parent.SaveComplete();
                }
            }
        } // PacketReceived

        /// <summary>
        /// Accessor for sheetOverview MAC Address value
        /// </summary>
        public string GetMacAddress()
        {
            // Returns an empty string if the sheet has not been created.
            string macAddress = String.Empty;

            // Take settings from sheet
            if (_sheetOverview != null)
            {
                macAddress = _sheetOverview.MACAddress;
            }

            return macAddress;
        } // GetMacAddress

        /// <summary>
        /// Accessor for sheetSettings Radio Code value
        /// </summary>
        public string GetRadioCode()
        {
            string radioCode = String.Empty;

            // Take settings from sheet
            if (_sheetSettings != null)
            {
                radioCode = _sheetSettings.RadioCode;
            }

            return radioCode;
        } // GetRadioCode

        /// <summary>
        /// Accessor for sheetSettings Radio Key value
        /// </summary>
        public string GetRadioKey()
        {
            string radioKey = String.Empty;

            // Take settings from sheet
            if (_sheetSettings != null)
            {
                radioKey = _sheetSettings.RadioKey;
            }

            return radioKey;
        } // GetRadioKey

        public override void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            // Only the settings sheet takes part in settings files.
            _sheetSettings.SaveToDisk(saveFile);
        }

        public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            _sheetSettings.LoadFromDisk(loadFile);
        }
    } // Class guiRA2
}
