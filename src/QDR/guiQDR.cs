/*
 * Drives one radio device in the workbench: it owns the packet handler, builds the tree of sheets
 * and coordinates loads and saves across them. A load adds the reply counts returned by the sheets
 * into _outstandingPacketReplies. Each reply or reply failure calls PacketReceived, which counts
 * down and, at zero, reports LoadComplete or SaveComplete according to _fLoading. A save writes
 * the settings, waits one second on a timer and then rereads the settings, and that reread is what
 * completes the save.
 */
using System;
using Comms.QDR;
using Comms.Base;

namespace Workbench.QDR
{
    public class guiQDR : Workbench.Base.DeviceHandlerBase
    {
        #region Variables

        private sheetOverview _sheetOverview;
        private sheetSettings _sheetSettings;
        private sheetPrinting _sheetPrinting;
        private Workbench.HandlerBase.sheetARMProgram _sheetProgram;

        /// <summary>
        /// Replies still awaited in the current batch; it never goes below zero because
        /// PacketReceived ignores calls at zero.
        /// </summary>
        private int _outstandingPacketReplies;
        /// <summary>
        /// Chooses the completion call at the end of a batch: LoadComplete when true, SaveComplete
        /// when false.
        /// </summary>
        private bool _fLoading;

        private System.Windows.Forms.Timer _tmrSave;

        #endregion

        public override string DeviceName
        {
            get { return "VellaZa Digital Radio"; }
        }

        public override string DeviceShortName
        {
            get { return "QDR"; }
        }

        public override string DeviceMenuName
        {
            get { return "&VellaZa Digital Radio"; }
        }

        public override string ProductId
        {
            get { return "0x0011"; }
        }

        #region Constructor

        public guiQDR(Workbench.frmMain parent)
        {
            _parent = parent;

            // The sheets below cast this field to QDRPacketHandler, so it must stay that type.
            _packetHandler = new QDRPacketHandler();
            _packetHandler.USBDisconnected += new USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            _packetHandler.PacketReplyFailure += new PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);

            _sheetOverview = new sheetOverview(this, (QDRPacketHandler)_packetHandler);
            _sheetSettings = new sheetSettings(this, (QDRPacketHandler)_packetHandler);
            _sheetPrinting = new sheetPrinting(this);
            _sheetProgram = new HandlerBase.sheetARMProgram(this, (QDRPacketHandler)_packetHandler,
                                                            12, FlashMagicARMNET.Devices.QDR, new string[] { "369158179" });
        }

        /// <summary>
        /// Counts a failed reply as received so a waiting load or save still finishes instead of
        /// stalling; with nothing outstanding it does nothing.
        /// </summary>
        private void _packetHandler_PacketReplyFailure(string Reason)
        {
            if (_outstandingPacketReplies > 0)
            {
                PacketReceived();
            }
        }

        private void _packetHandler_USBDisconnected()
        {
            _parent.MakeOffline(true);
        }

        #endregion

        #region Tree Node Init

        public override void Initialise()
        {
            _parent.InitTreeView();

            System.Windows.Forms.TreeNode statusNode = _parent.AddTreeNode("Categories", _sheetOverview, 0, null);
            _parent.AddTreeNode("Overview", _sheetOverview, 1, statusNode);
            _parent.AddTreeNode("Settings", _sheetSettings, 3, statusNode);

            // The label printing sheet is only added to the tree when Program.IsVellaZa is true.
            // The firmware sheet is always added.
            if (Program.IsVellaZa())
            {
                _parent.AddTreeNode("Label Printing", _sheetPrinting, 13, statusNode);
            }
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, statusNode);

            _parent.EndInitTreeView();
        }

        #endregion

        #region Abstract Function Implementations

        public override bool ConnectToDevice(string port)
        {
            return _packetHandler.OpenPort(port);
        }

        /// <summary>
        /// Each sheet sends its reads and returns how many replies it expects; e.g. if they return
        /// 2 and 3, the fifth PacketReceived call triggers LoadComplete.
        /// </summary>
        public override void LoadFromDevice()
        {
            _fLoading = true;
            _outstandingPacketReplies = 0;
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetSettings.LoadRTUData();
        }

        /// <summary>
        /// Writes all device settings in 2 sub calls: Overview and Settings
        /// We need to wait a second for the device to catch up since we rebooted
        /// </summary>
        public override void SaveToDevice()
        {
            _fLoading = false;
            // The count returned here is not added to the counter, so replies arriving at zero are
            // ignored and completion comes from the reread started by the timer.
            _sheetSettings.SaveRTUData();

            // Reload all data: allow time for the device to reboot
            if (_tmrSave != null)
            {
                // A second save within the wait discards the earlier timer, so only one reread
                // runs.
                _tmrSave.Stop();
                _tmrSave.Dispose();
            }
            _tmrSave = new System.Windows.Forms.Timer();
            _tmrSave.Interval = 1000;
            _tmrSave.Tick += new EventHandler(_tmrSave_Tick);
            _tmrSave.Start();
        }

        public override void DisconnectFromDevice()
        {
            base.DisconnectFromDevice();

            if (_sheetOverview != null)
            {
                // Shows a placeholder MAC while offline and redraws the grid to show it.
                _sheetOverview.MACAddress = "??????";
                this.ForceGridRefresh();
            }
            if (_sheetPrinting != null)
            {
                _sheetPrinting.Initialise();
            }
        }

        private void _tmrSave_Tick(object sender, EventArgs e)
        {
            _tmrSave.Stop();
            // Stopped and dropped so the reread happens only once per save.
            _tmrSave = null;

            _outstandingPacketReplies = 0;
            // Only settings are reread; _fLoading is still false, so the last reply of this batch
            // calls SaveComplete.
            _outstandingPacketReplies += _sheetSettings.LoadRTUData();
        }
        #endregion

        #region Data Events

        /// <summary>
        /// Either count down for when we're waiting, or complete the operation
        /// </summary>
        public override void PacketReceived()
        {
            // Replies arriving when no batch is pending are ignored.
            if (_outstandingPacketReplies == 0)
            {
                return;
            }
            _outstandingPacketReplies--;
            if (_outstandingPacketReplies == 0)
            {
                if (_fLoading)
                {
                    //Need to enable tab after data loaded, not on load call.
                    _sheetPrinting.Initialise();
                    _parent.LoadComplete();
                }
                else
                {
                    _parent.SaveComplete();
                }
            }
        }

        #endregion

        #region Other Functions

        public string GetMacAddress()
        {
            // Empty when the overview sheet does not exist.
            string ret = string.Empty;
            if (_sheetOverview != null)
            {
                ret = _sheetOverview.MACAddress;
            }
            return ret;
        }

        #endregion

        #region Load & Save Files

        public override void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            // Only the settings sheet takes part in saving to and loading from disk.
            this._sheetSettings.SaveToDisk(saveFile);
        }

        public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            this._sheetSettings.LoadFromDisk(loadFile);
        }

        #endregion
    }
}
