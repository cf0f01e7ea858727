/*
 * Represents a wireless data logger device to the main form. It names the device, creates its
 * packet handler and its overview, label printing and firmware sheets, and registers those sheets
 * in the form's tree. Loading and saving are tracked by _outstandingPacketReplies: each request
 * adds to it and each PacketReceived call removes one. When the count reaches zero, _fLoading
 * decides whether the form is told that a load or a save finished. Reply failures and USB
 * disconnects from the packet handler feed back into this counter and into the form's offline
 * state.
 */
using System;
using System.Collections.Generic;
using Comms.XL4;
using VellaZa.Controls;

namespace Workbench.WirelessDataLogger
{
    public class guiWDL : Workbench.Base.DeviceHandlerBase
    {
        private sheetOverview _sheetOverview;
        private sheetPrinting _sheetPrinting;
        private Workbench.HandlerBase.sheetARMCortexProgram _sheetProgram;

        public override string DeviceName
        {
            get { return "Wireless Data Logger"; }
        }

        public override string DeviceShortName
        {
            get { return "WDL"; }
        }

        public override string DeviceMenuName
        {
            get { return "Wireless &Data Logger"; }
        }

        public override string ProductId
        {
            get { return "0x0013"; }
        }

        public guiWDL(frmMain parent)
        {
            _parent = parent;
            _packetHandler = new Comms.WirelessDataLogger.WDLPacketHandler();
            _packetHandler.USBDisconnected += new Comms.Base.USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            _packetHandler.PacketReplyFailure += new Comms.Base.PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);
            _sheetOverview = new sheetOverview(this, (Comms.WirelessDataLogger.WDLPacketHandler)_packetHandler);
            _sheetPrinting = new sheetPrinting(this);
            // The accepted bootstrap version strings are passed to the firmware programming sheet
            // along with its other settings; that sheet is created last and shares the same packet
            // handler.
            System.Collections.Generic.List<string> bootstrapVersions = new System.Collections.Generic.List<string>();
            bootstrapVersions.Add("71569451");
            bootstrapVersions.Add("624955435");
            _sheetProgram = new Workbench.HandlerBase.sheetARMCortexProgram(this, _packetHandler, 12, (FlashMagicARMCortexNET.Devices)4007, bootstrapVersions.ToArray());
            
        }
        
        /// <summary>
        /// A failed reply still counts as a reply, so a load or save in progress can finish and
        /// notify the form instead of waiting indefinitely. With nothing outstanding, the failure
        /// is ignored.
        /// </summary>
        void _packetHandler_PacketReplyFailure(string Reason)
        {
            if (_outstandingPacketReplies > 0)
            {
                this.PacketReceived();
            }
        }

        void _packetHandler_USBDisconnected()
        {
            _parent.MakeOffline(true);
        }

        public override void Initialise()
        {
            // Tree nodes are added between InitTreeView and EndInitTreeView. The three child nodes
            // hang under the "Categories" node, which itself also opens the overview sheet.
            _parent.InitTreeView();

            System.Windows.Forms.TreeNode driverNode = _parent.AddTreeNode("Categories", _sheetOverview, 0, null);
            _parent.AddTreeNode("Overview", _sheetOverview, 5, driverNode);
            _parent.AddTreeNode("Label Printing", _sheetPrinting, 13, driverNode);
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, driverNode);

            _parent.EndInitTreeView();
        }

        public override bool ConnectToDevice(string port)
        {
            return _packetHandler.OpenPort(port);
        }

        public override void LoadFromDevice()
        {
            // The counter is reset before the request so that a leftover count from an earlier
            // operation cannot delay completion; the sheet's return value says how many replies to
            // wait for.
            _fLoading = true;
            _outstandingPacketReplies = 0;

            //Load the setup configuration information
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
        }

        public override void SaveToDevice()
        {
            _fLoading = false;
            _outstandingPacketReplies = 0;
            _outstandingPacketReplies += _sheetOverview.SaveRTUData();
            // The read sent after saving is not added to the counter, so SaveComplete can fire on
            // the save replies alone. Later replies arriving with the counter at zero are dropped
            // by the early return in PacketReceived.
            _sheetOverview.LoadRTUData();
        }

        public override void DisconnectFromDevice()
        {
            base.DisconnectFromDevice();
        }

        private int _outstandingPacketReplies = 0;
        private bool _fLoading = false;

        public override void PacketReceived()
        {
            // Keeps the counter from going below zero when a reply or failure arrives with nothing
            // outstanding.
            if (0 == _outstandingPacketReplies)
                return;
            _outstandingPacketReplies--;
            if (0 == _outstandingPacketReplies)
            {
                // On a completed load, the overview sheet finishes and the printing sheet
                // initialises from the new data before the form is notified.
                if (_fLoading)
                {
                    _sheetOverview.LoadComplete();
                    _sheetPrinting.Initialise();
                    _parent.LoadComplete();
                }
                else
                {
                    _parent.SaveComplete();
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the overview sheet is null; otherwise it returns whatever
        /// MACAddress the sheet currently holds. GetRadioCode works the same way.
        /// </summary>
        public string GetMacAddress()
        {
            string val = String.Empty;

            if (_sheetOverview != null)
            {
                val = _sheetOverview.MACAddress;
            }

            return val;
        }

        public string GetRadioCode()
        {
            string val = String.Empty;

            if (_sheetOverview != null)
            {
                val = _sheetOverview.RadioCode;
            }

            return val;
        }

        public override void SaveToDisk(IniFile saveFile)
        {
            
        }

        public override void LoadFromDisk(IniFile loadFile)
        {
            
        }
    }
}
