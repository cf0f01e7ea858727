//-----------------------------------------------------------------------------


using System;
using System.Collections;
using System.Windows.Forms;
using VellaZa.Controls;
using Workbench.Base;
using Comms.Base;


//-----------------------------------------------------------------------------

namespace Workbench.XL4
{
	/// <summary>
	/// Device handler for the XL4 RTU. It owns one instance of every configuration sheet and all
	/// three diagnostics forms, builds the navigation tree, and runs device loads and saves by
	/// counting the replies the sheets expect. It also keeps the table that maps port device types
	/// to port function objects.
	/// </summary>
	public class guiXL4 : DeviceHandlerBase
	{
		/// <summary>
		/// Each sheet is created once in the constructor and kept for the handler's lifetime. The
		/// tree builders, load, save and disk methods all reuse these same instances, so a sheet
		/// keeps its state when the tree is rebuilt.
		/// </summary>
		private sheetOverview _sheetOverview = null;
		private sheetBattery _sheetBattery = null;
	    private sheetLEDMask _sheetLEDMask = null;
        private sheetDLP _sheetDLP = null;
        private sheetEthernet _sheetEthernet = null;
		private sheetRS232A _sheetRS232A = null;
        private sheetRS232B _sheetRS232B = null;
        private sheetRS485 _sheetRS485 = null;
        private sheetDataLogging _sheetDataLogging = null;
        private sheetIOConfig _sheetIOConfig = null;
        private sheetCOS _sheetCOS = null;

	    private sheetDigitalInputs _sheetDI = null;
	    private sheetNotionalDigitalInputs _sheetNDI = null;
	    private sheetDigitalOutputs _sheetDO = null;
        private sheetNotionalDigitalOutputs _sheetNDO = null;
        
        private sheetAnalogInputs _sheetAI = null;
        private sheetNotionalAnalogInputs _sheetNAI = null;
	    private sheetAnalogOutputs _sheetAO = null;
        private sheetNotionalAnalogOutputs _sheetNAO = null;
        
        private sheetAnalogConfig _sheetAnalogConfig = null;
        private sheetAnalogCalibration _sheetAnalogCalibration = null;
        private sheetDNP3Deadbands _sheetDNP3Deadbands = null;
        private sheetExtrasPackage _sheetExtrasPackage = null;
        private sheetCommsOverview _sheetCommsOverview = null;

        private sheetTesting _sheetTesting = null;
        /// <summary>
        /// The firmware upgrade sheet comes from the shared handler base and takes the untyped
        /// packet handler rather than the XL4 cast.
        /// </summary>
        private HandlerBase.sheetARMProgram _sheetProgram = null;
        private sheetESN _sheetESN = null;
        private sheetNotImplemented _sheetNotImplemented = null;

        /// <summary>
        /// Number of device replies still expected in the current load or save. It is set from the
        /// counts returned by the sheets' LoadRTUData and SaveRTUData calls, and PacketReceived
        /// counts it down. Reaching zero ends the operation.
        /// </summary>
        private int _outstandingPacketReplies = 0;
        /// <summary>
        /// Selects what PacketReceived does when the count reaches zero: true calls the
        /// load-complete steps, false calls SaveComplete. LoadFromDevice sets it and SaveToDevice
        /// clears it.
        /// </summary>
        private bool _fLoading = false;

        /// <summary>
        /// One diagnostics form per serial port, created once and shown or hidden as needed, so
        /// each port keeps its own window state.
        /// </summary>
        private frmDiagnostics _frmDiagnosticsRS232A = null;
        private frmDiagnostics _frmDiagnosticsRS232B = null;
        private frmDiagnostics _frmDiagnosticsRS485 = null;

        /// <summary>
        /// Starts false and is changed only by the firmware features reply. Until a device has
        /// reported DNP3 support, saves skip the deadbands sheet and the DATRAN tree is used.
        /// </summary>
        private bool _supportsDNP3 = false;
        public bool SupportsDNP3 { get { return _supportsDNP3; } }

        /// <summary>
        /// Maps each port device type, as a boxed enum key, to the port function object that
        /// handles it. It is filled once by InitialisePortFunctions, and every lookup below falls
        /// back to the NOTCNFG entry.
        /// </summary>
        private Hashtable _htPortFunctions = null;

		public override String DeviceName { get { return "DATRAN XL4 RTU"; } }
        public override String DeviceShortName { get { return "Q22"; } }
        public override String DeviceMenuName { get { return "DATRAN &XL4 RTU"; } }

        /// <summary>
        /// Passes through the main form's property grid so that sheets can reach it through the
        /// handler.
        /// </summary>
        public WorkshopPropertyGrid.WorkshopPropertyGrid PropertyGrid { get { return _parent.PropertyGrid; } }

		//-----------------------------------------------------------------------------

		public guiXL4(frmMain parent)
		{
			// The parent must be set before anything else, because the tree builders, MakeOffline
			// and the completion callbacks all go through it.
			_parent = parent;
			// The handler field is typed as the base handler, so every XL4-specific call and
			// subscription below needs this cast to XL4PacketHandler.
			_packetHandler = new Comms.XL4.XL4PacketHandler();
            // When the USB link drops, the main form is switched offline through
            // _packetHandler_USBDisconnected.
            _packetHandler.USBDisconnected += new USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            // A failed reply still counts down the outstanding count, so a lost packet does not
            // leave a load or save waiting forever.
            _packetHandler.PacketReplyFailure += new PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);
            
