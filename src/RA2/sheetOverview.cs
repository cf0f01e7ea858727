/*
 * Shows a device's product id, firmware version and MAC address as read-only grid properties,
 * filled in from a version-info reply. The constructor subscribes to the packet handler's reply
 * event, and LoadRTUData sends the request. When the reply arrives, the handler stores the three
 * strings and then notifies the parent, so the values change only after that round trip.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;

using VellaZa.Controls;

using Comms.RA2;


using Workbench;



namespace Workbench.RA2
{
	public class sheetOverview
	{
		#region Construction
		/// <summary>
		/// Subscribes during construction so that a reply to any later LoadRTUData call is caught.
		/// Each instance adds one more subscriber to the same handler.
		/// </summary>
		public sheetOverview(guiRA2 Parent, RA2PacketHandler pktHandler)
		{
			_parent = Parent;
            _packetHandler = pktHandler;

            InitialisePacketHandlers();
		}

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketVersionInfoReply += new PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
        }

		#endregion

		#region Properties

		[ReadOnly(true)]
        [Category("Overview")]
        [Description("A globally unique address for this device.")]
        [DisplayName("MAC Address")]
        public string MACAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

		[ReadOnly(true)]
        [Category("Overview")]
        [Description("The version of the firmware currently installed in this device.")]
        [DisplayName("Firmware Version")]
        public string FirmwareVer
        {
            get { return _firmwareVer; }
            set { _firmwareVer = value; }
        }

        [ReadOnly(true)]
		[Category("Overview")]
		[Description("The internal product identifier for this device.")]
		[DisplayName("Product Id")]
		public string ProductId
		{
			get { return _productId; }
			set { _productId = value; }
		}

		#endregion



		#region Data Load/Save

		public int LoadRTUData()
		{
			_packetHandler.SendVersionInfoPacket();
			
			return 1;  // One packet being sent
		}

		#endregion

		#region Local Variables

		guiRA2 _parent;

        RA2PacketHandler _packetHandler;
		#endregion

        #region Private members

        /// <summary>
        /// Placeholder text is shown in the grid until the first version reply overwrites it.
        /// </summary>
        private string _macAddress = "??????";
        private string _firmwareVer = "v?.??";
        private string _productId = "????";

        #endregion

        /// <summary>
        /// Stores all three fields before calling PacketReceived, so the parent sees the new values
        /// when it reacts. The MAC is upper-cased, so "00a0ff" becomes "00A0FF".
        /// </summary>
        private void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, string macAddress)
        {
            _productId = productId;
            _firmwareVer = firmwareVer;
            _macAddress = macAddress.ToUpper();

            _parent.PacketReceived();
        }

	}
}
