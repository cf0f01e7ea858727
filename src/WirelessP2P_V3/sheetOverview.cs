using System;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Workbench.Base;
using Workbench.HandlerBase;
using WorkshopPropertyGrid;

namespace Workbench.WirelessP2P_V3
{
    /// <summary>
    /// Represents the property sheet that allows editing overall device information
    /// </summary>
    public partial class sheetOverview : CustomSheetBase
    {
        guiWP2P_V3 _parent;
        Comms.HopeRFV3Base.HopeRF_V3_PacketHandler _packetHandler;
        SheetOverviewProperties _sheetProps;

        /// <summary>
        /// Constructor that takes parent as a parameter
        /// </summary>
        /// <param name="Parent">Parent for this sheet</param>
        /// <param name="pktHandler">Packet handler for this sheet</param>
        public sheetOverview(guiWP2P_V3 Parent, Comms.HopeRFV3Base.HopeRF_V3_PacketHandler pktHandler)
        {
            InitializeComponent();

            // The properties object must exist before it is bound to the grid.
            _sheetProps = new SheetOverviewProperties();
            pgSettings.SelectedObject = _sheetProps;

            _parent = Parent;
            _packetHandler = pktHandler;

            // Attach to receive packet events
            _packetHandler.PacketVersionInfoReply += new Comms.HopeRFV3Base.PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            // Each read reply calls PacketReceived once; the factory default reply instead starts
            // a full reload.
            _packetHandler.PacketReadRuntimeReply += new Comms.HopeRFV3Base.PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketWriteRuntimeReply += new Comms.HopeRFV3Base.PacketWriteRuntimeReplyDelegate(_packetHandler_PacketWriteRuntimeReply);
            _packetHandler.PacketFactoryDefaultReply += new Comms.HopeRFV3Base.PacketFactoryDefaultReplyDelegate(_packetHandler_PacketFactoryDefaultReply);

            pnlConfirmErase.Visible = false;
            pnlConfirmErase.Initialise(this);

            // Need to show text in disabled fields
            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;

            // Reboot and Factory Default stay disabled until LoadComplete, so neither can be sent
            // before the device has been read.
            EnableButtons(false);
        }

        public override void Initialise()
        {
            pgSettings.SelectedObject = _sheetProps;
        }

        /// <summary>
        /// Called by gui when this sheet is selected in the tree
        /// </summary>
        public override void SheetSelected()
        {
            // The grid is bound again on every selection so it always shows this sheet's
            // properties.
            pgSettings.SelectedObject = _sheetProps;

            // Disable buttons if offline (caters for new load)
            if (_parent.IsOnline == false)
            {
                EnableButtons(false);
            }
        } // SheetSelected

        void EnableButtons(bool enable)
        {
            btnFactory.Enabled = enable;
            btnReboot.Enabled = enable;
        }

        public override void SheetDeselected()
        {
            // Leaving the sheet closes the confirmation, so it never stays open while another
            // sheet is shown.
            pnlConfirmErase.Visible = false;
        } // SheetDeselected

        /// <summary>
        /// Property to get device MAC address
        /// </summary>
        public string MACAddress
        {
            get { return _sheetProps.MACAddress; }
        }

        /// <summary>
        /// Clears the Mac Address
        /// </summary>
        public void ClearMACAddress()
        {
            _sheetProps.ClearMacAddress();
        }

        /// <summary>
        /// Property to get the firmware version
        /// </summary>
        public string FirmwareVersion
        {
            get { return _sheetProps.FirmwareVer; }
        }

        /// <summary>
        /// Called when the connection to the device is terminated
        /// </summary>
        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        } // ConnectionTerminated

        private void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, int firmwareVerNum, string macAddress)
        {
            _sheetProps.MACAddress = macAddress;
            _sheetProps.FirmwareVer = firmwareVer;                
            _sheetProps.ProductId = productId;

            // This is one of the two replies counted by LoadRTUData.
            _parent.PacketReceived();
        } // _packetHandler_PacketVersionInfoReply

        /// <summary>
        /// Loads runtime hours packets when reply packet comes back
        /// </summary>
        /// <param name="runtimeHours">Runtime hours read from the device</param>
        private void _packetHandler_PacketReadRuntimeReply(TimeSpan runtimeHours)
        {
            _sheetProps.RuntimeHours = runtimeHours;
            // A value freshly read from the device is not an edit, so the next save will not write
            // it back.
            _sheetProps.RuntimeHoursEdited = false;
            _parent.PacketReceived();
        } // _packetHandler_PacketReadRuntimeReply

        private void _packetHandler_PacketWriteRuntimeReply()
        {
            _parent.PacketReceived();
        } // _packetHandler_PacketWriteRuntimeReply

        private void btnReboot_Click(object sender, EventArgs e)
        {
            _packetHandler.SendRebootDevice();
            // The reload starts straight after the reboot request; there is no wait for a reply.
            _parent.ReloadRTUData();
        } // btnReboot_Click

        /// <summary>
        /// Called by main GUI to ask sheet to load RTU data (each sheet needs to have this method)
        /// </summary>
        public int LoadRTUData()
        {
            // The value returned below must match the requests sent here, one reply each.
            _packetHandler.SendVersionInfoPacket();
            _packetHandler.SendReadRuntimePacket();
            
            // Return the number of expected packet replies (for progress bar count)
            return 2;
        } // LoadRTUData
        
        public void LoadComplete()
        {
            EnableButtons(true);
        }

        /// <summary>
        /// Called by main GUI to ask sheet to save RTU data (each sheet needs to have this method)
        /// </summary>
        public int SaveRTUData()
        {
            // The runtime is written only when the user changed it; returning 0 otherwise adds
            // nothing to the parent's count.
            if (_sheetProps.RuntimeHoursEdited == true)
            {
                _packetHandler.SendWriteRuntimePacket(_sheetProps.RuntimeHours);
                
                // Return the number of expected packet replies (for progress bar count)
                return 1;
            }
            else
            {
                return 0;
            }
        } // SaveRTUData

        /// <summary>
        /// Called by framework to display factory reset confirmation panel
        /// </summary>
        private void btnFactory_Click(object sender, EventArgs e)
        {
            // Yes is re-enabled each time the panel opens, because sending a reset disables it.
            btnEraseYes.Enabled = true;
            pnlConfirmErase.ShowPanel();
        } // btnFactory_Click

        /// <summary>
        /// Called by framework to cancel factory reset and hide panel
        /// </summary>
        private void btnEraseNo_Click(object sender, EventArgs e)
        {
            pnlConfirmErase.HidePanel();
        } // btnEraseNo_Click

        /// <summary>
        /// Called by framework to send factory reset command to device
        /// </summary>
        private void btnEraseYes_Click(object sender, EventArgs e)
        {
            _packetHandler.SendFactoryDefaults();
            // Disabled so one confirmation sends only one factory reset while the reply is
            // pending.
            btnEraseYes.Enabled = false;
        } // btnEraseYes_Click

        /// <summary>
        /// Hides erase panel and initiates reload of RTU data
        /// </summary>
        private void _packetHandler_PacketFactoryDefaultReply()
        {
            // The reset reply is not counted as a load reply; the reload that follows does its own
            // counting.
            pnlConfirmErase.HidePanel();
            _parent.ReloadRTUData();
        }
    } // Class sheetOverview
}
