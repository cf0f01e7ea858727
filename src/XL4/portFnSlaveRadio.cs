/*
 * Shows and stores a master's slave radio settings in a property grid. These cover the
 * communications method, poll rate, who controls outputs and acknowledges change of state, global
 * polling and forwarding switches, and per-slave polling and forwarding checkboxes. Per-slave
 * state is held twice: as SlaveRadioMask objects edited in the grid, and as two bitmask bytes used
 * in packets and the ini file. ByteToMaskArray and MaskArrayToByte convert between the two and
 * must run whenever one side changes. Values arrive from a device reply or an ini file and leave
 * in a write packet or the ini file, with four booleans packed into one flags byte.
 */
#region Using directives

using System;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using Workbench.HandlerBase;
using Comms.XL4;

#endregion

namespace Workbench.XL4
{
	public class portFnSlaveRadio : portFnBase
	{
		public override string PortFunctionName
		{
			get { return _portFnName; }
		}
		
		private const string _portFnName = "Slave Radio";
		private const string Category = "Slave Radio";
				
		#region Enums

		/// <summary>
		/// Values travel as the radioComms byte and are compared with the grid's displayed index,
		/// so order and numbers must stay in step.
		/// </summary>
		public enum SlaveCommsMethod
			{
			[Description("Not Configured")]
			NotConfigured = 0,
			[Description("Tait Data Radio")]
			TaitDataRadio = 1,
			[Description("Q71 FSK Radio")]
			Q71 = 2,
			[Description("Serial RS232 / QDR")]
			Serial = 3,
			[Description("Q22C FSK Radio")]
			Q22C = 4
			}

		#endregion

		#region Member Variables
		
		private SlaveCommsMethod _slaveCommsMethod;
		private XL4PacketHandler.PollingPeriods _pollRate = XL4PacketHandler.PollingPeriods.sec15;
		private bool _outputsByDATRAN;
		private bool _cosAckByDATRAN;

		private bool _slavePolling = true;
	    private bool _slaveForwarding = true;

		/// <summary>
		/// Built by the parent, one entry per slave module; entry i maps to bit i of both masks.
		/// </summary>
		private SlaveRadioMask[] _slaveRadioMask;
		/// <summary>
		/// A set bit means enabled; 0xFF enables all eight slots.
		/// </summary>
		private byte _pollMask = 0xFF;
		private byte _forwardMask = 0xFF;

		/// <summary>
		/// Grid id of the Communications Method row, -1 until the grid is built.
		/// </summary>
		private int			_commsMethodPropId = -1;		
		#endregion
				
		#region UI Hooks
			
		private WorkshopPropertyGrid.WorkshopPropertyGrid	_wpgSettings;
		private XL4PacketHandler		_packetHandler;	
		private guiXL4				_parent;
		#endregion
		
		#region Construction
			
		public portFnSlaveRadio(guiXL4 parent, XL4PacketHandler packetHandler)
		{
			_packetHandler = packetHandler;
			_parent = parent;

			// Device replies update the fields through this handler even before any grid exists.
			_packetHandler.PacketReadSlaveRadioConfigReply +=new PacketReadSlaveRadioConfigReplyDelegate(_packetHandler_PacketReadSlaveRadioConfigReply);

		}
		#endregion

		#region Method Implementaitons
		public override void DefaultSettings()
		{
			// The per-slave array is left alone; the all-ones masks turn every entry on at the
			// next ByteToMaskArray.
			_slaveCommsMethod = SlaveCommsMethod.NotConfigured;
			_pollRate = XL4PacketHandler.PollingPeriods.sec15;
			_outputsByDATRAN = false;
			_cosAckByDATRAN = false;

			_slavePolling = true;
			_slaveForwarding = true;
			_pollMask = 0xFF;
			_forwardMask = 0xFF;
		}		
	
