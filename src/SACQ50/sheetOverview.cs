/*
 * Shows a SACQ50 device's identity, settings and clock in a property grid, and exchanges read and
 * write packets with the device through a packet handler. The constructor subscribes the reply
 * handlers once. LoadRTUData and SaveRTUData each send requests and return how many replies the
 * parent should expect, and replies report back through the parent's PacketReceived. While the
 * sheet is selected, a one-second timer polls the device clock. The factory-default button opens a
 * confirmation panel, and the reset reply makes the parent reload everything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Workbench.HandlerBase;
using WorkshopPropertyGrid;

using Comms.SACQ50;
using Workbench;
using Comms;
using Workbench.Controls;

namespace Workbench.SACQ50
{
    public partial class sheetOverview : CustomSheetBase
    {
        /// <summary>
        /// The parent reports whether the device is online, counts replies through PacketReceived,
        /// and reloads the data after a factory reset.
        /// </summary>
        guiSACQ50 _parent;
        private SACQ50PacketHandler _packetHandler;

        private SheetOverviewProperties _sheetProps;
        private Timer _tmrUpdatePackets;

        /// <summary>
        /// Holds the device clock from the latest reply. It stays DateTime.MinValue until the first
        /// clock reply arrives.
        /// </summary>
        private DateTime _rtuTime = DateTime.MinValue;

        /// <summary>
        /// Cleared at each load and set by the first clock reply that follows. It decides whether a
        /// clock reply overwrites the daylight-saving settings and counts toward the load.
        /// </summary>
        private bool _dlsRead;

        public sheetOverview(guiSACQ50 Parent, SACQ50PacketHandler pktHandler)
			: base()
        {
            // Must run first, because pgSettings and pnlConfirmErase are created inside it.
            InitializeComponent();

            _sheetProps = new SheetOverviewProperties();
            pgSettings.SelectedObject = _sheetProps;

            // Members
            _parent = Parent;
            _packetHandler = pktHandler;
            _dlsRead = false;
            InitialisePacketHandlers();

            pnlConfirmErase.Visible = false;
            pnlConfirmErase.Initialise(this);

            // Remove the grey text
            pgSettings.DisabledForeColor = SystemColors.ControlText;
            // The button stays disabled until LoadComplete, so a factory reset cannot be requested
            // before data has loaded.
            EnableButtons(false);

            // A Windows Forms timer raises Tick on the UI thread. It is created stopped and only
            // starts in SheetSelected.
            _tmrUpdatePackets = new Timer();
            _tmrUpdatePackets.Tick += new EventHandler(_tmrUpdatePackets_Tick);
            _tmrUpdatePackets.Interval = 1000;
            _tmrUpdatePackets.Stop();
        }

        #region CustomSheetBase Interface

        public override void Initialise()
        {
            pgSettings.SelectedObject = _sheetProps;
        }

        /// <summary>
        /// Selecting the sheet never enables the button; only LoadComplete does that. Selecting it
        /// while offline keeps the button disabled.
        /// </summary>
        public override void SheetSelected()
        {
            pgSettings.SelectedObject = _sheetProps;
            _tmrUpdatePackets.Start();
           
            if (!_parent.IsOnline)
            {
                EnableButtons(false);
            }
        }

        private void EnableButtons(bool enable)
        {
            btnFactory.Enabled = enable;
        }

        /// <summary>
        /// Hides any open reset prompt and stops the clock polling while the sheet is not shown.
        /// </summary>
        public override void SheetDeselected()
        {
            pnlConfirmErase.Visible = false;
            _tmrUpdatePackets.Stop();
        }

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        #endregion

        public string MACAddress
        {
            get { return _sheetProps.MACAddress; }
        }

        #region Initialisation Functions

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketVersionInfoReply += new Comms.HopeRFV3Base.PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            _packetHandler.PacketReadRuntimeReply += new Comms.HopeRFV3Base.PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketWriteRuntimeReply += new Comms.HopeRFV3Base.PacketWriteRuntimeReplyDelegate(_packetHandler_PacketWriteRuntimeReply);
            _packetHandler.PacketFactoryDefaultReply += new Comms.HopeRFV3Base.PacketFactoryDefaultReplyDelegate(_packetHandler_PacketFactoryDefaultReply);

            // SACQ50 specific stuff
            _packetHandler.PacketReadDLSConfigReply += new PacketReadDLSConfigReplyDelegate(_packetHandler_PacketReadDLSConfigReply);
            _packetHandler.PacketReadSACQ50ModeReply += new PacketReadSACQ50ModeReplyDelegate(_packetHandler_PacketReadSACQ50ModeReply);
            _packetHandler.PacketWriteSACQ50ModeReply += new PacketWriteSACQ50ModeReplyDelegate(_packetHandler_PacketWriteReply);
            _packetHandler.PacketWriteDLSConfigReply += new PacketWriteDLSConfigReplyDelegate(_packetHandler_PacketWriteReply);
        }

        #endregion

        /// <summary>
        /// Once the device goes offline, the timer stays stopped until the sheet is selected again.
        /// </summary>
        void _tmrUpdatePackets_Tick(object sender, EventArgs e)
        {
            // Disable this and every other packet sending operation if we don't have a good connection anymore.
            if (!_parent.IsOnline)
            {
                _tmrUpdatePackets.Stop();
                return;
            }

            _packetHandler.SendReadDLSData();
        }

        /// <summary>
        /// _dlsRead must be cleared before the clock read is sent, so that its first reply
        /// refreshes the daylight-saving fields and is counted. The return value of 4 matches the
        /// four replies that call PacketReceived: version, runtime, mode and the first clock reply.
        /// </summary>
        public int LoadRTUData()
        {
            _dlsRead = false;
            _packetHandler.SendVersionInfoPacket();
            _packetHandler.SendReadRuntimePacket();
            _packetHandler.SendReadSacQ50Mode();
            _packetHandler.SendReadDLSData();
            return 4;
        }

        public void LoadComplete()
        {
            EnableButtons(true);
        }

        #region Function Definitions

        /// <summary>
        /// Sets the identity fields without refreshing the grid.
        /// </summary>
        void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, int firmwareVerNum, string macAddr)
        {
            _sheetProps.MACAddress = macAddr;
            _sheetProps.FirmwareVer = firmwareVer;
            _sheetProps.ProductId = productId;
            _parent.PacketReceived();
        }

        /// <summary>
        /// Clearing the edited flag stops freshly read hours from being written back by the next
        /// SaveRTUData.
        /// </summary>
        void _packetHandler_PacketReadRuntimeReply(System.TimeSpan runtimeHours)
        {
            _sheetProps.RuntimeHours = runtimeHours;
            _sheetProps.IsRuntimeHoursEdited = false;
            _parent.PacketReceived();
        }

        /// <summary>
        /// Returns 2 or 3. Runtime is written only when Program.IsVellaZa() is true and the hours
        /// were edited. For example, with unedited hours only the mode and clock writes are sent,
        /// so the result is 2.
        /// </summary>
        public int SaveRTUData()
        {
            int Ops = 0;

            if (Program.IsVellaZa() && _sheetProps.IsRuntimeHoursEdited)
            {
                _sheetProps.IsRuntimeHoursEdited = false;
                _packetHandler.SendWriteRuntimePacket(_sheetProps.RuntimeHours);
                Ops++;
            }

            // The mode is always written, so the returned count is at least two. Both values are
            // narrowed to a byte, so anything above 255 is truncated without any error.
            _packetHandler.SendWriteSacQ50Mode((byte)_sheetProps.IPBAddress, (byte)_sheetProps.SACQ50Mode);
            Ops++;

            // The clock is set from this PC together with its daylight saving rule.
            _packetHandler.SendWriteDLSData(DateTime.Now, _sheetProps.UseDLS);
            Ops++;

            return Ops;
        }

        void _packetHandler_PacketWriteRuntimeReply()
        {
            _parent.PacketReceived();
        }

        /// <summary>
        /// Every reply updates the clock label, including the timer's polls.
        /// </summary>
        void _packetHandler_PacketReadDLSConfigReply(DateTime rtuTime, bool usingDLS, bool inDLS, string dlsStart, string dlsEnd)
        {
            _rtuTime = rtuTime;
            lblRTUClock.Text = rtuTime.ToString("dd MMM yyyy HH:mm:ss");

            if (!_dlsRead)
            {
                _dlsRead = true;
                _sheetProps.UseDLS = usingDLS;
                _sheetProps.InDLS = inDLS;
                _sheetProps.DLSStart = dlsStart;
                _sheetProps.DLSEnd = dlsEnd;
                pgSettings.Refresh();

                // Only the first clock reply of a load is counted; the timer's polls are not.
                _parent.PacketReceived();
            }
        }

        /// <summary>
        /// The byte is cast to the enum without a range check, so an unknown mode number is kept as
        /// an unnamed enum value.
        /// </summary>
        void _packetHandler_PacketReadSACQ50ModeReply(byte ipbAdd, byte sacq50Mode)
        {
            _sheetProps.IPBAddress = ipbAdd;
            _sheetProps.SACQ50Mode = (SACQ50PacketHandler.eSACQ50Mode)sacq50Mode;
            _parent.PacketReceived();
        }

        /// <summary>
        /// Handles replies to both the mode write and the clock write. Each one counts once.
        /// </summary>
        void _packetHandler_PacketWriteReply()
        {
            _parent.PacketReceived();
        }

        /// <summary>
        /// Yes is re-enabled here because a previous confirmation disabled it.
        /// </summary>
        private void btnFactory_Click(object sender, EventArgs e)
        {
            btnEraseYes.Enabled = true;
            pnlConfirmErase.ShowPanel();
        }

        private void btnEraseNo_Click(object sender, EventArgs e)
        {
            pnlConfirmErase.HidePanel();
        }

        /// <summary>
        /// Disabling Yes stops repeated reset requests. The panel stays open until the reset reply
        /// hides it.
        /// </summary>
        private void btnEraseYes_Click(object sender, EventArgs e)
        {
            _packetHandler.SendFactoryDefaults();
            btnEraseYes.Enabled = false;
        }

        /// <summary>
        /// Does not call PacketReceived. Instead it closes the prompt and asks the parent to reload
        /// all device data.
        /// </summary>
        void _packetHandler_PacketFactoryDefaultReply()
        {
            pnlConfirmErase.HidePanel();
            _parent.ReloadRTUData();
            pgSettings.Refresh();
        }

        #endregion

    }
}
