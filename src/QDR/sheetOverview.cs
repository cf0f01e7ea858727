/*
 * Backs the QDR overview page with read-only device details. The constructor subscribes to three
 * reply events on the shared packet handler, and LoadRTUData sends the three matching requests.
 * Each reply handler stores its values in the backing fields and then reports to the parent
 * through PacketReceived. The fields hold question-mark placeholders until the matching reply
 * arrives. The attributes place every property, read-only, under the Overview category of a
 * property grid.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Timers;

namespace Workbench.QDR
{
    public class sheetOverview
    {
        /// <summary>
        /// Told once per handled reply, through PacketReceived.
        /// </summary>
        private guiQDR _parent;
        private Comms.QDR.QDRPacketHandler _packetHandler;

        /// <summary>
        /// These placeholders stay on show until a version-info or RSSI reply overwrites them.
        /// </summary>
        private string _macAddress = "??????";
        private string _firmwareVer = "v?.??";
        private string _pktRSSI = "???dBm";
        private string _rmtPktRSSI = "???dBm";
        private string _productId = "????";
        private TimeSpan _runtimeHours = TimeSpan.Zero;

        public sheetOverview(guiQDR Parent, Comms.QDR.QDRPacketHandler pktHandler)
        {
            _parent = Parent;
            _packetHandler = pktHandler;

            // Subscribing here means replies are handled as soon as the sheet exists, before any
            // call to LoadRTUData.
            InitialisePacketHandlers();
        }

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketVersionInfoReply += new Comms.QDR.PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            _packetHandler.PacketReadRuntimeReply += new Comms.QDR.PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketReadRadioRSSIData += new Comms.QDR.PacketReadRadioRSSIDataDelegate(_packetHandler_PacketReadRadioRSSIData);
        }

        [ReadOnly(true), Description("A globally unique address for this device."), Category("Overview"), DisplayName("MAC Address")]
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

        [Description("The signal strength of the last packet received."), ReadOnly(true), Category("Overview"), DisplayName("Local Packet RSSI")]
        public string PKTRSSI
        {
            get { return _pktRSSI; }
            set { _pktRSSI = value; }
        }

        [Category("Overview"), Description("The signal strength with which the remote radio is receiving your packet."), DisplayName("Remote Packet RSSI"), ReadOnly(true)]
        public string RMTPKTSSI
        {
            get { return _rmtPktRSSI; }
            set { _rmtPktRSSI = value; }
        }

        [ReadOnly(true), Category("Overview"), Description("The internal product identifier for this device."), DisplayName("Product Id")]
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        [Category("Overview"), ReadOnly(true), Description("The length of time that the device has actually been powered up"), DisplayName("Runtime Hours"), TypeConverter(typeof(Workbench.HandlerBase.RuntimeHoursTypeConverter))]
        public TimeSpan RuntimeHours
        {
            get { return _runtimeHours; }
            set { _runtimeHours = value; }
        }

        /// <summary>
        /// Sends the three read requests and returns 3, which is the number of reply handlers that
        /// will each call PacketReceived once. If a request is added or removed here, the returned
        /// count has to change with it so the two stay equal.
        /// </summary>
        public int LoadRTUData()
        {
            // 1 for each command sent
            _packetHandler.SendVersionInfoPacket();
            _packetHandler.SendReadRuntimePacket();
            _packetHandler.SendReadRadioRSSIData();

            return (3);
        }

        private void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, string macAddress)
        {
            _productId = productId;
            _firmwareVer = firmwareVer;
            // Upper-cased for display, so "a1b2c3" is stored as "A1B2C3".
            _macAddress = macAddress.ToUpper();

            _parent.PacketReceived();
        }

        private void _packetHandler_PacketReadRuntimeReply(TimeSpan runtimeHours)
        {
            _runtimeHours = runtimeHours;
            _parent.PacketReceived();
        }

        /// <summary>
        /// Converts both raw RSSI bytes with the same formula, then makes a single PacketReceived
        /// call for both values, because only one RSSI request is sent.
        /// </summary>
        private void _packetHandler_PacketReadRadioRSSIData(byte LocalReceivedPacketRSSI, byte RemoteReceivedPacketRSSI)
        {
            short dBm;

            // Integer division truncates. A raw 180 gives (256 - 180) / 2 = 38, shown as "-38dBm".
            // A raw 181 gives 75 / 2 = 37. A raw 255 gives 0, shown as "-0dBm".
            dBm = (short)((256 - LocalReceivedPacketRSSI) / 2);
            // The minus sign comes from the format string. For a byte input, dBm always lies
            // between 0 and 128.
            _pktRSSI = string.Format("-{0}dBm", dBm);

            dBm = (short)((256 - RemoteReceivedPacketRSSI) / 2);
            _rmtPktRSSI = string.Format("-{0}dBm", dBm);
          
            _parent.PacketReceived();
        }
    }
}
