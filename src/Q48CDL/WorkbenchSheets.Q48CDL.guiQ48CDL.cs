/*
 * Drives one device type through a single shared packet handler. The constructor creates the
 * handler, hooks its disconnect and reply-failure events, and passes it to every sheet that talks
 * to the device. LoadFromDevice and SaveToDevice add up how many replies each sheet expects, and
 * PacketReceived counts them down. When the count reaches zero, the parent is told that the load
 * or the save is finished, and _fLoading decides which. A reply failure counts as a reply, so a
 * lost packet does not leave the operation waiting forever.
 */
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.Edit;
using System.Windows.Forms;
using FlashMagicARMNET;
using VellaZa.Controls;
using Comms.Q48CDL;

namespace Workbench.Q48CDL
{
    /// <summary>
    /// Summary description for guiQ48CDL.
    /// </summary>
    public class guiQ48CDL : Workbench.Base.DeviceHandlerBase
    {
        #region Private variables

        private sheetOverview _sheetOverview;
        private Workbench.HandlerBase.sheetARMProgram _sheetProgram;
        private sheetSMS _sheetSMS;
        private sheetGPRS _sheetGPRS;
        private sheetLogging _sheetLogging;
        private sheetPrinting _sheetPrinting;
        /// <summary>
        /// Number of replies still awaited from the current load or save. It is set from the
        /// sheets' request counts and goes down by one for each reply or failure.
        /// </summary>
        private int _outstandingPacketReplies;
        /// <summary>
        /// True during a load and false during a save, so PacketReceived can report the right
        /// completion.
        /// </summary>
        private bool _fLoading;

        #endregion

        public override string DeviceName
        {
            get { return "Cellular Data Logger"; }
        }

        public override string DeviceShortName
        {
            get { return "CDL"; }
        }

        public override string DeviceMenuName
        {
            get { return "&Cellular Data Logger"; }
        }

        public override string ProductId
        {
            get { return "0x0029"; }
        }

        /// <summary>
        /// Every sheet except the printing sheet gets the packet handler created here, so their
        /// requests all share one connection object.
        /// </summary>
        public guiQ48CDL(frmMain parent)
        {
            _parent = parent;
            _packetHandler = new Comms.Q48CDL.Q48CDLPacketHandler();
            _packetHandler.USBDisconnected += new Comms.Base.USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            _packetHandler.PacketReplyFailure += new Comms.Base.PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);
            _sheetOverview = new sheetOverview(this, (Q48CDLPacketHandler)_packetHandler);
            _sheetSMS = new sheetSMS(this, (Q48CDLPacketHandler)_packetHandler);
            _sheetGPRS = new sheetGPRS(this, (Q48CDLPacketHandler)_packetHandler);
            _sheetLogging = new sheetLogging(this, (Q48CDLPacketHandler)_packetHandler);
            _sheetPrinting = new sheetPrinting(this);
            _sheetProgram = new Workbench.HandlerBase.sheetARMProgram(this, _packetHandler, 10, Devices.LPC1342, new string[] { "33685267" });
        }

        /// <summary>
        /// A failed reply is handled as if it had arrived, so the outstanding count can still reach
        /// zero. The guard ignores failures when nothing is awaited.
        /// </summary>
        void _packetHandler_PacketReplyFailure(string Reason)
        {
            if (_outstandingPacketReplies > 0) PacketReceived();
        }

        /// <summary>
        /// Losing the USB link puts the parent form into its offline state.
        /// </summary>
        void _packetHandler_USBDisconnected()
        {
            _parent.MakeOffline(true);
        }

        public override void Initialise()
        {
            _parent.InitTreeView();
            TreeNode tnRoot = _parent.AddTreeNode("Categories", _sheetOverview, 0, null);
            _parent.AddTreeNode("Overview", _sheetOverview, 3, tnRoot);
            _parent.AddTreeNode("SMS", _sheetSMS, 28, tnRoot);
            _parent.AddTreeNode("GPRS", _sheetGPRS, 27, tnRoot);
            // Label printing is only offered when Program.IsVellaZa() is true.
            if (Program.IsVellaZa())
            {
                _parent.AddTreeNode("Label Printing", _sheetPrinting, 13, tnRoot);
            }
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, tnRoot);
            _parent.EndInitTreeView();
        }

        public override bool ConnectToDevice(string port)
        {
            return _packetHandler.OpenPort(port);
        }

        /// <summary>
        /// The counter is reset before the sheets are asked to load, and each LoadRTUData result is
        /// added to it. For example, returns of 3, 2 and 1 leave six replies to wait for.
        /// </summary>
        public override void LoadFromDevice()
        {
            _fLoading = true;
            _outstandingPacketReplies = 0;

            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetSMS.LoadRTUData();
            _outstandingPacketReplies += _sheetGPRS.LoadRTUData();
        }

        /// <summary>
        /// Counts replies the same way as a load, but with _fLoading false, so reaching zero
        /// reports SaveComplete.
        /// </summary>
        public override void SaveToDevice()
        {
            _fLoading = false;
            _outstandingPacketReplies = 0;
            _outstandingPacketReplies += _sheetOverview.SaveRTUData();
            _outstandingPacketReplies += _sheetSMS.SaveRTUData();
            _outstandingPacketReplies += _sheetGPRS.SaveRTUData();
            _sheetOverview.LoadRTUData();
        }

        /// <summary>
        /// Example: with 2 replies outstanding, the first call leaves 1 and does nothing more, and
        /// the second call reaches 0 and fires the completion. Any later call returns at once, so
        /// the count never goes below zero.
        /// </summary>
        public override void PacketReceived()
        {
            if (_outstandingPacketReplies == 0) return;
            _outstandingPacketReplies--;
            if (_outstandingPacketReplies == 0)
            {
                if (_fLoading)
                {
                    // The printing sheet is initialised only after a load, so it reads the MAC
                    // address once the overview's data has arrived. This runs whether or not its
                    // tree node was added.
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
        /// Returns an empty string when the overview sheet is absent.
        /// </summary>
        public string GetMacAddress()
        {
            string addr = string.Empty;
            if (_sheetOverview != null) addr = _sheetOverview.MACAddress;
            return addr;
        }

        /// <summary>
        /// Only the overview, SMS and GPRS sheets take part in saving to and loading from disk, the
        /// same three that exchange data with the device.
        /// </summary>
        public override void SaveToDisk(IniFile saveFile)
        {
            _sheetOverview.SaveToDisk(saveFile);
            _sheetSMS.SaveToDisk(saveFile);
            _sheetGPRS.SaveToDisk(saveFile);
        }

        public override void LoadFromDisk(IniFile loadFile)
        {
            _sheetOverview.LoadFromDisk(loadFile);
            _sheetSMS.LoadFromDisk(loadFile);
            _sheetGPRS.LoadFromDisk(loadFile);
        }
    }
}