		public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, VisualHint.SmartPropertyGrid.PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
		{	
			_wpgSettings = wpgSettings;
			// Captured before id advances, so it identifies the first row appended below.
			_commsMethodPropId = id;

			// Strings such as CommsMethod name the public properties the grid binds to, so
			// renaming a property breaks its row.
			_wpgSettings.AppendProperty(rootEnum, id++, "Communications Method", this, "CommsMethod", "Select the method of communication that is used between the Master RTU and the Slave RTUs");
			_wpgSettings.AppendProperty(rootEnum, id++, "Poll Rate", this, "PollRate", "How often the slave RTUs are polled for IO changes");
			_wpgSettings.AppendProperty(rootEnum, id++, "Outputs Controlled By", this, "OutputsControlledBy", "Should slave RTU outputs be controlled by DATRAN or the Master RTU?");
			_wpgSettings.AppendProperty(rootEnum, id++, "Change of State Acked By", this, "COSAckedBy", "Should slave RTU change of state packets be acknowledged by DATRAN or the Master RTU?");

			_wpgSettings.AppendProperty(rootEnum, id++, "Enable Slave RTU Polling", this, "Polling", "If selected the Slave RTUs will be polled if their individual polling setting is set.");
			_wpgSettings.AppendProperty(rootEnum, id++, "Enable Slave RTU Forwarding", this, "Forwarding", "If selected the Slave RTUs will be forwarded packets if their individual forwarding setting is set.");

			_parent.UpdateSlaveRadioMask(ref _slaveRadioMask);

			ByteToMaskArray();

			string _category = "None";
			// A new root category starts whenever the category text changes, so only adjacent
			// entries share a heading. Reassigning rootEnum puts the following rows under that
			// heading.
			for (int i=0; i < _slaveRadioMask.GetLength(0); i++ )
                {
				if(_slaveRadioMask[i].Category()!=_category )
					{
					_category = _slaveRadioMask[i].Category();
					rootEnum = wpgSettings.AppendRootCategory(id++, _category);
					}
				
				_wpgSettings.AppendProperty(rootEnum, id++, "Polling", _slaveRadioMask[i], "Polling", "Enables polling of this RTU.");
				_wpgSettings.AppendProperty(rootEnum, id++, "Forwarding", _slaveRadioMask[i], "Forwarding", "Enables packet forwarding to this RTU.");
				}




			if(loadFromRTU)
				{
				// The reply arrives later through the reply handler, which overwrites the fields
				// and refreshes the grid.
				_packetHandler.SendReadSlaveRadioConfig();
				}

			// Called with true here and after loads; PropertyChanged passes false when the user
			// picks a method.
			EnableCommsSettings(true);

		}

		public override void PropertyChanged(int propId)
			{
			if(_wpgSettings == null)
				return;

			// Only a change of communications method adjusts the serial settings.
			if(propId == _commsMethodPropId )
				{
				EnableCommsSettings(false);
				}
			}

		private void EnableCommsSettings(bool enableOnly)
			{
			PropertyEnumerator comms = _wpgSettings.FindProperty(_commsMethodPropId);
			if(comms.Property == null)
				return;
			
			// Relies on the choices being listed in declaration order, 0 to 4.
			switch(comms.Property.Value.SelectedDisplayedValueIndex)
				{
				case (int)SlaveCommsMethod.TaitDataRadio:
					// Each value is paired with a flag; this preset is 2400 baud, no parity, one
					// stop bit and no flow control.
					SetBaudParityFlow(enableOnly, _wpgSettings, 
						XL4PacketHandler.RS232BaudRates.Baud2400, false,
						XL4PacketHandler.RS232Parity.ParityNone, false,
						XL4PacketHandler.RS232StopBits.StopBits1, false,
						XL4PacketHandler.RS232FlowControl.FlowNone, false);
					break;

				case (int)SlaveCommsMethod.Q71:
					SetBaudParityFlow(enableOnly, _wpgSettings, 
						XL4PacketHandler.RS232BaudRates.Baud1200, false,
						XL4PacketHandler.RS232Parity.ParityOdd, true,
						XL4PacketHandler.RS232StopBits.StopBits1, true,
						XL4PacketHandler.RS232FlowControl.FlowNone, false);
					break;

				case (int)SlaveCommsMethod.Q22C:
					SetBaudParityFlow(enableOnly, _wpgSettings, 
						XL4PacketHandler.RS232BaudRates.Baud1200, true,
						XL4PacketHandler.RS232Parity.ParityOdd, true,
						XL4PacketHandler.RS232StopBits.StopBits1, true,
						XL4PacketHandler.RS232FlowControl.FlowNone, false);
					break;

				// NotConfigured and Serial both land here: 9600 baud, no parity, one stop bit and
				// no flow control, with every flag true.
				default:
					SetBaudParityFlow(enableOnly, _wpgSettings, 
						XL4PacketHandler.RS232BaudRates.Baud9600, true,
						XL4PacketHandler.RS232Parity.ParityNone, true,
						XL4PacketHandler.RS232StopBits.StopBits1, true,
						XL4PacketHandler.RS232FlowControl.FlowNone, true);
					break;

				}
			}

