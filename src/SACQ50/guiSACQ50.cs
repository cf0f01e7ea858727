/*
 * Drives the SAC-Q50 device page. The constructor creates one SACQ50 packet handler and hands it
 * to every sheet, and Initialise builds the navigation tree. LoadFromDevice and SaveToDevice start
 * batches of requests, and PacketReceived counts their replies down. Each sheet's LoadRTUData or
 * SaveRTUData returns the number of replies it expects, and those totals seed
 * _outstandingPacketReplies. When the count reaches zero, _fLoading decides whether the parent is
 * told a load or a save has finished. Loading from and saving to disk do nothing for this device.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using Comms.HopeRFV3Base;

namespace Workbench.SACQ50
{
    public class guiSACQ50 : Base.DeviceHandlerBase
    {
        private sheetOverview _sheetOverview;
        private sheetComms _sheetComms;
        private HandlerBase.sheetARMCortexProgram _sheetProgram;
        private sheetHopeRF_V3 _sheetHopeRFV3;

        /// <summary>
        /// Holds the replies still expected in the current batch. PacketReceived never takes it
        /// below zero.
        /// </summary>
        private int _outstandingPacketReplies = 0;
        /// <summary>
        /// True for a load batch and false for a save batch. It is read only when the count reaches
        /// zero.
        /// </summary>
        private bool _fLoading = false;

        public override string DeviceName { get { return "SAC-Q50"; } }
        public override string DeviceShortName { get { return "SACQ50"; } }
        public override string DeviceMenuName { get { return "&SAC-Q50"; } }
        public override string ProductId { get { return "0x002B"; } }

        public override int GetDefaultOperatingMode()
        {
            return 18;           // SAC-Q50 integrated type
        }

        public guiSACQ50(frmMain parent)
        {
            _parent = parent;
            _packetHandler = new Comms.SACQ50.SACQ50PacketHandler();
            _packetHandler.USBDisconnected += new Comms.Base.USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            _packetHandler.PacketReplyFailure += new Comms.Base.PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);

            // Each sheet receives the same handler instance, cast to the type that sheet expects,
            // so all of them subscribe to one event source.
            _sheetOverview = new sheetOverview(this, (Comms.SACQ50.SACQ50PacketHandler)_packetHandler);
            _sheetComms = new sheetComms(this, (Comms.SACQ50.SACQ50PacketHandler)_packetHandler);
            _sheetProgram = new HandlerBase.sheetARMCortexProgram(this, _packetHandler, 12, FlashMagicARMCortexNET.Devices.LPC1759, new string[] { "637610039" });
            _sheetHopeRFV3 = new sheetHopeRF_V3(this, (HopeRF_V3_PacketHandler)_packetHandler, false);
        }

        /// <summary>
        /// A failed reply is counted as if it had arrived, so a batch with a failure still reaches
        /// zero and completes. When nothing is outstanding, the failure is ignored.
        /// </summary>
        void _packetHandler_PacketReplyFailure(string Reason)
        {
            if (_outstandingPacketReplies > 0)
            {
                PacketReceived();
            }
        }

        void _packetHandler_USBDisconnected()
        {
            _parent.MakeOffline(true);
        }

        public override void Initialise()
        {
            _parent.InitTreeView();

            TreeNode tnParent = _parent.AddTreeNode("Categories", _sheetOverview, 0);

            // The overview sheet backs both the root node and the Overview child.
            _parent.AddTreeNode("Overview", _sheetOverview, 5, tnParent);
            _parent.AddTreeNode("Communications", _sheetComms, 24, tnParent);
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, tnParent);

            _parent.EndInitTreeView();
        }

        public override bool ConnectToDevice(string port)
        {
            return ((Comms.SACQ50.SACQ50PacketHandler)_packetHandler).OpenPort(port);
        }

        public override void LoadFromDevice()
        {
            _fLoading = true;
            // Reset before adding, so counts left over from an earlier unfinished batch do not
            // carry over.
            _outstandingPacketReplies = 0;
            
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetComms.LoadRTUData();
        }

        public override void SaveToDevice()
        {
            _fLoading = false;
            _outstandingPacketReplies = 0;

            // Only the counts returned by the save calls go into the counter.
            _outstandingPacketReplies += _sheetOverview.SaveRTUData();
            _outstandingPacketReplies += _sheetComms.SaveRTUData();

            // Update our checksum as well in case settings were modified
            _sheetOverview.LoadRTUData();
            // The counts these reads return are not added. Their replies decrement the same
            // counter as the save replies, and any that arrive once it is zero are dropped by the
            // guard in PacketReceived.
            _sheetComms.LoadRTUData();
        }

        public override void PacketReceived()
        {
            // Ignores replies that arrive when no batch is pending, such as late or extra replies.
            if (_outstandingPacketReplies == 0)
                return;
            
            _outstandingPacketReplies--;

            if (_outstandingPacketReplies == 0)
            {
                // On a load, LoadComplete runs on the overview sheet before the parent's
                // LoadComplete.
                if (_fLoading == true)
                {
                    _sheetOverview.LoadComplete();

                    _parent.LoadComplete();
                }
                else
                    _parent.SaveComplete();
            }
        }

        public override void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            
        }

        public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            
        }
    }
}
