/*
 * Shows the access controller's identity, runtime hours, live clock and daylight saving settings
 * in a property grid, and writes the runtime and clock back. The parent drives loading:
 * LoadRTUData sends three reads and returns how many replies to expect. Each reply handler that
 * counts calls _parent.PacketReceived, and the parent later calls LoadComplete to enable the reset
 * button. While the sheet is selected, a one-second timer re-reads the clock, and _dlsRead keeps
 * those repeat replies from being counted or from overwriting the grid. The factory reset goes
 * through a confirm panel and ends by asking the parent to reload.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Workbench.HandlerBase;

using Comms.SAC;

namespace Workbench.SAC
{
    /// <summary>
    /// Overview sheet for the access controller: identity, runtime, the device clock and its
    /// daylight saving settings.
    /// </summary>
    public partial class sheetOverview : CustomSheetBase
    {
        guiSAC _parent;
        private SACPacketHandler _packetHandler;

        private SheetOverviewProperties _sheetProps;
        private Timer _tmrUpdatePackets;

        /// <summary>
        /// False until the first clock reply after a load; while false, the next reply fills the
        /// daylight saving fields and counts toward the load total.
        /// </summary>
        private bool _dlsRead;

        public sheetOverview(guiSAC Parent, SACPacketHandler pktHandler)
			: base()
        {
            InitializeComponent();

            // One properties object backs the grid for the sheet's lifetime; the reply handlers
            // write into it, and Initialise and SheetSelected point the grid back at it.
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
            // Stays disabled until LoadComplete, so a reset cannot be requested before the device
            // data has loaded.
            EnableButtons(false);

            // Created stopped; only SheetSelected starts it, and SheetDeselected or going offline
            // stops it, so the clock is polled only while the sheet is visible.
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

        public override void SheetSelected()
        {
            pgSettings.SelectedObject = _sheetProps;
            _tmrUpdatePackets.Start();

            // Opening the sheet offline turns the reset button off, even if an earlier load
            // enabled it.
            if (!_parent.IsOnline)
            {
                EnableButtons(false);
            }
        }

        private void EnableButtons(bool enable)
        {
            btnFactory.Enabled = enable;
        }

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

        public string FirmwareVersion
        {
            get { return _sheetProps.FirmwareVer; }
        }

        #region Initialisation Functions

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketVersionInfoReply += new Comms.HopeRFV3Base.PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            _packetHandler.PacketReadRuntimeReply += new Comms.HopeRFV3Base.PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketWriteRuntimeReply += new Comms.HopeRFV3Base.PacketWriteRuntimeReplyDelegate(_packetHandler_PacketWriteReply);
            _packetHandler.PacketFactoryDefaultReply += new Comms.HopeRFV3Base.PacketFactoryDefaultReplyDelegate(_packetHandler_PacketFactoryDefaultReply);

            _packetHandler.PacketReadDLSConfigReply += new PacketReadDLSConfigReplyDelegate(_packetHandler_PacketReadDLSConfigReply);
            _packetHandler.PacketWriteDLSConfigReply += new PacketWriteDLSConfigReplyDelegate(_packetHandler_PacketWriteReply);
        }

        #endregion

        /// <summary>
        /// Polls the device clock once a second while this sheet is selected and online.
        /// </summary>
        void _tmrUpdatePackets_Tick(object sender, EventArgs e)
        {
            if (!_parent.IsOnline)
            {
                _tmrUpdatePackets.Stop();
                return;
            }

            // This is the same read LoadRTUData sends, so a tick during a load may supply the one
            // counted clock reply.
            _packetHandler.SendReadDLSData();
        }

        public int LoadRTUData()
        {
            // Cleared so the next clock reply reloads the daylight-saving settings into the grid.
            _dlsRead = false;
            _packetHandler.SendVersionInfoPacket();
            _packetHandler.SendReadRuntimePacket();
            _packetHandler.SendReadDLSData();
            // Three replies are expected: version, runtime and the first clock reply; later clock
            // replies from the timer are not counted.
            return 3;
        }

        public void LoadComplete()
        {
            EnableButtons(true);
        }

        public int SaveRTUData()
        {
            int Ops = 0;

            // Runtime hours are written only on the company domain and when the user changed them.
            if (Program.IsVellaZa() && _sheetProps.IsRuntimeHoursEdited)
            {
                _sheetProps.IsRuntimeHoursEdited = false;
                _packetHandler.SendWriteRuntimePacket(_sheetProps.RuntimeHours);
                Ops++;
            }

            // The clock is set from this PC together with its daylight saving rule.
            _packetHandler.SendWriteDLSData(DateTime.Now, _sheetProps.UseDLS);
            Ops++;

            // Either one or two: an edited runtime that passes the Program check gives 2,
            // otherwise the clock write alone gives 1, and each write reply calls PacketReceived
            // once.
            return Ops;
        }

        #region Function Definitions

        void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, int firmwareVerNum, string macAddr)
        {
            _sheetProps.MACAddress = macAddr;
            _sheetProps.FirmwareVer = firmwareVer;
            _sheetProps.ProductId = productId;
            _parent.PacketReceived();
        }

        void _packetHandler_PacketReadRuntimeReply(System.TimeSpan runtimeHours)
        {
            _sheetProps.RuntimeHours = runtimeHours;
            // A fresh read discards any pending edit, so SaveRTUData will not write the device's
            // own value back.
            _sheetProps.IsRuntimeHoursEdited = false;
            _parent.PacketReceived();
        }

        void _packetHandler_PacketWriteReply()
        {
            _parent.PacketReceived();
        }

        void _packetHandler_PacketReadDLSConfigReply(DateTime rtuTime, bool usingDLS, bool inDLS, string dlsStart, string dlsEnd)
        {
            // Updated on every reply, including each timer poll.
            lblRTUClock.Text = rtuTime.ToString("dd MMM yyyy HH:mm:ss");

            // The daylight-saving fields are copied, and the reply counted, only once per load;
            // the timer's polls only update the clock.
            if (!_dlsRead)
            {
                _dlsRead = true;
                _sheetProps.UseDLS = usingDLS;
                _sheetProps.InDLS = inDLS;
                _sheetProps.DLSStart = dlsStart;
                _sheetProps.DLSEnd = dlsEnd;
                // Needed because the properties were changed in code rather than through the grid.
                pgSettings.Refresh();

                _parent.PacketReceived();
            }
        }

        private void btnFactory_Click(object sender, EventArgs e)
        {
            // Re-enabled each time the panel opens, because btnEraseYes_Click disables it to block
            // a second reset request while the reply is awaited.
            btnEraseYes.Enabled = true;
            pnlConfirmErase.ShowPanel();
        }

        private void btnEraseNo_Click(object sender, EventArgs e)
        {
            pnlConfirmErase.HidePanel();
        }

        private void btnEraseYes_Click(object sender, EventArgs e)
        {
            _packetHandler.SendFactoryDefaults();
            btnEraseYes.Enabled = false;
        }

        void _packetHandler_PacketFactoryDefaultReply()
        {
            pnlConfirmErase.HidePanel();
            // Asks the parent to reload the device data, so the grid shows the values the device
            // holds after the reset.
            _parent.ReloadRTUData();
            pgSettings.Refresh();
        }

        #endregion

    }
}
