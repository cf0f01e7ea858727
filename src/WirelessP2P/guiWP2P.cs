/*
 * Device handler that owns one packet handler, shares it with the overview, settings and firmware
 * sheets, and lists those sheets and label printing in the main tree. Loads and saves are tracked
 * by adding up the request counts each sheet returns. Every reply or reply failure lowers that
 * count, and at zero the main form is told whether a load or a save has finished.
 */
#region Using directives

using System.Drawing;
using System.Windows.Forms;

using Workbench.HandlerBase;
using Comms.WirelessP2P;

using FlashMagicARMCortexNET;
using Workbench.Base;
#endregion

namespace Workbench.WirelessP2P
{
	public class guiWP2P : DeviceHandlerBase
	{
		#region Member variables
		private	sheetOverview		_sheetOverview	;
		private sheetSettings		_sheetSettings		;		
		private sheetPrinting		_sheetPrinting		;
		private	sheetARMCortexProgram	_sheetProgram	;

		/// <summary>
		/// Replies still awaited. For example, overview returning 2 and settings 3 gives 5, and the
		/// fifth reply triggers completion.
		/// </summary>
		private int _outstandingPacketReplies = 0;
		/// <summary>
		/// Decides whether reaching zero reports LoadComplete or SaveComplete.
		/// </summary>
		private bool _fLoading = false;
		#endregion

		#region Construction & Initialisation
		public override string DeviceName
		{
			get {return "Wireless Point to Point";}
		}

		public override string DeviceShortName
		{
			get {return "WPP";}
		}

		public override string DeviceMenuName
		{
			get {return "Wireless Point to Point";}
		}

		public override string ProductId
		{
			get {return "0x0010";}
		}

		public guiWP2P(frmMain parent)
		{
			_parent = parent;
			_packetHandler = new WP2PPacketHandler();
			_packetHandler.USBDisconnected += new Comms.Base.USBDisconnectedDelegate(_packetHandler_USBDisconnected);
			_packetHandler.PacketReplyFailure +=new Comms.Base.PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);
			
			_sheetOverview = new sheetOverview(this, (WP2PPacketHandler)_packetHandler);	
			_sheetSettings = new sheetSettings(this, (WP2PPacketHandler)_packetHandler);
			_sheetPrinting = new sheetPrinting(this);

			_sheetProgram = new sheetARMCortexProgram(this, _packetHandler, 12, (Devices)4007, new string[]{"71569451","624955435"}); 
		}

		private void _packetHandler_PacketReplyFailure(string Reason)
		{
			// A failed reply counts as received so a load or save cannot stall waiting for it;
			// when nothing is outstanding the failure is ignored.
			if(_outstandingPacketReplies > 0)
			PacketReceived();
		}

		private void _packetHandler_USBDisconnected()
			{
			_parent.MakeOffline(true);
			}
		

		public override void Initialise()
		{
			_parent.InitTreeView();
			// The Categories root also opens the overview sheet; the other pages hang beneath it.
			TreeNode tn1			= _parent.AddTreeNode("Categories",	_sheetOverview, 0, null);
			_parent.AddTreeNode("Overview",							_sheetOverview, 5, tn1);
			_parent.AddTreeNode("Settings",							_sheetSettings, 3, tn1);
			_parent.AddTreeNode("Label Printing",					_sheetPrinting, 13, tn1);
			_parent.AddTreeNode("Firmware Upgrade",					_sheetProgram, 14, tn1);
			
			_parent.EndInitTreeView();
			
		}

		public override bool ConnectToDevice(string port)
		{
			return _packetHandler.OpenPort(port);
		}

		public override void LoadFromDevice()
		{
			_fLoading = true;
			// Reset before adding, so counts left from an unfinished operation are discarded.
			_outstandingPacketReplies = 0;
			_outstandingPacketReplies += _sheetOverview.LoadRTUData();
			_outstandingPacketReplies += _sheetSettings.LoadRTUData();
		}
		
		public override void SaveToDevice()
		{
			_fLoading = false;
			_outstandingPacketReplies = 0;
			_outstandingPacketReplies += _sheetSettings.SaveRTUData();
			// Settings are read back after writing, so completion waits for both the write replies
			// and the reread replies.
			_outstandingPacketReplies += _sheetSettings.LoadRTUData();
		}

		public override void DisconnectFromDevice()
		{
			base.DisconnectFromDevice ();
		
			if(_sheetOverview != null)
			{
				// The placeholder replaces the last MAC before the printing sheet is
				// re-initialised.
				_sheetOverview.MACAddress = "??????";
				ForceGridRefresh();
			}
			if(_sheetPrinting != null)
			{
			_sheetPrinting.Initialise();
			}
		}

		#endregion
		#region Packet Handlers

		public override  void PacketReceived()
		{
			// Stray replies while idle are ignored, which keeps the counter from going negative.
			if(_outstandingPacketReplies==0)
			{
				return;
			}
		
			_outstandingPacketReplies--;
			if(_outstandingPacketReplies == 0)
			{
				if(_fLoading)
				{
					// The printing sheet is refreshed only after every load reply has arrived.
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

		#region Public methods

		/// <summary>
		/// Returns an empty string if the overview sheet is absent.
		/// </summary>
		public string GetMacAddress()
		{
			string mac = string.Empty;

			if(_sheetOverview != null)
				mac = _sheetOverview.MACAddress;

			return mac;
		}

		public string GetRadioCode()
		{
			string code = string.Empty;

			if(_sheetSettings != null)
				code = _sheetSettings.RadioCode;

			return code;
			
		}

		public string GetSlaveId()
		{
			string code = string.Empty;

			if(_sheetSettings != null)
				code = _sheetSettings.SlaveId.ToString();

			return code;
		}
		#endregion
		#region Local methods

		/// <summary>
		/// Only the settings sheet takes part in saving to and loading from a file.
		/// </summary>
		public override void SaveToDisk(VellaZa.Controls.IniFile saveFile)
		{
			_sheetSettings.SaveToDisk(saveFile);
		}

		public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
		{
			_sheetSettings.LoadFromDisk(loadFile);

		}
		#endregion



	}
}