            ((Comms.XL4.XL4PacketHandler)_packetHandler).PacketReadFirmwareCodeFeaturesReply += 
                new Comms.XL4.PacketReadFirmwareCodeFeaturesReplyDelegate(guiXL4_PacketReadFirmwareCodeFeaturesReply);

            // The write acknowledgements counted by the sheets' SaveRTUData.
            Comms.XL4.XL4PacketHandler xl4Handler = (Comms.XL4.XL4PacketHandler)_packetHandler;
            // Each write acknowledgement, whatever its kind, goes to the same parameterless
            // handler, which just counts one reply.
            xl4Handler.PacketWriteBatteryConfigReply += new Comms.XL4.PacketWriteBatteryConfigReplyDelegate(_packetHandler_PacketWriteReply);
            xl4Handler.PacketWriteLEDMaskReply += new Comms.XL4.PacketWriteLEDMaskReplyDelegate(_packetHandler_PacketWriteReply);
            xl4Handler.PacketWriteTCPSettingsReply += new Comms.XL4.PacketWriteTCPSettingsReplyDelegate(_packetHandler_PacketWriteReply);
            xl4Handler.PacketWriteCOSMaskReply += new Comms.XL4.PacketWriteCOSMaskReplyDelegate(_packetHandler_PacketWriteReply);
            xl4Handler.PacketWriteRS232ASettingsReply += new Comms.XL4.PacketWriteRS232ASettingsReplyDelegate(_packetHandler_PacketWriteReply);
            xl4Handler.PacketWriteRS232BSettingsReply += new Comms.XL4.PacketWriteRS232BSettingsReplyDelegate(_packetHandler_PacketWriteReply);
            xl4Handler.PacketWriteDNP3DeadbandReply += new Comms.XL4.PacketWriteDNP3DeadbandReplyDelegate(_packetHandler_PacketWriteReply);
            xl4Handler.PacketWriteHardwareConfigReply += new Comms.XL4.PacketWriteHardwareConfigReplyDelegate(_packetHandler_PacketWriteReply);

            // The port function table is built before the sheets are constructed, so it already
            // exists when they are created with this handler.
            InitialisePortFunctions();

