/*
 * Shows a wireless data logger's settings in a property grid and moves them to and from the device
 * through a WDLPacketHandler. LoadRTUData sends three read requests and SaveRTUData sends two
 * writes. Each matching reply handler copies data into m_sheetProps, refreshes the grid where
 * needed and calls m_parent.PacketReceived once, so the counts these methods return match the
 * replies to expect. The factory default button is enabled by LoadComplete and disabled at
 * construction, on connection loss and when the sheet is selected offline. It opens a confirmation
 * panel whose Yes button sends the reset; the reset reply hides the panel and asks the parent to
 * reload.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Comms.WirelessDataLogger;

namespace Workbench.WirelessDataLogger
{
    public partial class sheetOverview : HandlerBase.CustomSheetBase
    {
        // Private variables
        private guiWDL m_parent;
        private WDLPacketHandler m_packetHandler;
        private SheetOverviewProperties m_sheetProps;

        public sheetOverview(guiWDL Parent, WDLPacketHandler pktHandler)
        {
            InitializeComponent();

            // Setup the properties for the site
            m_sheetProps = new SheetOverviewProperties();
            pgSettings.SelectedObject = m_sheetProps;

            m_parent = Parent;
            m_packetHandler = pktHandler;

            // Setup packet handlers
            InitialisePacketHandlers();

            pnlConfirmErase.Visible = false;
            pnlConfirmErase.Initialise(this);
            // Disabled grid entries are drawn in normal text colour instead of the ControlDark set
            // in the designer.
            pgSettings.DisabledForeColor = SystemColors.ControlText;

            EnableButtons(false);
        }

        public override void Initialise()
        {
            pgSettings.SelectedObject = m_sheetProps;
        }

        // When we're selected
        public override void SheetSelected()
        {
            pgSettings.SelectedObject = m_sheetProps;

            // If we're not connected, don't enable the configure button
            if (!m_parent.IsOnline)
                EnableButtons(false);
        }

        /// <summary>
        /// Only the factory button is switched here, and only LoadComplete turns it on.
        /// </summary>
        private void EnableButtons(bool enable)
        {
            btnFactory.Enabled = enable;
        }

        // When we're being changed away from, hide the erase confirmation panel
        public override void SheetDeselected()
        {
            pnlConfirmErase.Visible = false;
        }

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        #region Quick Access Functions

        public string MACAddress
        {
            get
            {
                return m_sheetProps.MACAddress;
            }
        }

        public string RadioCode
        {
            get
            {
                // Each id is padded to at least three digits: customer 12 and site 5 give
                // "012.005", while larger values print in full.
                return string.Format("{0:000}.{1:000}", m_sheetProps.CustomerId, m_sheetProps.SiteId);
            }
        }
        #endregion

        #region Packet Handling

        // Initialise all the packet handlers
        private void InitialisePacketHandlers()
        {
            m_packetHandler.PacketVersionInfoReply += new PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            m_packetHandler.PacketReadHopeRFReply += new PacketReadHopeRFReplyDelegate(_packetHandler_PacketReadHopeRFReply);
            m_packetHandler.PacketFactoryDefaultReply += new PacketFactoryDefaultReplyDelegate(_packetHandler_PacketFactoryDefaultReply);
            m_packetHandler.PacketReadRTCFactorsReply += new PacketReadRTCFactorsReplyDelegate(_packetHandler_PacketReadRTCFactorsReply);
            // Both write acknowledgements share one handler, which only reports the reply to the
            // parent.
            m_packetHandler.PacketWriteHopeRFReply += new PacketWriteHopeRFReplyDelegate(_packetHandler_PacketWriteReply);
            m_packetHandler.PacketWriteRTCFactorsReply += new PacketWriteRTCFactorsReplyDelegate(_packetHandler_PacketWriteReply);
        }

        // Request data
        public int LoadRTUData()
        {
            // The returned 3 equals the number of requests sent, one PacketReceived call per
            // reply; keep it equal if requests are added.
            m_packetHandler.SendVersionInfoPacket();
            m_packetHandler.SendReadHopeRFPacket();
            m_packetHandler.SendReadRTCFactorsPacket();

            return 3;
        }

        // Note we are finished loading so we know to repaint
        public void LoadComplete()
        {
            EnableButtons(true);
        }

        // Handle the version info reply
        void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, string macAddr)
        {
            // Note store the MAC address
            m_sheetProps.MACAddress = macAddr;
            m_sheetProps.FirmwareVer = firmwareVer;
            m_sheetProps.ProductId = productId;

            m_parent.PacketReceived();
        }

        // Handle the Read Hope RF Parameters
        void _packetHandler_PacketReadHopeRFReply(ushort CustId, ushort SiteId, byte OpMode, byte ChanNo, byte PowerLev, byte DataRate)
        {
            m_sheetProps.CustomerId = CustId;
            m_sheetProps.SiteId = SiteId;
            m_sheetProps.PowerLevel = (WDLPacketHandler.ePowerLevel)PowerLev;

            m_sheetProps.OperatingMode = (WDLPacketHandler.eOperatingMode)OpMode;
            m_sheetProps.DataRate = (WDLPacketHandler.eDataRate)DataRate;
            m_sheetProps.DefChannelNumber = ChanNo;
            // The grid is refreshed because m_sheetProps was changed outside it.
            pgSettings.Refresh();

            m_parent.PacketReceived();
        }

        // Handle the Sample RTC Parameters 
        void _packetHandler_PacketReadRTCFactorsReply(uint period, byte direction)
        {
            // 0xffffffff marks no correction and is shown as 1.
            if (period == 0xffffffff)
            {
                m_sheetProps.MeasuredPeriod = "1";
            }
            else
            {
                int iPeriod = (int)period;

                // Direction 0 makes the period negative: period 1000 gives 1 + 1/-1000 = 0.999,
                // and direction 1 gives 1.001. A period of 0 keeps 1.0, avoiding a division by
                // zero. The sum is computed in float.
                if (direction == 0)
                {
                    iPeriod = -iPeriod;
                }
                double dPeriod = 1.0;
                if (iPeriod != 0)
                    dPeriod = (float)1.0f + ((float)1 / ((float)iPeriod));
                m_sheetProps.MeasuredPeriod = "" + dPeriod;
            }
            pgSettings.Refresh();

            m_parent.PacketReceived();
        }

        // Handle the write acknowledgements
        void _packetHandler_PacketWriteReply()
        {
            m_parent.PacketReceived();
        }

        #endregion

        #region Save Changes

        // Send a command to place the new data into the device
        // Returns the number of packet transfers were required
        public int SaveRTUData()
        {
            // Hopefully this saves all our settings!
            m_packetHandler.SendWriteHopeRFPacket((ushort)m_sheetProps.CustomerId, (ushort)m_sheetProps.SiteId, (byte)m_sheetProps.OperatingMode, (byte)m_sheetProps.DefChannelNumber, (byte)m_sheetProps.PowerLevel, (byte)m_sheetProps.DataRate);

            double dPeriod = 1.0;
            double.TryParse(m_sheetProps.MeasuredPeriod, out dPeriod);
            // Inverse of the read: 0.999 gives 1 / 0.001 = 1000 with direction 0, and 1.001 gives
            // -1000, so direction 1 and period 1000. Exactly 1.0 sends 0xffffffff, which the read
            // shows as 1.
            if (dPeriod != 1.0)
            {
                int iPeriod = (int)Math.Round(1.0 / (1.0 - dPeriod));
                byte iDirection = 0;

                if (iPeriod < 1)
                    iDirection = 1;

                iPeriod = Math.Abs(iPeriod);

                m_packetHandler.SendWriteRTCFactorsPacket((uint)iPeriod, iDirection);
            }
            else
            {
                m_packetHandler.SendWriteRTCFactorsPacket(0xffffffff, 0);
            }

            // Two writes, each acknowledged through _packetHandler_PacketWriteReply.
            return 2;
        }

        #endregion

        #region Button Handlers

        private void btnFactory_Click(object sender, EventArgs e)
        {
            // Yes disables itself after a click, so re-enabling it here allows one reset request
            // for each opening of the panel.
            btnEraseYes.Enabled = true;
            pnlConfirmErase.ShowPanel();
        }

        private void btnEraseNo_Click(object sender, EventArgs e)
        {
            pnlConfirmErase.HidePanel();
        }

        private void btnEraseYes_Click(object sender, EventArgs e)
        {
            m_packetHandler.SendFactoryDefaults();
            btnEraseYes.Enabled = false;
        }

        /// <summary>
        /// Factory reset reply: the panel closes and the parent reloads the device data.
        /// </summary>
        void _packetHandler_PacketFactoryDefaultReply()
        {
            pnlConfirmErase.HidePanel();
            m_parent.ReloadRTUData();
        }

        #endregion
    }
}