		public override void SaveDeviceFunctionSpecificProperties()
		{
			WriteSlaveRadioSettings();
		}

		private void ByteToMaskArray()
			{
			if(_slaveRadioMask == null)
				return;

			// Walks upward from bit 0. For example, a poll mask of 0x05 turns polling on for
			// entries 0 and 2 and off for entry 1; entries past index 7 read as off.
			int mask = 0x01;
			
			for(int i=0; i<_slaveRadioMask.GetLength(0); i++)
				{
				_slaveRadioMask[i].Polling = !((_pollMask & mask)==0);
				_slaveRadioMask[i].Forwarding = !((_forwardMask & mask)==0);
				mask *=2;
				}

			}

		private void MaskArrayToByte()
			{
			if(_slaveRadioMask == null)
				return;

			
			// Starts with all bits set and clears only the bits of entries that are switched off.
			// For example, three entries with entry 1 not forwarding give 0xFD, and bits with no
			// entry stay 1.
			_pollMask = 0xFF;
			_forwardMask = 0xFF;

			int mask = 0x01;

			for(int i=0; i<_slaveRadioMask.GetLength(0); i++)
				{
				if(_slaveRadioMask[i].Polling == false)
					_pollMask &= (byte)(~mask);
				if(_slaveRadioMask[i].Forwarding == false)
					_forwardMask &= (byte)(~mask);

				mask *=2;
				}
			}
	

		#endregion

		#region Packet Handlers
			
		private void _packetHandler_PacketReadSlaveRadioConfigReply(XL4PacketHandler.PollingPeriods pollRate, byte radioFlags, byte pollMask, byte forwardMask, byte radioComms)
		{
			_pollRate = pollRate;
			// The raw byte is taken as the enum value, the same encoding WriteSlaveRadioSettings
			// sends.
			_slaveCommsMethod = (SlaveCommsMethod) radioComms;

			_pollMask = pollMask;
			_forwardMask = forwardMask;
			ByteToMaskArray();

			// Flag bits are 0x01 polling, 0x02 forwarding, 0x04 outputs by DATRAN and 0x08 change
			// of state acked by DATRAN; other bits are ignored.
			_slavePolling = !((radioFlags & 0x01)==0);
			_slaveForwarding = !((radioFlags & 0x02)==0);

			_outputsByDATRAN = !((radioFlags & 0x04)==0);
			_cosAckByDATRAN = !((radioFlags & 0x08)==0);

			if(_wpgSettings != null)
				{
				EnableCommsSettings(true);
				_wpgSettings.Refresh();
				}

		}
		#endregion

		#region Local Methods

		
		private void WriteSlaveRadioSettings()
		{
			// Packs the bits the reply handler unpacks. For example, polling on, forwarding off
			// and outputs by DATRAN give 0x05.
			byte radioFlags = 0;

			if(_slavePolling)
				radioFlags |= 0x01;
			if(_slaveForwarding)
				radioFlags |= 0x02;
			if(_outputsByDATRAN)
				radioFlags |= 0x04;
			if(_cosAckByDATRAN)
				radioFlags |= 0x08;

			// Folds checkbox edits into the mask bytes before they are sent.
			MaskArrayToByte();

			_packetHandler.SendWriteSlaveRadioConfig(_pollRate, radioFlags, _pollMask, _forwardMask, (byte)CommsMethod);
		}

		public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
		{
			// Missing keys fall back to the DefaultSettings values; the poll rate is stored as the
			// enum's integer value.
			_pollRate = (XL4PacketHandler.PollingPeriods) loadFile.IniReadInt("Slave Radio", "Poll Rate (s)", 15);

			_slavePolling = loadFile.IniReadBool("Slave Radio", "Polling", true);
			_slaveForwarding = loadFile.IniReadBool("Slave Radio", "Forwarding", true);

			string pm = loadFile.IniReadValue("Slave Radio", "Poll Mask", "FF");
			// Masks are hex text such as FD; byte.Parse throws on non-hex text or values above FF.
			_pollMask = byte.Parse(pm, System.Globalization.NumberStyles.HexNumber);

			pm = loadFile.IniReadValue("Slave Radio", "Forward Mask", "FF");
			_forwardMask = byte.Parse(pm, System.Globalization.NumberStyles.HexNumber);

			_outputsByDATRAN = loadFile.IniReadBool("Slave Radio", "Datran Controls Outputs", false);
			_cosAckByDATRAN = loadFile.IniReadBool("Slave Radio", "Datran ACKs CoSs", false);

			_slaveCommsMethod = loadFile.IniReadEnum("Slave Radio", "Communication Method", SlaveCommsMethod.NotConfigured);
		

			// The array is fetched again from the parent and then filled from the masks just read.
			_parent.UpdateSlaveRadioMask(ref _slaveRadioMask);
			ByteToMaskArray();
			if(_wpgSettings != null)
				{
				EnableCommsSettings(true);
				_wpgSettings.Refresh();
				}

		}