            // All three diagnostics forms share the one packet handler.
            _frmDiagnosticsRS232A = new frmDiagnostics(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _frmDiagnosticsRS232B = new frmDiagnostics(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _frmDiagnosticsRS485 = new frmDiagnostics(this, (Comms.XL4.XL4PacketHandler)_packetHandler);

			_sheetOverview= new sheetOverview(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetBattery = new sheetBattery(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetLEDMask = new sheetLEDMask(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetDLP = new sheetDLP(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetEthernet = new sheetEthernet(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
		    _sheetRS232A = new sheetRS232A(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetRS232B = new sheetRS232B(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            // The RS485 and comms overview sheets are the only ones built without the packet
            // handler, and they take just this handler.
            _sheetRS485 = new sheetRS485(this);
            _sheetDataLogging = new sheetDataLogging(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetAnalogConfig = new sheetAnalogConfig(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetIOConfig = new sheetIOConfig(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetCOS = new sheetCOS(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            
            _sheetDI = new sheetDigitalInputs(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetNDI = new sheetNotionalDigitalInputs(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetDO = new sheetDigitalOutputs(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetNDO = new sheetNotionalDigitalOutputs(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            
            _sheetAI = new sheetAnalogInputs(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetNAI = new sheetNotionalAnalogInputs(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetAO = new sheetAnalogOutputs(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetNAO = new sheetNotionalAnalogOutputs(this, (Comms.XL4.XL4PacketHandler)_packetHandler);

            _sheetAnalogCalibration = new sheetAnalogCalibration(this, (Comms.XL4.XL4PacketHandler)_packetHandler);            
            _sheetDNP3Deadbands = new sheetDNP3Deadbands(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetExtrasPackage = new sheetExtrasPackage(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            _sheetCommsOverview = new sheetCommsOverview(this);
            
            _sheetTesting = new sheetTesting(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            // The numeric, device and string arguments are passed through to the base upgrade
            // sheet unchanged.
            _sheetProgram= new HandlerBase.sheetARMProgram(this, _packetHandler, 12.0, FlashMagicARMNET.Devices.LPC2368, new string[]{"369164085"});
            _sheetESN = new sheetESN(this, (Comms.XL4.XL4PacketHandler)_packetHandler);
            // Placeholder sheet. It is created here but not placed in either tree.
            _sheetNotImplemented = new sheetNotImplemented();
        }

        //-----------------------------------------------------------------------------

        private void _packetHandler_PacketReplyFailure(string Reason)
        {
            // The guard keeps a failure that arrives outside a load or save from counting down.
            // PacketReceived already ignores a zero count, so this check also keeps failures from
            // being treated as replies at rest.
            if( (_outstandingPacketReplies > 0) )
            {
                // Stop waiting for a reply, as we are not going to get one ...
                PacketReceived();
            }
        }
        
        /// <summary>
        /// Shared target of all the write-reply events subscribed in the constructor. Each
        /// acknowledgement counts one outstanding reply.
        /// </summary>
        private void _packetHandler_PacketWriteReply()
        {
            PacketReceived();
        }

        private void _packetHandler_USBDisconnected()
        {
            // Passes true to MakeOffline when the USB link is lost.
            _parent.MakeOffline(true);
        }

        //-----------------------------------------------------------------------------

        public override void Initialise()
        {
            // Starts with the DATRAN layout. Once a device has been read, the firmware features
            // reply replaces it with the DATRAN or DNP3 tree.
            BuildDATRANTree();
        }

        /// <summary>
        /// Builds the tree for firmware without DNP3. The calls must sit between InitTreeView and
        /// EndInitTreeView. Each AddTreeNode call gets a label, the sheet to show, a number and the
        /// parent node (null for the root).
        /// </summary>
        private void BuildDATRANTree()
        {
            // Add the categories.
            _parent.InitTreeView();

            // The root and the Overview node both open the overview sheet.
            TreeNode treeCategories = _parent.AddTreeNode("Categories", _sheetOverview, 0, null);

            TreeNode treeOverview = _parent.AddTreeNode("Overview", _sheetOverview, 1, treeCategories);
            _parent.AddTreeNode("Battery", _sheetBattery, 15, treeOverview);
            _parent.AddTreeNode("LED Error Masks", _sheetLEDMask, 20, treeOverview);
            _parent.AddTreeNode("Extras Package", _sheetExtrasPackage, 23, treeOverview);

            TreeNode treeComms = _parent.AddTreeNode("Communications", _sheetCommsOverview, 19, treeCategories);
            _parent.AddTreeNode("RS232 A", _sheetRS232A, 19, treeComms);
            _parent.AddTreeNode("RS232 B", _sheetRS232B, 19, treeComms);
            _parent.AddTreeNode("RS485", _sheetRS485, 19, treeComms);
            _parent.AddTreeNode("Ethernet", _sheetEthernet, 24, treeComms);

            TreeNode treeIO = _parent.AddTreeNode("Input / Output", _sheetIOConfig, 1, treeCategories);
     
            // Group nodes reuse the sheet of their first child. For example, selecting "Digital
            // IO" shows the same digital inputs sheet as "Digital Inputs".
            TreeNode treeIO_DigitalIO = _parent.AddTreeNode("Digital IO", _sheetDI, 7, treeIO);
            // The COS node label must match the name DisplaySheet substitutes for any request
            // containing "COS".
            _parent.AddTreeNode("Change of State (COS)", _sheetCOS, 1, treeIO_DigitalIO);
            _parent.AddTreeNode("Digital Inputs", _sheetDI, 7, treeIO_DigitalIO);
            _parent.AddTreeNode("Notional Inputs", _sheetNDI, 7, treeIO_DigitalIO);
            _parent.AddTreeNode("Digital Outputs", _sheetDO, 7, treeIO_DigitalIO);
            _parent.AddTreeNode("Notional Outputs", _sheetNDO, 7, treeIO_DigitalIO);

            TreeNode treeIO_AnalogueIO = _parent.AddTreeNode("Analogue IO", _sheetAI, 6, treeIO);
            _parent.AddTreeNode("Analogue Inputs", _sheetAI, 6, treeIO_AnalogueIO);
            _parent.AddTreeNode("Notional Analogue Inputs", _sheetNAI, 6, treeIO_AnalogueIO);
            _parent.AddTreeNode("Analogue Outputs", _sheetAO, 6, treeIO_AnalogueIO);
            _parent.AddTreeNode("Notional Analogue Outputs", _sheetNAO, 6, treeIO_AnalogueIO);
            
            // In this tree the deadbands node appears only while offline. Online, it appears only
            // in the DNP3 tree, once the firmware reports DNP3.
            if (_parent.IsOnline == false)
            {
                _parent.AddTreeNode("Analogue DNP3 Deadbands", _sheetDNP3Deadbands, 22, treeIO_AnalogueIO);
            }
            
            _parent.AddTreeNode("Calibration", _sheetAnalogCalibration, 3, treeIO_AnalogueIO);
            _parent.AddTreeNode("Hardware Configuration", _sheetAnalogConfig, 3, treeIO_AnalogueIO);

            _parent.AddTreeNode("DLP", _sheetDLP, 17, treeCategories);
            _parent.AddTreeNode("Data Logging", _sheetDataLogging, 16, treeCategories);
            
            _parent.AddTreeNode("Module Testing", _sheetTesting, 21, treeCategories);
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, treeCategories);
            // The ESN options node is added only when Program.IsVellaZa() returns true. The DNP3
            // tree applies the same check.
            if (Program.IsVellaZa() == true)
                _parent.AddTreeNode("ESN Options", _sheetESN, 14, treeCategories);

            _parent.EndInitTreeView();
        }

        /// <summary>
        /// Tree used when the firmware reports DNP3. It has the same layout as the DATRAN tree but
        /// without the COS, Data Logging and Module Testing nodes, and it always shows the
        /// deadbands node, labelled "Analogue Deadbands".
        /// </summary>
        private void BuildDNP3Tree()
        {
            // Add the categories.
            _parent.InitTreeView();

            TreeNode treeCategories = _parent.AddTreeNode("Categories", _sheetOverview, 0, null);

            TreeNode treeOverview = _parent.AddTreeNode("Overview", _sheetOverview, 1, treeCategories);
            _parent.AddTreeNode("Battery", _sheetBattery, 15, treeOverview);
            _parent.AddTreeNode("LED Error Masks", _sheetLEDMask, 20, treeOverview);
            _parent.AddTreeNode("Extras Package", _sheetExtrasPackage, 23, treeOverview);

            TreeNode treeComms = _parent.AddTreeNode("Communications", _sheetCommsOverview, 19, treeCategories);
            _parent.AddTreeNode("RS232 A", _sheetRS232A, 19, treeComms);
            _parent.AddTreeNode("RS232 B", _sheetRS232B, 19, treeComms);
            _parent.AddTreeNode("RS485", _sheetRS485, 19, treeComms);
            _parent.AddTreeNode("Ethernet", _sheetEthernet, 24, treeComms);

            TreeNode treeIO = _parent.AddTreeNode("Input / Output", _sheetIOConfig, 1, treeCategories);

            TreeNode treeIO_DigitalIO = _parent.AddTreeNode("Digital IO", _sheetDI, 7, treeIO);
            _parent.AddTreeNode("Digital Inputs", _sheetDI, 7, treeIO_DigitalIO);
            _parent.AddTreeNode("Notional Inputs", _sheetNDI, 7, treeIO_DigitalIO);
            _parent.AddTreeNode("Digital Outputs", _sheetDO, 7, treeIO_DigitalIO);
            _parent.AddTreeNode("Notional Outputs", _sheetNDO, 7, treeIO_DigitalIO);

            TreeNode treeIO_AnalogueIO = _parent.AddTreeNode("Analogue IO", _sheetAI, 6, treeIO);
            _parent.AddTreeNode("Analogue Inputs", _sheetAI, 6, treeIO_AnalogueIO);
            _parent.AddTreeNode("Notional Analogue Inputs", _sheetNAI, 6, treeIO_AnalogueIO);
            _parent.AddTreeNode("Analogue Outputs", _sheetAO, 6, treeIO_AnalogueIO);
            _parent.AddTreeNode("Notional Analogue Outputs", _sheetNAO, 6, treeIO_AnalogueIO);

            _parent.AddTreeNode("Analogue Deadbands", _sheetDNP3Deadbands, 22, treeIO_AnalogueIO);
            
            _parent.AddTreeNode("Calibration", _sheetAnalogCalibration, 3, treeIO_AnalogueIO);
            _parent.AddTreeNode("Hardware Configuration", _sheetAnalogConfig, 3, treeIO_AnalogueIO);

            _parent.AddTreeNode("DLP", _sheetDLP, 17, treeCategories);
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, treeCategories);
            if (Program.IsVellaZa() == true)
                _parent.AddTreeNode("ESN Options", _sheetESN, 14, treeCategories);

            _parent.EndInitTreeView();
        }

		//-----------------------------------------------------------------------------

		public void DisplaySheet(String partialSheetName)
		{
            // The match is case-sensitive, so a name containing "COS" in any position is mapped to
            // the full COS node label. Other names are passed to the main form unchanged.
            if (partialSheetName.Contains("COS"))
            {
                // Display Change of State Sheet
                partialSheetName = "Change of State (COS)";
            }
			_parent.DisplaySheet(partialSheetName);
		}

		//-----------------------------------------------------------------------------

        public override bool ConnectToDevice(String port)
		{
            // If the port cannot be opened, no packet is sent and the caller gets false.
            if (!_packetHandler.OpenPort(port))
            {
                return false;
            }

            // Initialise the RTU time. The TCP settings are read by the load that follows the
            // connection, which counts that reply.
            ((Comms.XL4.XL4PacketHandler)_packetHandler).SendReadRtuTime();

            return true;
        }

		//-----------------------------------------------------------------------------

        public override void LoadFromDevice()
        {
            // Marks this as a load, so the last counted reply runs the load-complete steps rather
            // than SaveComplete.
            _fLoading = true;

            // Diagnostics are stopped before the load's read requests are sent.
            StopAllDiagnostics();

            // Read the FirmwareCode Features
            ((Comms.XL4.XL4PacketHandler)_packetHandler).SendReadFirmwareCodeFeatures();
            // The count is reset after the features request is sent and before the sheets add
            // their counts. The features reply itself is never counted.
            _outstandingPacketReplies = 0;

            // Each LoadRTUData sends its read requests and returns how many replies they will
            // produce. For example, if the sheets return 2, 1 and 3, the count becomes 6, and the
            // sixth reply ends the load.
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetBattery.LoadRTUData();
            _outstandingPacketReplies += _sheetLEDMask.LoadRTUData();
            _outstandingPacketReplies += _sheetDLP.LoadRTUData();
            _outstandingPacketReplies += _sheetEthernet.LoadRTUData();
            _outstandingPacketReplies += _sheetIOConfig.LoadRTUData();
            _outstandingPacketReplies += _sheetCOS.LoadRTUData();
            _outstandingPacketReplies += _sheetRS232A.LoadRTUData();
            _outstandingPacketReplies += _sheetRS232B.LoadRTUData();
            _outstandingPacketReplies += _sheetAnalogConfig.LoadRTUData();
            _outstandingPacketReplies += _sheetAnalogCalibration.LoadRTUData();
            // Deadbands are read by the features reply, once the firmware has reported DNP3
            // support.
        }

        /// <summary>
        /// Stops the diagnostics on all three ports. It is called before a device load.
        /// </summary>
        private void StopAllDiagnostics()
        {
            _frmDiagnosticsRS232A.StopDiagnostics();
            _frmDiagnosticsRS232B.StopDiagnostics();
            _frmDiagnosticsRS485.StopDiagnostics();
        }

        /// <summary>
        /// Only the DNP3 flag is kept. The other feature flags in this reply are not used here.
        /// Every features reply rebuilds the whole tree, so the tree always reflects the last reply
        /// received.
        /// </summary>
        private void guiXL4_PacketReadFirmwareCodeFeaturesReply(bool supportsPLC, bool supportsIPB, bool supportsModbus, bool supportsDNP3, bool supportOperatorList, bool supportsSrcDest)
        {
            // This stored flag is what SaveToDevice and PortFunctionAvailable later use to decide
            // whether the deadbands sheet and the DNP3 port rules apply.
            _supportsDNP3 = supportsDNP3;
            if (_supportsDNP3 == true)
            {
                // The features reply comes before the load's other replies, so the deadbands
                // join the load still in progress.
                if (_fLoading == true && _outstandingPacketReplies > 0)
                {
                    // The deadbands reads are added to the live count, so the load does not end
                    // until their replies arrive as well. If the load has already reached zero,
                    // the deadbands are not read at all.
                    _outstandingPacketReplies += _sheetDNP3Deadbands.LoadRTUData();
                }
                BuildDNP3Tree();
            }
            else
            {
                BuildDATRANTree();
            }
        }

		//-----------------------------------------------------------------------------

        public override void SaveToDevice()
		{
            // Marks this as a save, so the final reply calls SaveComplete. It also stops a late
            // features reply from adding deadband reads to this count.
            _fLoading = false;
            // The count is rebuilt from scratch. Any replies still outstanding from an earlier
            // operation are dropped from it.
            _outstandingPacketReplies = 0;

            // Each SaveRTUData sends its writes and returns how many acknowledgements to expect.
            // These arrive through the write-reply events wired in the constructor.
            _outstandingPacketReplies+=_sheetBattery.SaveRTUData();
            _outstandingPacketReplies+=_sheetLEDMask.SaveRTUData();
            _outstandingPacketReplies+=_sheetDLP.SaveRTUData();
            _outstandingPacketReplies+=_sheetEthernet.SaveRTUData();
            _sheetRS485.SaveRTUData();

            // This IO Config sheet must be saved before the COS sheet
            _outstandingPacketReplies+=_sheetIOConfig.SaveRTUData();
            _outstandingPacketReplies+=_sheetCOS.SaveRTUData();
            _outstandingPacketReplies+=_sheetRS232A.SaveRTUData();
            _outstandingPacketReplies += _sheetRS232B.SaveRTUData();
            
            _outstandingPacketReplies += _sheetAnalogConfig.SaveRTUData();
            // Deadbands are written only when the last features reply reported DNP3, matching the
            // tree in which the deadbands sheet is shown.
            if (_supportsDNP3 == true)
            {
                _outstandingPacketReplies += _sheetDNP3Deadbands.SaveRTUData();
            }   
         
            // Now reload changes
            _outstandingPacketReplies += _sheetBattery.LoadRTUData();
            // The saved sheets are read back in the same operation, so a single count covers both
            // the writes and the reads. For example, 4 writes plus 5 reads gives 9, and
            // SaveComplete runs on the ninth reply.
            _outstandingPacketReplies += _sheetLEDMask.LoadRTUData();
            _outstandingPacketReplies += _sheetDLP.LoadRTUData();
            _outstandingPacketReplies += _sheetEthernet.LoadRTUData();
            _outstandingPacketReplies += _sheetIOConfig.LoadRTUData();
            _outstandingPacketReplies += _sheetCOS.LoadRTUData();
            _outstandingPacketReplies += _sheetRS232A.LoadRTUData();
            _outstandingPacketReplies += _sheetAnalogConfig.LoadRTUData();
            if (_supportsDNP3 == true)
            {
                _outstandingPacketReplies += _sheetDNP3Deadbands.LoadRTUData();
            }
        }

		//-----------------------------------------------------------------------------

        public override void PacketReceived()
		{
            // A reply with nothing outstanding is ignored, so the count never goes below zero and
            // completion runs once per operation.
            if (_outstandingPacketReplies == 0)
            {
                return;
            }

            _outstandingPacketReplies--;

            // Completion runs only on the reply that brings the count to zero.
            if (_outstandingPacketReplies > 0)  return;

            if (_fLoading == true)
            {
                // The main form is told first, then the sheets whose displays depend on the full
                // set of loaded data.
                _parent.LoadComplete();
                _sheetOverview.LoadComplete();
                _sheetDLP.LoadComplete();
                _sheetAnalogConfig.LoadComplete();          // analog config may change channels config
                _sheetAnalogCalibration.LoadComplete();     // so reload it once we have channel data
                // The RS485 sheet takes the bus settings the IPB read brought, so that writing
                // everything back sends them unchanged.
                _sheetRS485.SheetSelected();
            }
            else
            {
                // Save completion only notifies the main form. The sheets already got their
                // read-back data during the save.
                _parent.SaveComplete();
            }
		}

        //-----------------------------------------------------------------------------
        
        public string GetMacAddress()
        {
            // Returns an empty string rather than null when no overview sheet exists.
            string ret = string.Empty;

            if (_sheetOverview != null)
            {
                ret = _sheetOverview.MACAddress;
            }

            return ret;
        }

        /// <summary>
        /// RTUTime and IssueRev read straight from the overview sheet, so they hold whatever the
        /// last load filled in.
        /// </summary>
        public DateTime RTUTime
        {
	        get
	        {
                return _sheetOverview.RTUTime;
	        }
        }

        public string IssueRev
        {
	        get
	        {
                return _sheetOverview.IssueRev;
	        }
        }

        /// <summary>
        /// The network values come from the Ethernet sheet's current contents, which may include
        /// edits not yet saved to the device.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return _sheetEthernet.IPAddress;
            }
        }

        public string NetMask
        {
            get
            {
                return _sheetEthernet.NetMask;
            }
        }

        public string Gateway
        {
            get
            {
                return _sheetEthernet.Gateway;
            }
        }

        /// <summary>
        /// Gives callers the analog properties held by the hardware configuration sheet.
        /// </summary>
        public sheetAnalogProperties GetAnalogProperties()
        {
            return _sheetAnalogConfig.AnalogProperties;
        }

        public void ShowDiagnostics(frmDiagnostics.PacketDiagnostics diagType)
        {
            // Each port has its own form. The type is set before Show, so the form opens already
            // set up for its port. Any other diagnostic type is ignored.
            switch (diagType)
            {
                case frmDiagnostics.PacketDiagnostics.RS232A:
                    {
                        _frmDiagnosticsRS232A.SetDiagType(diagType);
                        _frmDiagnosticsRS232A.Show();
                        // BringToFront raises a form that was already open behind other windows.
                        _frmDiagnosticsRS232A.BringToFront();
                        break;
                    }

                case frmDiagnostics.PacketDiagnostics.RS232B:
                    {
                        _frmDiagnosticsRS232B.SetDiagType(diagType);
                        _frmDiagnosticsRS232B.Show();
                        _frmDiagnosticsRS232B.BringToFront();
                        break;
                    }

                case frmDiagnostics.PacketDiagnostics.RS485:
                    {
                        _frmDiagnosticsRS485.SetDiagType(diagType);
                        _frmDiagnosticsRS485.Show();
                        _frmDiagnosticsRS485.BringToFront();
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// These Update methods forward to the IO config sheet. The arrays are passed by ref, so
        /// the sheet can replace the caller's array as well as its contents.
        /// </summary>
        public void UpdateCOSInformation(ref SingleCOS[] cosInfo)
        {
            _sheetIOConfig.UpdateCOSInformation(ref cosInfo);
        }

	    public void UpdateDIInformation(ref SingleDIPoint[] diPoints)
        {
            _sheetIOConfig.UpdateDIInformation(ref diPoints);
        }

        public void UpdateNDIInformation(ref SingleNDIPoint[] diPoints)
        {
            _sheetIOConfig.UpdateNDIInformation(ref diPoints);
        }
        
        public void UpdateDOInformation(ref SingleDOPoint[] doPoints)
        {
            _sheetIOConfig.UpdateDOInformation(ref doPoints);
        }
        
        public void UpdateNDOInformation(ref SingleNDOPoint[] doPoints)
        {
            _sheetIOConfig.UpdateNDOInformation(ref doPoints);
        }
        
        public void UpdateAIInformation(ref SingleAIPoint[] aiPoints)
        {
            _sheetIOConfig.UpdateAIInformation(ref aiPoints);
        }

        public void UpdateNAIInformation(ref SingleNAIPoint[] aiPoints)
        {
            _sheetIOConfig.UpdateNAIInformation(ref aiPoints);
        }
        
        public void UpdateAOInformation(ref SingleAOPoint[] aoPoints)
        {
            _sheetIOConfig.UpdateAOInformation(ref aoPoints);
        }

        public void UpdateNAOInformation(ref SingleNAOPoint[] aoPoints)
        {
            _sheetIOConfig.UpdateNAOInformation(ref aoPoints);
        }

        public void UpdateDNP3DeadbandInformation(ref SingleDNP3Deadband[] dnpDeadband)
        {            
            _sheetIOConfig.UpdateDNP3DeadbandInformation(ref dnpDeadband);
        }

        /// <summary>
        /// The master address and IPB module data are also held by the IO config sheet, and modules
        /// are stored and retrieved by their byte address.
        /// </summary>
        public void UpdateMasterAddress(int masterAddress)
        {
            _sheetIOConfig.UpdateMasterAddress(masterAddress);
        }

        public void UpdateIPBModules(byte moduleAddress, IPBModule module)
        {
            _sheetIOConfig.UpdateIPBModules(moduleAddress, module);
        }

        public IPBModule RetrieveIPBModule(byte moduleAddress)
        {
            return _sheetIOConfig.RetrieveIPBModule(moduleAddress);
        }

        /// <summary>
        /// The RS485 bus settings live on the IO config sheet, not on the RS485 sheet. The RS485
        /// sheet reads them after a load through SheetSelected.
        /// </summary>
        public void GetRS485PortSettings(out byte baudRate, out byte timeout, out byte numRetries)
        {
            _sheetIOConfig.GetRS485PortSettings(out baudRate, out timeout, out numRetries);
        }

        public void SetRS485PortSettings(byte baudRate, byte timeout, byte numRetries)
        {
            _sheetIOConfig.SetRS485PortSettings(baudRate, timeout, numRetries);
        }

        public void UpdateSlaveRadioMask(ref SlaveRadioMask[] slaveRadioRTUs)
        {
            _sheetIOConfig.UpdateSlaveRadioMask(ref slaveRadioRTUs);
        }

        /// <summary>
        /// The port status strings come straight from each port's sheet.
        /// </summary>
        public string GetRS232APortStatus()
        {
            return _sheetRS232A.GetPortStatus();
        }

        public string GetRS232BPortStatus()
        {
            return _sheetRS232B.GetPortStatus();
        }

        public string GetEthernetPortStatus()
        {
            return _sheetEthernet.GetPortStatus();
        }

        /// <summary>
        /// Turns the function name selected on the port's sheet back into its device type. A name
        /// with no matching entry gives NOTCNFG.
        /// </summary>
        public Comms.XL4.XL4PacketHandler.PortDeviceType GetRS232APortDeviceType()
        {
            return PortFunctionIdFromName(_sheetRS232A.PortFunction);
        }

        public Comms.XL4.XL4PacketHandler.PortDeviceType GetRS232BPortDeviceType()
        {
            return PortFunctionIdFromName(_sheetRS232B.PortFunction);
        }

        public Comms.XL4.XL4PacketHandler.PortDeviceType GetEthernetPortDeviceType()
        {
            return PortFunctionIdFromName(_sheetEthernet.PortFunction);
        }

	    //-----------------------------------------------------------------------------

        public override void SaveToDisk(IniFile saveFile)
		{
            // All sheets write to the same IniFile in this order. LoadFromDisk reads the same
            // sheets except the overview.
            _sheetOverview.SaveToDisk(saveFile);
            _sheetBattery.SaveToDisk(saveFile);
		    _sheetLEDMask.SaveToDisk(saveFile);
            _sheetIOConfig.SaveToDisk(saveFile);
            _sheetRS232A.SaveToDisk(saveFile);
            _sheetRS232B.SaveToDisk(saveFile);
            _sheetRS485.SaveToDisk(saveFile);
            _sheetEthernet.SaveToDisk(saveFile);
            _sheetCOS.SaveToDisk(saveFile);
            _sheetAnalogConfig.SaveToDisk(saveFile);
            _sheetDLP.SaveToDisk(saveFile);
            // Deadbands are always written to disk, whether or not the last device reported DNP3.
            _sheetDNP3Deadbands.SaveToDisk(saveFile);
        }

        public override void LoadFromDisk(IniFile loadFile)
		{
			_sheetBattery.LoadFromDisk(loadFile);
		    _sheetLEDMask.LoadFromDisk(loadFile);
            _sheetIOConfig.LoadFromDisk(loadFile);
            _sheetRS232A.LoadFromDisk(loadFile);
            _sheetRS232B.LoadFromDisk(loadFile);
            _sheetRS485.LoadFromDisk(loadFile);
            _sheetEthernet.LoadFromDisk(loadFile);
            _sheetCOS.LoadFromDisk(loadFile);
            _sheetAnalogConfig.LoadFromDisk(loadFile);
            _sheetDLP.LoadFromDisk(loadFile);
            _sheetDNP3Deadbands.LoadFromDisk(loadFile);
            // The comms overview is refreshed last, after every port sheet has taken its values
            // from the file.
            _sheetCommsOverview.UpdateDisplay();
		}

        private void InitialisePortFunctions()
        {
            // The table is rebuilt on each call. Hashtable.Add throws on a repeated key, so each
            // device type can appear only once.
            _htPortFunctions = new Hashtable();

            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.RADIO_CONFIG,         new portFnRadioConfig(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.PACKET_CONFIG,        new portFnPacketConfig(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            // The NOTCNFG entry is a plain base object, and every lookup below falls back to it.
            // It must stay in the table, or those fallbacks would fail.
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG,              new portFnBase());
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.DNP3,                 new portFnDNP3(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.PLCMOD,               new portFnPLC(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS,               new portFnModbusSlave(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP,     new portFnModbusMaster(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.BASECOMS,             new portFnDATRANBaseComms(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.TAIT_FFSK_DATA,       new portFnTaitDataRadio(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.RADIO_RS232A,         new portFnIPBDataRadio(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.Q71_RADIO,            new portFnQ71FSDKRadio(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.RADIO_FSK,            new portFnRadioTelephone(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.LINE,                 new portFnDirectLine(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.SLAVERADIO,           new portFnSlaveRadio(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.MODEM,                new portFnTelephoneModem(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.EM770W,               new portFnEM770W(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.VELLAZA_TELIT,          new portFnVellaZaTelit(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
            _htPortFunctions.Add(Comms.XL4.XL4PacketHandler.PortDeviceType.SDI12,                new portFnSDI12(this, (Comms.XL4.XL4PacketHandler)_packetHandler));
        }

        public String PortFunctionNameFromId(Comms.XL4.XL4PacketHandler.PortDeviceType portFunctionId)
        {
            // Ids missing from the table fall back to NOTCNFG, so this always returns the name of
            // some entry.
            if (_htPortFunctions.ContainsKey(portFunctionId) == false)
            {
                // Bad port function id, set it to unknown
                portFunctionId = Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG;
            }

            return (_htPortFunctions[portFunctionId] as portFnBase).PortFunctionName;
        }

        public portFnBase PortFunctionFromId(Comms.XL4.XL4PacketHandler.PortDeviceType portFunctionId)
        {
            // Same fallback as PortFunctionNameFromId, returning the object itself.
            if (_htPortFunctions.ContainsKey(portFunctionId) == false)
            {
                // Bad port function id, set it to unknown
                portFunctionId = Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG;
            }

            return _htPortFunctions[portFunctionId] as portFnBase;
        }

        public portFnBase PortFunctionFromName(String portFunctionName)
        {
            // look for port function name
            foreach (portFnBase portFunctionInfo in _htPortFunctions.Values)
            {
                if (portFunctionInfo.PortFunctionName == portFunctionName)
                {
                    return portFunctionInfo;
                }
            }

            // A name with no match gives the NOTCNFG object instead of null.
            return _htPortFunctions[Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG] as portFnBase;
        }

        public Comms.XL4.XL4PacketHandler.PortDeviceType PortFunctionIdFromName(String portFunctionName)
        {
            // look for port function name
            foreach (Comms.XL4.XL4PacketHandler.PortDeviceType portFunctionId in _htPortFunctions.Keys)
            {
                if ((_htPortFunctions[portFunctionId] as portFnBase).PortFunctionName == portFunctionName)
                {
                    return portFunctionId; 
                }
            }

            return Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG;
        }

        public bool PortFunctionAvailable(Comms.XL4.XL4PacketHandler.PortDeviceType portFunctionId)
        {
            // Not configured is always allowed, so any number of ports can be left unconfigured.
            if (portFunctionId == Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG)
                return true;

            // A function is refused if any of the three ports already shows its name, so two ports
            // cannot hold the same function. This holds both online and offline.
            if (_sheetEthernet.PortFunction == PortFunctionNameFromId(portFunctionId))
                return false;
            if (_sheetRS232A.PortFunction == PortFunctionNameFromId(portFunctionId))
                return false;
            if (_sheetRS232B.PortFunction == PortFunctionNameFromId(portFunctionId))
                return false;

            // Offline, only the one-port-per-function rule applies. The ESN and firmware checks
            // below need device data.
            if(IsOnline == false)   
                return true;

            // Online, these four functions also need the matching ESN option. For example, MODBUS
            // is refused when the ModbusSlave option is not supported.
            if (portFunctionId == Comms.XL4.XL4PacketHandler.PortDeviceType.PLCMOD &&
                _sheetESN.IsOptionSupported(sheetESN.ESNOptions.DF1) == false)
                return false;
            if (portFunctionId == Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS &&
                _sheetESN.IsOptionSupported(sheetESN.ESNOptions.ModbusSlave) == false)
                return false;
            if (portFunctionId == Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP &&
                _sheetESN.IsOptionSupported(sheetESN.ESNOptions.ModbusMaster) == false)
                return false;
            if (portFunctionId == Comms.XL4.XL4PacketHandler.PortDeviceType.SLAVERADIO &&
                _sheetESN.IsOptionSupported(sheetESN.ESNOptions.SlaveRadio) == false)
                return false;

            // DNP3 firmware allows only DNP3, MODBUS and MODBUS_SLAVELOOP. For example, LINE is
            // refused online on such a device even when no port uses it.
            if (SupportsDNP3 == true)
            {
                switch (portFunctionId)
                {
                    case Comms.XL4.XL4PacketHandler.PortDeviceType.DNP3:
                    case Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS:
                    case Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP:
                        return true;

                    default:
                        return false;
                }
            }
            else
            {
                // Firmware without DNP3 refuses only DNP3 here. All other functions that got this
                // far are allowed.
                if (SupportsDNP3 == false && portFunctionId == Comms.XL4.XL4PacketHandler.PortDeviceType.DNP3)
                    return false;
            }

            return true;
        }
	}

	//-----------------------------------------------------------------------------
} // namespace Workbench.XL4
