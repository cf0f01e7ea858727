/*
 * Backs the wireless point-to-point overview page. It shows device details read once per load and
 * an RSSI value polled every second while the page is showing. LoadRTUData requests version info
 * and runtime, and those two reply handlers store their values and report to the parent through
 * PacketReceived. A Windows Forms timer sends stats requests, but only once the firmware number
 * from the version reply is at least 514. SheetSelected starts the timer, and SheetDeselected or
 * going offline stops it. Stats replies update the RSSI text and refresh the grid without touching
 * the parent's reply count.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading;
using System.Timers;

namespace Workbench.WirelessP2P
{
    public class sheetOverview : HandlerBase.PropertySheetBase
    {
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer _tmrUpdatePackets;
        private guiWP2P _parent;
        private Comms.WirelessP2P.WP2PPacketHandler _packetHandler;

        private string _macAddress = "??????";
        private string _firmwareVer = "v?.??";
        /// <summary>
        /// Starts at 256, below the 514 threshold in the tick handler. No stats request is sent
        /// until a version reply supplies the real number.
        /// </summary>
        private int _firmwareVerNum = 256;
        private string _productId = "????";
        private TimeSpan _runtimeHours = TimeSpan.Zero;
        private string _pktRSSI = "???dBm";

        public sheetOverview(guiWP2P Parent, Comms.WirelessP2P.WP2PPacketHandler pktHandler)
        {
            _parent = Parent;
            _packetHandler = pktHandler;

            InitialisePacketHandlers();

            _tmrUpdatePackets = new System.Windows.Forms.Timer();
            _tmrUpdatePackets.Tick += new System.EventHandler(_tmrUpdatePackets_Tick);
            _tmrUpdatePackets.Interval = 1000;
            // Stopped here so polling begins only when the sheet is selected.
            _tmrUpdatePackets.Stop();
        }

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketVersionInfoReply += new Comms.WirelessP2P.PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            _packetHandler.PacketReadRuntimeReply += new Comms.WirelessP2P.PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketReadStatsReply += new Comms.WirelessP2P.PacketReadStatsReplyDelegate(_packetHandler_PacketReadStatsReply);
        }

        public override void SheetSelected()
        {
            _tmrUpdatePackets.Start();
        }

        public override void SheetDeselected()
        {
            _tmrUpdatePackets.Stop();
        }

        private void _tmrUpdatePackets_Tick(object sender, EventArgs e)
        {
            // Once offline, the timer stops itself and starts again only on the next
            // SheetSelected.
            if (_parent.IsOnline == false)
            {
                _tmrUpdatePackets.Stop();
                return;
            }

            // Stats requests go out only for firmware number 514 or above. Below that, the timer
            // keeps ticking every 1000 ms but sends nothing.
            if (_firmwareVerNum >= 514)
                _packetHandler.SendReadStatsPacket();
        }

        [ReadOnly(true), Category("Overview"), DisplayName("MAC Address"), Description("A globally unique address for this device.")]
        public string MACAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

        [DisplayName("Firmware Version"), Description("The version of the firmware currently installed in this device."), ReadOnly(true), Category("Overview")]
        public string FirmwareVer
        {
            get { return _firmwareVer; }
            set { _firmwareVer = value; }
        }

        [ReadOnly(true), Category("Overview"), DisplayName("Product Id"), Description("The internal product identifier for this device.")]
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        [Category("Overview"), ReadOnly(true), TypeConverter(typeof(Workbench.HandlerBase.RuntimeHoursTypeConverter)), DisplayName("Runtime Hours"), Description("The length of time that the device has actually been powered up")]
        public TimeSpan RuntimeHours
        {
            get { return _runtimeHours; }
            set { _runtimeHours = value; }
        }

        [ReadOnly(true), Category("Signal Strength"), DisplayName("RSSI"), Description("The signal strength of the last received packet. If online this will automatically update periodically")]
        public string RSSI
        {
            get { return _pktRSSI; }
            set { _pktRSSI = value; }
        }

        /// <summary>
        /// Returns 2 because only the version and runtime replies call PacketReceived. Stats
        /// replies are not part of a load batch and are not counted.
        /// </summary>
        public int LoadRTUData()
        {
            // 1 for each command sent
            _packetHandler.SendVersionInfoPacket();
            _packetHandler.SendReadRuntimePacket();

            return (2);
        }

        private void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, int firmwareVerNum, string macAddress)
        {
            _productId = productId;
            _firmwareVer = firmwareVer;
            // Stored so the tick handler can decide whether stats requests are sent.
            _firmwareVerNum = firmwareVerNum;
            _macAddress = macAddress.ToUpper();

            _parent.PacketReceived();
        }

        private void _packetHandler_PacketReadRuntimeReply(TimeSpan runtimeHours)
        {
            _runtimeHours = runtimeHours;
            _parent.PacketReceived();
        }

        private void _packetHandler_PacketReadStatsReply(byte RSSI)
        {
            short dBm;

            // A raw 200 gives (256 - 200) / 2 = 28, shown as "-28dBm". Integer division drops any
            // half, so 201 gives 27.
            dBm = (short)((256 - RSSI) / 2);
            _pktRSSI = string.Format("-{0}dBm", dBm);

            // Refreshes the display instead of calling PacketReceived, because this reply arrives
            // outside any counted batch.
            _parent.ForceGridRefresh();
        }

    }
}
