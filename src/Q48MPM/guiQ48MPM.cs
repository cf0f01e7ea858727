/*
 * Runs the multi point controller in the workbench: it creates one packet handler, hands it to
 * each settings sheet, and lists those sheets in the main form's tree. Loads from and saves to the
 * device run as a countdown. Each sheet reports how many packets it sent, every reply or reply
 * failure takes one off, and reaching zero raises load-complete or save-complete on the form. Disk
 * files are read and written by asking the overview, I/O mapping and wireless sheets in turn.
 */
using Workbench.Base;
using System.Windows.Forms;
using Comms.Base;
using Comms.Q48MPM;
using VellaZa.Controls;
using FlashMagicARMCortexNET;

namespace Workbench.Q48MPM
{
    public class guiQ48MPM : DeviceHandlerBase
    {
        #region Private Variables

        /// <summary>
        /// All sheets share the single packet handler created in the constructor, so their requests
        /// and replies pass over one port.
        /// </summary>
        private sheetOverview _sheetOverview;
        private Comms.HopeRFV3Base.sheetHopeRF_V3 _sheetHopeRFV3;
        private sheetIOMapping _sheetIOMapping;
        private sheetPrinting _sheetPrinting;
        private Workbench.HandlerBase.sheetARMProgram _sheetProgram;
        /// <summary>
        /// The number of replies still expected by the current load or save. Zero means no
        /// operation is in progress.
        /// </summary>
        private int _outstandingPacketReplies;
        /// <summary>
        /// Tells PacketReceived which completion to raise once the count reaches zero.
        /// </summary>
        private bool _fLoading = false;
        #endregion

        #region Public Overids

#region Device Info
        public override string DeviceName
        {
            get { return "Multi Point Controller"; }
        }

        public override string DeviceShortName
        {
            get { return "MPC"; }
        }

        public override string DeviceMenuName
        {
            get { return "Multi &Point Controller"; }
        }

        public override string ProductId
        {
            get { return "0x0015"; }
        }

        public override int GetDefaultOperatingMode()
        {
            return 6;
        }

        public override string FirmwareVersion
        {
            // The overview sheet supplies the version, so it reflects whatever that sheet last
            // read.
            get { return _sheetOverview.FirmwareVersion; }
        }
#endregion
        #endregion

        #region Construction
        public guiQ48MPM(frmMain parent)
        {
            _parent = parent;
            // Create Package Handler for controller
            _packetHandler = new Q48MPMPacketHandler();
            // A USB disconnect and a failed reply are both routed back into this handler, so the
            // form and the countdown stay in step with the link.
            _packetHandler.USBDisconnected += new USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            _packetHandler.PacketReplyFailure += new PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);

            // Create new worksheet handler, pass relevant data
            _sheetOverview = new sheetOverview(this, (Q48MPMPacketHandler)_packetHandler);
            // The same handler object is cast to the wireless sheet's handler type, which works
            // only if Q48MPMPacketHandler is a HopeRF_V3_PacketHandler; otherwise the constructor
            // throws InvalidCastException.
            _sheetHopeRFV3 = new Comms.HopeRFV3Base.sheetHopeRF_V3(this, (Comms.HopeRFV3Base.HopeRF_V3_PacketHandler)_packetHandler, false);
            _sheetIOMapping = new sheetIOMapping(this, (Q48MPMPacketHandler)_packetHandler);
            _sheetPrinting = new sheetPrinting(this);
            _sheetProgram = new Workbench.HandlerBase.sheetARMProgram(this, _packetHandler, 10,
                FlashMagicARMNET.Devices.LPC1758, new string[] { "33685267" });
        }
        #endregion

        #region Packet Notifications
        /// <summary>
        /// A failed reply counts as a received one, so a load or save still reaches zero and
        /// completes instead of waiting forever. The reason text is not used.
        /// </summary>
        void _packetHandler_PacketReplyFailure(string Reason)
        {
            if (_outstandingPacketReplies > 0)
                PacketReceived();
        }

        void _packetHandler_USBDisconnected()
        {
            // The unexpected disconnect is passed to the form, which takes the workbench offline.
            _parent.MakeOffline(true); // notify form of unexpected disconnection
        }
        #endregion

        #region Public Override functions
        public override void Initialise()
        {
            _parent.InitTreeView();

            // The root "Categories" node also opens the overview sheet, and every sheet below is
            // added as its child.
            TreeNode parentNode = _parent.AddTreeNode("Categories", _sheetOverview, 0, null);

            _parent.AddTreeNode("Overview", _sheetOverview, 3, parentNode);
            _parent.AddTreeNode("Wireless", _sheetHopeRFV3, 27, parentNode);
            _parent.AddTreeNode("I/O Link Editor", _sheetIOMapping, 25, parentNode);
            // Label printing is only offered when Program.IsVellaZa() is true.
            if (Program.IsVellaZa())
            {
                _parent.AddTreeNode("Label Printing", _sheetPrinting, 13, parentNode);
            }
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, parentNode);
        
