/*
 * A settings sheet for serial port RS232B of an XL4 RTU. It keeps the port function, baud rate,
 * parity, stop bits, flow control and RTS delay in a sheetRS232BProperties object shown in a
 * property grid, and hands function-specific properties to the port function object the parent
 * looks up by name. Settings read from the RTU arrive through the packet handler's reply event,
 * which fills the properties and rebuilds the grid. WriteRS232Settings sends them back only while
 * online. Changing the port function rebuilds the grid, applies that function's default baud and
 * parity, and writes to the RTU; settings also round-trip through an INI file.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WorkshopPropertyGrid;
using VisualHint.SmartPropertyGrid;
using VellaZa.Controls;
using Comms.XL4;
using Workbench.HandlerBase;
using Workbench.XL4;
using Port = Workbench.XL4.portFnBase;

using Workbench.Controls;

namespace Workbench.XL4
{
	public class sheetRS232B : CustomSheetBase
	{
		/// <summary>
		/// INI section under which SaveToDisk and LoadFromDisk keep this port's keys; the legacy
		/// flow-control key is read from a different section.
		/// </summary>
		const string Category	= "FSK";

		private guiXL4 _parent;
		private XL4PacketHandler _packetHandler;
		private sheetRS232BProperties _rs232BProperties;

		/// <summary>
		/// True only inside LoadFromDisk, set and cleared by try/finally, so
		/// pgSettings_PropertyChanged ignores the grid events raised while properties are
		/// reassigned and the grid is rebuilt.
		/// </summary>
		private bool _loadingFromDisk;

		private System.ComponentModel.IContainer components = null;
		private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
		private FeedbackButton btnUpdate;
		private System.Windows.Forms.Label lblPortUsage;
		private System.Windows.Forms.Button btnDiagnostics;

		/// <summary>
		/// Candidates for the Port Function drop-down; pgSettings_DisplayedValuesNeeded keeps, in
		/// this order, only those the parent reports as available.
		/// </summary>
		private XL4PacketHandler.PortDeviceType[] _validPortFunctions = new XL4PacketHandler.PortDeviceType[]
		{
			XL4PacketHandler.PortDeviceType.NOTCNFG,
			XL4PacketHandler.PortDeviceType.LINE,
			XL4PacketHandler.PortDeviceType.BASECOMS,
			XL4PacketHandler.PortDeviceType.PLCMOD,
			XL4PacketHandler.PortDeviceType.DNP3,
			XL4PacketHandler.PortDeviceType.MODBUS,
			XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP,
			XL4PacketHandler.PortDeviceType.TAIT_FFSK_DATA,
			XL4PacketHandler.PortDeviceType.RADIO_FSK,
			XL4PacketHandler.PortDeviceType.Q71_RADIO,
			XL4PacketHandler.PortDeviceType.SLAVERADIO,
			XL4PacketHandler.PortDeviceType.SDI12
		};

		public sheetRS232B(guiXL4 Parent, XL4PacketHandler pktHandler)
		{
			InitializeComponent();

			_rs232BProperties = new sheetRS232BProperties();
			_parent = Parent;
			_packetHandler = pktHandler;
			_loadingFromDisk = false;
			
			// LoadRTUData only sends the read request; the values land later in this handler.
			_packetHandler.PacketReadRS232BSettingsReply += new PacketReadRS232BSettingsReplyDelegate(_packetHandler_PacketReadRS232BSettingsReply);
			
			pgSettings.SelectedObject = _rs232BProperties;
			pgSettings.PropertyChanged	+= new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(this.pgSettings_PropertyChanged);
			pgSettings.DisplayedValuesNeeded	+= new VisualHint.SmartPropertyGrid.PropertyGrid.DisplayedValuesNeededEventHandler(pgSettings_DisplayedValuesNeeded);
		}

		/// <summary>
		/// Returns just the function name when the port is not configured, otherwise
		/// "&lt;function&gt; - &lt;baud&gt;, &lt;parity&gt; Parity", where a parity description of
		/// "None" becomes "No" so the text reads "No Parity".
		/// </summary>
		public string GetPortStatus()
		{
			if(_rs232BProperties.PortFunction == _parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.NOTCNFG))
				return _rs232BProperties.PortFunction;

			string parity = EnumDescription(_rs232BProperties.Parity);
			parity = (parity=="None" ? "No": parity);

			return string.Format("{0} - {1}, {2} Parity", _rs232BProperties.PortFunction, EnumDescription(_rs232BProperties.BaudRate), parity);
		}


		/// <summary>
		/// Rebuilds the grid, reading from the RTU if online; both buttons are usable only while
		/// online.
		/// </summary>
		public override void SheetSelected()
		{
			BuildFunctionTree(true);
			btnUpdate.Enabled = _parent.IsOnline;
			btnDiagnostics.Enabled = _parent.IsOnline;
		}

		public override void SheetDeselected()
		{
		}

		/// <summary>
		/// Disables the buttons that need a live link; the grid keeps its last values.
		/// </summary>
		public override void ConnectionTerminated()
		{
			btnUpdate.Enabled = false;
			btnDiagnostics.Enabled = false;
		}

		/// <summary>
		/// loadFromRTU is forced false when offline, so function-specific properties are then built
		/// without an RTU read.
		/// </summary>
		private void BuildFunctionTree(bool loadFromRTU)
		{
			if(!_parent.IsOnline)
				loadFromRTU = false;

			pgSettings.SelectedObject = _rs232BProperties;
			// Ids start at 500, so the category gets 500 and Port Function 501, which the change
			// and displayed-values handlers switch on; function-specific properties continue from
			// 502 through the ref parameter.
			int propId = 500;
			PropertyEnumerator categoryFunction = pgSettings.AppendRootCategory(propId++, "Port Functionality");

			PropertyEnumerator property = pgSettings.AppendProperty(categoryFunction, propId++,
				"Port Function", 
				_rs232BProperties, 
				"PortFunction", 
				"This list provides the selection of functions that port can be used for.");
			property.Property.Feel = pgSettings.GetRegisteredFeel("list");
			
			Port fnBase = _parent.PortFunctionFromName(_rs232BProperties.PortFunction);
			fnBase.LoadDeviceFunctionSpecificProperties(pgSettings, categoryFunction, ref propId, loadFromRTU);

			lblPortUsage.Text = string.Format("RS232B: {0}", fnBase.PortFunctionName);

			// Enable/disable RTS delay depending upon the flow control
			PropertyEnumerator flowControlProperty = pgSettings.FindProperty(5);
			// The property with id 5 is editable only while flow control is RTS delay; the same
			// rule is reapplied when id 4 changes.
			pgSettings.EnableProperty(flowControlProperty, _rs232BProperties.FlowControl == XL4PacketHandler.RS232FlowControl.FlowRTSDelay);

		}

		private void pgSettings_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
		{
			// Skips all handling, including the write to the RTU and the function's own
			// PropertyChanged, while a file is being loaded.
			if (_loadingFromDisk) return;


			// Looked up after the grid has stored the new value, so for id 501 this is the newly
			// chosen function.
			Port fnBase = _parent.PortFunctionFromName(_rs232BProperties.PortFunction);

			switch (e.PropertyEnum.Property.Id)
			{
				// Port function changed: re-enables ids 1 to 4, rebuilds the grid, replaces baud
				// and parity with the new function's defaults and writes the result to the RTU.
				case	501 :
					pgSettings.EnableProperty(pgSettings.FindProperty(1), true);
					pgSettings.EnableProperty(pgSettings.FindProperty(2), true);
					pgSettings.EnableProperty(pgSettings.FindProperty(3), true);
					pgSettings.EnableProperty(pgSettings.FindProperty(4), true);

					// The slave radio gets its defaults first and its grid is built without an RTU
					// read, so the defaults are what it shows.
					if (fnBase is portFnSlaveRadio)
					{
						// Call Default Settings before BuildFunctionTree for the slave radio
						fnBase.DefaultSettings();
						BuildFunctionTree(false);
					}
					else
						BuildFunctionTree(true);

					SetPortDefaults();

					// The parent is told to update its modules for every function except a Modbus
					// slave.
					if(!(fnBase is portFnModbusSlave))
						_parent.UpdateIPBModules(242, null);

					WriteRS232Settings();
					break;

				// If the flow control has changed, then disable/enable RTS delay
				case	4 :
					PropertyEnumerator flowControlProperty = pgSettings.FindProperty(5);
					pgSettings.EnableProperty(flowControlProperty, _rs232BProperties.FlowControl == XL4PacketHandler.RS232FlowControl.FlowRTSDelay);

					break;

				case	502 :  // Number of SDI-12 probes
					// If we've changed the number of SDI-12 probes we need to re-load the property grid as the grid will contain a number that depends upon the number
					if (fnBase is portFnSDI12)
						BuildFunctionTree(false);
					break;

			}

			// Every change, whatever its id, is also passed to the current function object.
			fnBase.PropertyChanged(e.PropertyEnum.Property.Id);
		}

		/// <summary>
		/// Only baud rate and parity take the function's defaults; stop bits, flow control and RTS
		/// delay are left as they were.
		/// </summary>
		private void SetPortDefaults()
		{
			Port fnBase = _parent.PortFunctionFromName(_rs232BProperties.PortFunction);
			_rs232BProperties.BaudRate = fnBase.PortBaudRate;
			_rs232BProperties.Parity = fnBase.PortParity;
		}

		/// <summary>
		/// Supplies the drop-down choices for the Port Function property only; other ids keep the
		/// grid's own values.
		/// </summary>
		private void pgSettings_DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
		{
			switch(e.PropertyEnum.Property.Id)
			{
				// port type
				case	501:
					ArrayList list = new ArrayList();

					for (int i = 0; i < _validPortFunctions.GetLength(0); i++)
					{
						if (_parent.PortFunctionAvailable(_validPortFunctions[i]))
							list.Add(_parent.PortFunctionNameFromId(_validPortFunctions[i]));
					}

					e.DisplayedValues = list.ToArray(typeof(string)) as string[];
					break;
				}
		}

		/// <summary>
		/// Display name of the current port function, as used by the parent's name lookups.
		/// </summary>
		public string PortFunction
		{
			get
			{
				return _rs232BProperties.PortFunction;
			}
		}

		/// <summary>
		/// Sends the read request and returns 1 at once; the properties change only when the reply
		/// handler runs.
		/// </summary>
		public int LoadRTUData()
		{
			_packetHandler.SendReadRS232BSettings();

			return 1;
		}

		/// <summary>
		/// Offline, WriteRS232Settings sends nothing, but the function's own properties are still
		/// saved; always returns 1.
		/// </summary>
		public int SaveRTUData()
		{
			WriteRS232Settings();
			Port fnBase = _parent.PortFunctionFromName(_rs232BProperties.PortFunction);
			fnBase.SaveDeviceFunctionSpecificProperties();

			return 1;
		}

		#region	Packet Handling

		/// <summary>
		/// Stores the RTU's values, tells the parent a packet arrived, then rebuilds with
		/// loadFromRTU true so the function-specific properties are requested too.
		/// </summary>
		private void _packetHandler_PacketReadRS232BSettingsReply(XL4PacketHandler.PortDeviceType deviceType, XL4PacketHandler.RS232BaudRates baud, XL4PacketHandler.RS232Parity parity, XL4PacketHandler.RS232StopBits stopBits, XL4PacketHandler.RS232FlowControl flow, int rtsDelay)
		{
			_rs232BProperties.PortFunction = _parent.PortFunctionNameFromId(deviceType);
			_rs232BProperties.BaudRate = baud;
			_rs232BProperties.Parity = parity;
			_rs232BProperties.StopBits = stopBits;
			_rs232BProperties.FlowControl = flow;
			_rs232BProperties.RTSDelay = rtsDelay;

			_parent.PacketReceived();
		
			BuildFunctionTree(true);
		}

		/// <summary>
		/// Maps the display name back to a device id and sends all serial settings together; does
		/// nothing when offline.
		/// </summary>
		private void WriteRS232Settings()
		{
			if (_parent.IsOnline)
			{
				XL4PacketHandler.PortDeviceType packetDevice = _parent.PortFunctionIdFromName(_rs232BProperties.PortFunction);
				
				_packetHandler.SendWriteRS232BSettings(	packetDevice,
														_rs232BProperties.BaudRate,
														_rs232BProperties.Parity,
														_rs232BProperties.StopBits,
														_rs232BProperties.FlowControl,
														_rs232BProperties.RTSDelay);
			}
		}

		#endregion

		/// <summary>
		/// Same sequence as SaveRTUData: serial settings first, then the function's own properties.
		/// </summary>
		private void btnUpdate_Click(object sender, EventArgs e)
		{
			WriteRS232Settings();
			Port fnBase = _parent.PortFunctionFromName(_rs232BProperties.PortFunction);
			fnBase.SaveDeviceFunctionSpecificProperties();
		}

		private void btnDiagnostics_Click(object sender, EventArgs e)
		{
			_parent.ShowDiagnostics(frmDiagnostics.PacketDiagnostics.RS232B);
		}

		#region Save/Load Sheet To Disk
		/// <summary>
		/// The function's own settings are written after the serial keys, only when the name
		/// resolves to a function object.
		/// </summary>
		public void SaveToDisk(IniFile saveFile)
		{
			saveFile.IniWriteValue(Category, "Device Type", _rs232BProperties.PortFunction);
			saveFile.IniWriteEnum(Category, "Baud Rate", _rs232BProperties.BaudRate);
			saveFile.IniWriteEnum(Category, "Parity", _rs232BProperties.Parity);
			saveFile.IniWriteEnum(Category, "StopBits", _rs232BProperties.StopBits);
			saveFile.IniWriteEnum(Category, "Flow Control", _rs232BProperties.FlowControl);
			saveFile.IniWriteValue(Category, "RTS Delay", _rs232BProperties.RTSDelay.ToString());

			Port fnProperties = _parent.PortFunctionFromName(_rs232BProperties.PortFunction);
			if (fnProperties != null)
				fnProperties.SaveToDisk(saveFile);
		}

		public void LoadFromDisk(IniFile loadFile)
		{
			try
			{
				_loadingFromDisk = true;

				// Older names in the file are converted before lookup; a missing key means "Not
				// Configured".
				_rs232BProperties.PortFunction = ConvertLegacyPortFunctionNames(_parent, loadFile.IniReadValue(Category, "Device Type", "Not Configured"));

				// Baud default when the key is absent: the function's own baud rate, else 9600.
				XL4PacketHandler.RS232BaudRates		baud = XL4PacketHandler.RS232BaudRates.Baud9600;

				Port fnProperties = _parent.PortFunctionFromName(_rs232BProperties.PortFunction);
				if (fnProperties != null)
					baud = fnProperties.PortBaudRate;

				_rs232BProperties.BaudRate = loadFile.IniReadEnum(Category, "Baud Rate", baud);
				_rs232BProperties.Parity = loadFile.IniReadEnum(Category, "Parity", XL4PacketHandler.RS232Parity.ParityNone);
				_rs232BProperties.StopBits = loadFile.IniReadEnum(Category, "StopBits", XL4PacketHandler.RS232StopBits.StopBits1);

				// 9999 marks a file with no "RTS Delay" key, which is read through the older "IOB
				// RTS/CTS" key instead.
				int rtsDelay = loadFile.IniReadInt(Category, "RTS Delay", 9999);

				if (rtsDelay != 9999)
				{
					_rs232BProperties.RTSDelay = rtsDelay;
					_rs232BProperties.FlowControl = loadFile.IniReadEnum(Category, "Flow Control", XL4PacketHandler.RS232FlowControl.FlowNone);
				}
				else
				{
					string rtsCtsString = loadFile.IniReadValue("Flow Control", "IOB RTS/CTS", "Not Used");

					// Compared in lower case, so "RTS/CTS" and "rts/cts" both select RTS/CTS.
					switch (rtsCtsString.ToLower())
					{
						case "not used":
							_rs232BProperties.FlowControl = XL4PacketHandler.RS232FlowControl.FlowNone;
							break;

						case "rts/cts":
							_rs232BProperties.FlowControl = XL4PacketHandler.RS232FlowControl.FlowRTSCTS;
							break;

						default:
							_rs232BProperties.FlowControl = XL4PacketHandler.RS232FlowControl.FlowRTSDelay;
							rtsDelay = 0;

							// Any other text means RTS delay, using its leading digits: "5 sec"
							// splits into "5", giving 5; text that starts with a non-digit yields
							// an empty first part, TryParse fails and the delay is 0.
							int.TryParse(Regex.Split(rtsCtsString, @"[^\d]")[0], out rtsDelay);

							_rs232BProperties.RTSDelay = rtsDelay;
							break;
					}
				}

				// don't copy settings, just rebuild the prop grid
				BuildFunctionTree(false);

				// Loaded after the rebuild, so the function reads its settings into the newly
				// built grid.
				if (fnProperties != null)
					fnProperties.LoadFromDisk(loadFile);
			}
			finally
			{
				// Cleared even if reading fails, so later grid edits are handled again.
				_loadingFromDisk = false;
			}
		}
		#endregion

		/// <summary>
		/// Disposes designer components along with the control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer layout; also wires the two button click handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
			this.btnUpdate = new FeedbackButton();
			this.lblPortUsage = new System.Windows.Forms.Label();
			this.btnDiagnostics = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
			this.SuspendLayout();
			// 
			// pgSettings
			// 
			this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pgSettings.CommentsHeight = 65;
			this.pgSettings.CommentsVisibility = true;
			this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
			this.pgSettings.DisableModeGrayedOut = false;
			this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
			this.pgSettings.Location = new System.Drawing.Point(0, 32);
			this.pgSettings.Name = "pgSettings";
			this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.ArrowKeys;
			this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
			this.pgSettings.Size = new System.Drawing.Size(471, 300);
			this.pgSettings.TabIndex = 0;
			this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.TabKeyLeavesAtExtremes;
			// 
			// btnUpdate
			// 
			this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnUpdate.Location = new System.Drawing.Point(361, 351);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new System.Drawing.Size(98, 24);
			this.btnUpdate.TabIndex = 3;
			this.btnUpdate.Text = "Update RTU";
			this.btnUpdate.UseVisualStyleBackColor = true;
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			// 
			// lblPortUsage
			// 
			this.lblPortUsage.AutoSize = true;
			this.lblPortUsage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPortUsage.Location = new System.Drawing.Point(4, 8);
			this.lblPortUsage.Name = "lblPortUsage";
			this.lblPortUsage.Size = new System.Drawing.Size(159, 16);
			this.lblPortUsage.TabIndex = 38;
			this.lblPortUsage.Text = "RS232B: Not Configured";
			// 
			// btnDiagnostics
			// 
			this.btnDiagnostics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDiagnostics.Location = new System.Drawing.Point(257, 351);
			this.btnDiagnostics.Name = "btnDiagnostics";
			this.btnDiagnostics.Size = new System.Drawing.Size(98, 24);
			this.btnDiagnostics.TabIndex = 39;
			this.btnDiagnostics.Text = "Diagnostics";
			this.btnDiagnostics.UseVisualStyleBackColor = true;
			this.btnDiagnostics.Click += new System.EventHandler(this.btnDiagnostics_Click);
			// 
			// sheetRS232B
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnDiagnostics);
			this.Controls.Add(this.lblPortUsage);
			this.Controls.Add(this.btnUpdate);
			this.Controls.Add(this.pgSettings);
			this.Name = "sheetRS232B";
			this.Size = new System.Drawing.Size(471, 395);
			((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}

	/// <summary>
	/// Plain value holder bound to the grid; the constructor sets 1200 baud, one stop bit and "Not
	/// Configured", while parity, flow control and RTS delay keep their type defaults.
	/// </summary>
	public class sheetRS232BProperties
	{
		private XL4PacketHandler.RS232BaudRates _baudRate;
		private XL4PacketHandler.RS232Parity _parity;
		private XL4PacketHandler.RS232StopBits _stopBits;
		private XL4PacketHandler.RS232FlowControl _flowControl;
		private string _portFunction;
		private int _rtsDelay;
		
		public sheetRS232BProperties()
		{
			_baudRate		= XL4PacketHandler.RS232BaudRates.Baud1200;
			_stopBits		= XL4PacketHandler.RS232StopBits.StopBits1;
			_portFunction	= "Not Configured";
		}

		/// <summary>
		/// Hidden from the grid's automatic listing because BuildFunctionTree appends it itself as
		/// id 501 with a list feel.
		/// </summary>
		[Browsable(false)]
		public string PortFunction
		{
			get
			{
				return _portFunction;
			}
			set
			{
				_portFunction = value;
			}
		}

		[SortedProperty(1), Description("Specify the baud rate of the device connected to port RS232B of the RTU."),
		DisplayName("Baud Rate"), 
		Category("RS232 B Settings"),
		TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public XL4PacketHandler.RS232BaudRates BaudRate
		{
			get
			{
				return _baudRate;
			}

			set
			{
				_baudRate = value;
			}
		}

		[SortedProperty(2), Description("Specify if parity is used by the device connected to port RS232B of the RTU."),
		DisplayName("Parity"), 
		Category("RS232 B Settings"),
		TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public XL4PacketHandler.RS232Parity Parity
		{
			get
			{
				return _parity;
			}
			set
			{
				_parity = value;
			}
		}

		[SortedProperty(3), Description("The number of stop bits used by the device connected to port RS232A of the RTU."),
		DisplayName("Stop Bits"), 
		Category("RS232 B Settings"),
		TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public XL4PacketHandler.RS232StopBits StopBits
		{
			get
			{
				return _stopBits;
			}
			set
			{
				_stopBits = value;
			}
		}

		[SortedProperty(4), Description("Specify if flow control is used by the device connected to port RS232B of the RTU."),
		DisplayName("Flow Control"), 
		Category("RS232 B Settings"),
		TypeConverter(typeof(EnumDescriptionTypeConverter))]
		public XL4PacketHandler.RS232FlowControl FlowControl
		{
			get
			{
				return _flowControl;
			}
			set
			{
				_flowControl = value;
			}
		}

		
		/// <summary>
		/// Supplies the fixed "seconds" unit that the unit look and feel show beside RTSDelay.
		/// </summary>
		[ValueAddedToProperty("unit", "RTSDelay")]
		public string RTSDelayUnit
		{
			get
			{
				return "seconds";
			}
		}

		/// <summary>
		/// The range validator holds edits to 0 to 250; values loaded from the RTU or a file are
		/// stored as given.
		/// </summary>
		[SortedProperty(5)]
		[PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 250 })]
		[DisplayName("RTS Delay"), Description(@"If RTS Delay flow control is being used, specify here what the delay should be in seconds (0 to 250)")]
		[PropertyLook(typeof(PropertyUnitLook))]
		[PropertyFeel("editunit")]
		[Category("RS232 B Settings")]
		public int RTSDelay
		{
			get
			{
				return _rtsDelay;
			}
			set
			{
				_rtsDelay = value;
			}
		}

	}

}
