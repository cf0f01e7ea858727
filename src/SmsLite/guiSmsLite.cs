/*
 * Drives the SMS Lite device page. One SmsLite packet handler is shared with the overview and
 * firmware sheets, and the tree shows overview, label printing and firmware upgrade nodes. A reply
 * counter is set by LoadFromDevice or SaveToDevice and counted down by PacketReceived. Only the
 * overview sheet takes part in these batches. When a load batch finishes, the overview sheet and
 * then the printing sheet are told before the parent. GetMacAddress lets other code read the
 * overview's MAC address.
 */
using System.Windows.Forms;
using System.Drawing.Design;

namespace Workbench.SmsLite
{
    public class guiSmsLite : Base.DeviceHandlerBase
    {
        private sheetOverview _sheetOverview;
        private sheetPrinting _sheetPrinting;
        private HandlerBase.sheetARMCortexProgram _sheetProgram;

        /// <summary>
        /// Holds the replies still expected in the current batch. It never goes below zero, and
        /// reaching zero ends the batch.
        /// </summary>
        private int _outstandingPacketReplies = 0;
        private bool _fLoading = false;

        public override string DeviceName { get { return "SMS Lite"; } }
        public override string DeviceShortName { get { return "SMSLITE"; } }
        public override string DeviceMenuName { get { return "SMS &Lite"; } }
        public override string ProductId { get { return "0x002A"; } }

        public guiSmsLite(frmMain parent)
        {
            _parent = parent;
            _packetHandler = new Comms.SmsLite.SmsLitePacketHandler();
            _packetHandler.USBDisconnected += new Comms.Base.USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            _packetHandler.PacketReplyFailure += new Comms.Base.PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);

            _sheetOverview = new sheetOverview(this, (Comms.SmsLite.SmsLitePacketHandler)_packetHandler);
            // The printing sheet gets no packet handler. It is initialised only when a load batch
            // completes.
            _sheetPrinting = new sheetPrinting(this);

            _sheetProgram = new HandlerBase.sheetARMCortexProgram(this, _packetHandler,
                12,
                FlashMagicARMCortexNET.Devices.LPC1754,
                new string[] { "71569451", "624955435" });
        }

        /// <summary>
        /// A failure counts as a reply, so a pending batch still reaches zero. With nothing
        /// outstanding, the failure is ignored.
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

            _parent.AddTreeNode("Overview", _sheetOverview, 5, tnParent);
            _parent.AddTreeNode("Label Printing", _sheetPrinting, 13, tnParent);
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, tnParent);

            _parent.EndInitTreeView();
        }

        public override bool ConnectToDevice(string port)
        {
            return ((Comms.SmsLite.SmsLitePacketHandler)_packetHandler).OpenPort(port);
        }

        public override void LoadFromDevice()
        {
            _fLoading = true;
            // Reset first, so an earlier unfinished batch does not add to this one. The total is
            // whatever the overview sheet reports.
            _outstandingPacketReplies = 0;
            
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
        }

        public override void SaveToDevice()
        {
            _fLoading = false;
            _outstandingPacketReplies = 0;

            // Only the save count is added. Replies to the follow-up read share this counter, and
            // any that arrive after it reaches zero are ignored by PacketReceived.
            _outstandingPacketReplies += _sheetOverview.SaveRTUData();

            // Update our checksum as well in case settings were modified
            _sheetOverview.LoadRTUData();
        }

        public override void DisconnectFromDevice()
        {
            // Adds nothing to the base behaviour.
            base.DisconnectFromDevice();
        }

        public override void PacketReceived()
        {
            if (_outstandingPacketReplies == 0)
                return;
            
            _outstandingPacketReplies--;

            if ( _outstandingPacketReplies == 0 )
            {
                if (_fLoading == true)
                {
                    _sheetOverview.LoadComplete();
                    // Runs after the overview's LoadComplete and before the parent is told the
                    // load is done.
                    _sheetPrinting.Initialise();

                    _parent.LoadComplete();
                }
                else
                    _parent.SaveComplete();
            }
        }

        /// <summary>
        /// Returns an empty string if the overview sheet is null; otherwise it returns the
        /// overview's current MACAddress value.
        /// </summary>
        public string GetMacAddress()
        {
            string ret = "";
            if (_sheetOverview != null)
                ret = _sheetOverview.MACAddress;
            return ret;
        }

        /// <summary>
        /// For this device, nothing is written to the ini file here, and LoadFromDisk below reads
        /// nothing from it.
        /// </summary>
        public override void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            
        }

        public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            
        }
    }
}