            _parent.EndInitTreeView();
        }

        /// <summary>
        /// Open communication channel to hardware device.
        /// </summary>
        public override bool ConnectToDevice(string port)
        {
            return _packetHandler.OpenPort(port);
        }

        /// <summary>
        /// Request all settings from device.
        /// </summary>
        public override void LoadFromDevice()
        {
            // The flag is set before any request goes out, so a reply that brings the count to
            // zero already sees it is a load.
            _fLoading = true;
            // Resetting first discards any count left over from an unfinished operation.
            _outstandingPacketReplies = 0;

            // Each LoadRTUData returns how many packets it sent. For example, 4 + 2 + 3 gives 9,
            // and the ninth reply raises LoadComplete. If every sheet returns 0, the count stays
            // at zero and PacketReceived never raises a completion.
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetIOMapping.LoadRTUData();
            _outstandingPacketReplies += _sheetHopeRFV3.LoadRTUData();
        }

        /// <summary>
        /// Save current settings to device.
        /// </summary>
        public override void SaveToDevice()
        {
            // Marks the countdown as a save, so reaching zero raises SaveComplete instead of the
            // load steps.
            _fLoading = false;
            _outstandingPacketReplies = 0;

            // Only the save packets are counted toward SaveComplete.
            _outstandingPacketReplies += _sheetOverview.SaveRTUData();
            _outstandingPacketReplies += _sheetIOMapping.SaveRTUData();
            _outstandingPacketReplies += _sheetHopeRFV3.SaveRTUData();

            // These read-backs are not added to the count. Once it is zero, their replies fall
            // through the guard in PacketReceived.
            _sheetOverview.LoadRTUData();
            _sheetIOMapping.LoadRTUData();
            _sheetHopeRFV3.LoadRTUData();
        }

        /// <summary>
        /// Close communication channel, clean-up sheets.
        /// </summary>
        public override void DisconnectFromDevice()
        {
            base.DisconnectFromDevice();// close comms
        }

        public override void PacketReceived()
        {
            // Replies that come when no load or save is counting are ignored, so the count never
            // goes below zero.
            if (_outstandingPacketReplies == 0) return; // not in load or save

            _outstandingPacketReplies--;

            // On a load, the overview sheet finishes first and the printing sheet is initialised
            // next, so both are ready before the form is told loading is done.
            if (_outstandingPacketReplies == 0)
            {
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
        /// Adds the replies that a reply asks for (the link reads after the link count) to the load
        /// or save still in progress; once it has completed they are not counted.
        /// </summary>
        public void AddOutstandingReplies(int count)
        {
            // Adding when the count is zero would start a countdown no operation is waiting on,
            // and a completion would then be raised for nothing.
            if (_outstandingPacketReplies > 0)
                _outstandingPacketReplies += count;
        }

        public string GetMacAddress()
        {
            // Returns an empty string when the overview sheet does not exist.
            string strMac = string.Empty;
            if (_sheetOverview != null)
                strMac = _sheetOverview.MACAddress;
            return strMac;
        }

        public string GetRadioCode()
        {
            string strRadio = string.Empty;
            if (_sheetHopeRFV3 != null)
                strRadio = _sheetHopeRFV3.RadioCode;
            return strRadio;
        }
        

        public int GetSlaveCount()
        {
            // With no overview sheet there is nothing to ask, so a fixed count of 3 is returned.
            if (_sheetOverview != null)
                return _sheetOverview.GetSlaveCount();
            else
                return (int)3;
        }

        public int GetCommsFailOutput()
        {
            // Returns 0 when the overview sheet is missing.
            if (_sheetOverview != null)
                return _sheetOverview.GetCommsFailOutput();
            else
                return 0;
        }
        #endregion

        #region Public Methods
        public override void SaveToDisk(IniFile saveFile)
        {
            // Each sheet writes its own settings into the same IniFile. The printing and firmware
            // sheets are not saved.
            _sheetOverview.SaveToDisk(saveFile);
            _sheetIOMapping.SaveToDisk(saveFile);
            _sheetHopeRFV3.SaveToDisk(saveFile);
        }

        public override void LoadFromDisk(IniFile loadFile)
        {
            // Sheets are read in the same order they are written by SaveToDisk.
            _sheetOverview.LoadFromDisk(loadFile);
            _sheetIOMapping.LoadFromDisk(loadFile);
            _sheetHopeRFV3.LoadFromDisk(loadFile);
        }
        #endregion 
    }
}