		public override void SaveToDisk(VellaZa.Controls.IniFile saveFile)
		{
			// Grid edits are folded into the masks first so the file matches the checkboxes.
			MaskArrayToByte();

			saveFile.IniWriteValue("Slave Radio", "Poll Rate (s)", ((int) _pollRate).ToString());
			saveFile.IniWriteValue("Slave Radio", "Polling", _slavePolling.ToString());
			saveFile.IniWriteValue("Slave Radio", "Forwarding", _slaveForwarding.ToString());
			// Format X writes 0x05 as 5, which LoadFromDisk parses back as hex.
			saveFile.IniWriteValue("Slave Radio", "Poll Mask", _pollMask.ToString("X"));
			saveFile.IniWriteValue("Slave Radio", "Forward Mask", _forwardMask.ToString("X"));
			saveFile.IniWriteValue("Slave Radio", "Datran Controls Outputs", _outputsByDATRAN.ToString());
			saveFile.IniWriteValue("Slave Radio", "Datran ACKs CoSs", _cosAckByDATRAN.ToString());

			saveFile.IniWriteEnum("Slave Radio", "Communication Method", _slaveCommsMethod);
		}
		#endregion

		#region Properties
	
		[TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public SlaveCommsMethod CommsMethod
		{
			get { return _slaveCommsMethod;}
			set	{ _slaveCommsMethod = value; }
		}
		
		[TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public XL4PacketHandler.PollingPeriods PollRate
		{
			get { return _pollRate;	}
			set	{ _pollRate = value; }
		}

		[PropertyValueDisplayedAs(new string[]{"DATRAN", "Master RTU"})]
		public bool OutputsControlledBy
		{
			get { return _outputsByDATRAN;}
			set	{ _outputsByDATRAN = value; }
		}

		[PropertyValueDisplayedAs(new string[]{"DATRAN", "Master RTU"})]
		public bool COSAckedBy
		{
			get { return _cosAckByDATRAN; }
			set	{ _cosAckByDATRAN = value; }
		}

		[PropertyLook(typeof(PropertyCheckboxLook)), PropertyFeel("checkbox")]
		[PropertyValueDisplayedAs(new string[]{"On", "Off"})]
			public bool Polling
		{
			get { return _slavePolling; }
			set	{ _slavePolling = value; }
		}

		[PropertyLook(typeof(PropertyCheckboxLook)), PropertyFeel("checkbox")]
		[PropertyValueDisplayedAs(new string[]{"On", "Off"})]
		public bool Forwarding
		{
			get { return _slaveForwarding; }
			set	{ _slaveForwarding = value; }
		}
		#endregion
	}

	public class SlaveRadioMask
	{
		private bool	_polling;
		private bool	_forwarding;
		private string	_category = "none";
	
		[PropertyLook(typeof(PropertyCheckboxLook)), PropertyFeel("checkbox")]
		[PropertyValueDisplayedAs(new string[]{"On", "Off"})]
		public bool Polling
		{
			get { return _polling; }
			set { _polling = value; }
		}

		[PropertyLook(typeof(PropertyCheckboxLook)), PropertyFeel("checkbox")]
		[PropertyValueDisplayedAs(new string[]{"On", "Off"})]
		public bool Forwarding
		{
			get { return _forwarding; }
			set { _forwarding = value; }
		}

		/// <summary>
		/// The category is the module name plus address; for example, name Pump and address 3 give
		/// "Pump (Addr:3)", which heads that slave's rows in the grid.
		/// </summary>
		public SlaveRadioMask(string ModuleName, int ModuleAddr)
			{
			_category = String.Format("{0} (Addr:{1})", ModuleName, ModuleAddr);
			}

		public string Category()
			{
			return _category;
			}


	}

}
