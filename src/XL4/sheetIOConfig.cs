/*
 * Shows and edits the I/O module list of an XL4 unit, made of one master module plus up to 20
 * slave modules keyed by address, in a grid that ends with a totals row. The list arrives either
 * from the unit, through XL4PacketHandler's read reply, or from an INI file. Every edit made here
 * (add, remove, IO counts, master address, RS485 settings) goes back to the unit through
 * SaveIPBChanges, but only while the parent is online. Adding a module runs a chain of slide
 * panels: comms address then IO8, or IO4, or IO8. _curEditAddr names the half-built module, and
 * Cancel removes it. The Update...Information methods flatten the same list into per-point arrays,
 * master first and then slaves in address order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using VellaZa.Controls;

using Workbench.Controls;
using Workbench.HandlerBase;

using Comms;

namespace Workbench.XL4
{
    /// <summary>
    /// Keeps the master apart from the slaves, so the master is never in _modules and can't be
    /// removed, yet it is always listed and sent first.
    /// </summary>
    public class sheetIOConfig : CustomSheetBase 
    {
        /// <summary>
        /// INI section for the master's notional counts and for every slave slot; the master
        /// address alone goes under the "Module" section instead.
        /// </summary>
        private const string Category = "IPB";

        private guiXL4 _parent = null;
        /// <summary>
        /// Shared with the parent; this sheet sends reads and writes through it and subscribes to
        /// its read reply in InitialisePacketHandlers.
        /// </summary>
        private Comms.XL4.XL4PacketHandler _packetHandler = null;

        /// <summary>
        /// Address of the module created by btnAddOK_Click that the comms address, IO4 and IO8
        /// panels then fill in; their Cancel buttons remove the module stored under this key.
        /// </summary>
        private int _curEditAddr = 0;
        /// <summary>
        /// True while the IO4 panel edits the master's N counts rather than a new slave's R counts;
        /// it decides both what OK writes and whether Cancel removes anything.
        /// </summary>
        private bool _edittingMasterNotionals = false;
        private DateTime _rtuTime = DateTime.MinValue;

        /// <summary>
        /// RS485 settings held only to be echoed in every SendWriteIPBModules; set from the read
        /// reply or from SetRS485PortSettings.
        /// </summary>
        private byte _ipbBaud;
        private byte _ipbTimeout;
        private byte _ipbRetries;

        /// <summary>
        /// Replaced wholesale by element 0 of a read reply; always placed at index 0 when the list
        /// is written.
        /// </summary>
        private IPBModule _masterModule;
        /// <summary>
        /// Slaves keyed by address, so every walk over them (grid, point arrays, writes, INI slots)
        /// runs in ascending address order, and an address can appear only once.
        /// </summary>
        private System.Collections.Generic.SortedList<int, IPBModule> _modules;

        /// <summary>
        /// Divisor that the IO4 DI and DO fields must divide evenly: 16 for a new module, 8 for
        /// master notionals.
        /// </summary>
        private int _edittingDIMultiple = 16;

        private System.ComponentModel.IContainer components = null;
        private ListView lvModuleList;
        private ColumnHeader colType;
        private ColumnHeader colDesc;
        private ColumnHeader colAddr;
        private ColumnHeader colCAddr;
        private ColumnHeader colRDI;
        private ColumnHeader colRDO;
        private ColumnHeader colNDI;
        private ColumnHeader colNDO;
        private ColumnHeader colRAI;
        private ColumnHeader colRAO;
        private ColumnHeader colNAI;
        private ColumnHeader colNAO;
        private Button btnAdd;
        private SlidePanel pnlAddModule;
        private Button btnAddCancel;
        private Button btnAddOK;
        private ComboBox cbxModType;
        private Label label2;
        private NumericTextBox edtAddr;
        private Label label1;
        private Button btnRemove;
        private Button btnRemoveAll;
        private SlidePanel pnlIO4;
        private NumericTextBox edtIO4_AO;
        private Label label6;
        private NumericTextBox edtIO4_AI;
        private Label label7;
        private NumericTextBox edtIO4_DO;
        private Label label5;
        private Button btnIO4Cancel;
        private Button btnIO4OK;
        private Label lblIO4Multiple;
        private NumericTextBox edtIO4_DI;
        private Label label4;
        private Label lblIO4Title;
        private SlidePanel pnlIO8;
        private NumericTextBox edtIO8_NAO;
        private Label label17;
        private NumericTextBox edtIO8_NAI;
        private Label label18;
        private Label label16;
        private NumericTextBox edtIO8_NDO;
        private Label label14;
        private NumericTextBox edtIO8_NDI;
        private Label label15;
        private Label lblIO8Title;
        private NumericTextBox edtIO8_AO;
        private Label label9;
        private NumericTextBox edtIO8_AI;
        private Label label10;
        private NumericTextBox edtIO8_DO;
        private Label label11;
        private Button btnIO8Cancel;
        private Button btnIO8OK;
        private Label label12;
        private NumericTextBox edtIO8_DI;
        private Label label13;
        private SlidePanel pnlCommsAddr;
        private Button btnCAddrCancel;
        private Button btnCAddrOK;
        private NumericTextBox edtCAddr;
        private Label label19;
        private Button btnMasterNotionals;

        //-----------------------------------------------------------------------------
        public sheetIOConfig(guiXL4 Parent, Comms.XL4.XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _parent = Parent;
            _packetHandler = pktHandler;

            _modules = new SortedList<int, IPBModule>();

            // Placeholder master at address 1 until a read reply or LoadFromDisk replaces or
            // overwrites it.
            _masterModule = new IPBModule(1);

            // Each slide panel starts hidden and receives this sheet through Initialise before any
            // ShowPanel or HidePanel call.
            pnlAddModule.Visible = false;
            pnlAddModule.Initialise(this);

            pnlIO4.Visible = false;
            pnlIO4.Initialise(this);

            pnlIO8.Visible = false;
            pnlIO8.Initialise(this);

            pnlCommsAddr.Visible = false;
            pnlCommsAddr.Initialise(this);

            // These two handlers are wired here; the IO4, IO8 and comms address fields are wired
            // in InitializeComponent.
            edtAddr.TextChanged += new EventHandler(edtAddr_TextChanged);
            lvModuleList.SelectedIndexChanged += new EventHandler(lvModuleList_SelectedIndexChanged);

            // Must run after _packetHandler is assigned, because it subscribes to that handler's
            // event.
            InitialisePacketHandlers();
        }

        //-----------------------------------------------------------------------------
        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketReadIBPModulesReply += new Comms.XL4.PacketReadIBPModulesReplyDelegate(_packetHandler_PacketReadIBPModulesReply);
        }
        
        //-----------------------------------------------------------------------------
        public override void SheetSelected() 
        {
            // Rebuilds both the grid and the type list on every selection, so port type changes
            // made elsewhere in guiXL4 show up the next time the sheet is shown.
            PopulateGrid();

            // Only offer remote modules when a port runs a Modbus slave loop
            bool addRemote = false;
            if((_parent.GetRS232APortDeviceType() == Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP) || 
                (_parent.GetRS232BPortDeviceType() == Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP) ||
                (_parent.GetEthernetPortDeviceType() == Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP))
            {
                addRemote = true;
            }
            // The list is refilled from scratch because addRemote can differ between selections.
            cbxModType.Items.Clear();
            foreach(IPBModuleInfo info in IPBModule.ModuleInfo.Values) 
            {
                // Module type 245 passes only when addRemote is set, and every other type passes.
                // CanAddModule then filters further. The combo box holds AddModuleName strings,
                // which btnAddOK_Click hands to the IPBModule constructor.
                if(info.ModuleType != 245 || addRemote) 
                {
                    if(info.CanAddModule) 
                    {
                        cbxModType.Items.Add(info.AddModuleName);
                    }
                }
            }
        }   

        //-----------------------------------------------------------------------------
        public override void SheetDeselected() 
        {
            // Hides every slide panel so none is left open when the sheet is selected again.
            pnlAddModule.Visible = false;
            pnlIO4.Visible = false;
            pnlIO8.Visible = false;
            pnlCommsAddr.Visible = false;
        }

        //-----------------------------------------------------------------------------
        private void PopulateGrid() 
        {
            // Row layout is master, slaves in address order, a blank row, then the bold totals
            // row. Only slave rows get a Tag, which is how EnableButtons keeps Remove off for the
            // other rows.
            lvModuleList.Items.Clear();

            // Master module
            ListViewItem item = new ListViewItem();
            item.Text = _masterModule.ModuleId;
            // Indexer positions 1 to 11 fill the sub items after ModuleId, one per grid column
            // from Description to NAO.
            for(int i = 1; i < 12; ++i) 
            {
                ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                subItem.Text = _masterModule[i];
                item.SubItems.Add(subItem);
            }
            lvModuleList.Items.Add(item);

            // Slaves
            foreach(IPBModule module in _modules.Values) 
            {
                item = new ListViewItem();
                item.Text = module.ModuleId;
                for(int i = 1; i < 12; ++i) 
                {
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = module[i];
                    item.SubItems.Add(subItem);
                }
                lvModuleList.Items.Add(item);
                item.Tag = module;
            }

            // Totals
            int[] totals = new int[8];
            // Indexer positions 4 to 11 are the RDI to NAO columns, and text that fails to parse
            // counts as 0. Example: master RDI 16 plus slaves with RDI 8 and 16 gives 40 in the
            // RDI total.
            for(int i = 0; i < 8; ++i) 
            {
                int tmp = 0;
                int.TryParse(_masterModule[i + 4], out tmp);
                totals[i] = tmp;
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < 8; ++i) 
                {
                    int tmp = 0;
                    int.TryParse(module[i + 4], out tmp);
                    totals[i] += tmp;
                }
            }

            // Add empty entry
            item = new ListViewItem();
            lvModuleList.Items.Add(item);

            item = new ListViewItem();
            item.Font = new Font(lvModuleList.Font, FontStyle.Bold);
            // Sub item i lands in column i, so i == 1 puts "Totals" under Description and i from 4
            // to 11 shows totals[0] to totals[7]; columns 2 and 3 stay blank.
            for(int i = 1; i < 12; ++i) 
            {
                ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                if(i == 1) 
                {
                    subItem.Text = "Totals";
                }
                if(i >= 4) 
                {
                    subItem.Text = totals[i - 4].ToString();
                }
                item.SubItems.Add(subItem);
            }
            lvModuleList.Items.Add(item);
            
            // Runs last so the button states match the rebuilt list, whose previous selection was
            // cleared with its items.
            EnableButtons();
        }

        //-----------------------------------------------------------------------------
        public void UpdateCOSInformation(ref SingleCOS[] cosInfo)
        {
            // Builds one SingleCOS per RDI count of each module, master first. Master RDI 16 and
            // one slave with RDI 8 give 24 entries: 0 to 15 name the master and 16 to 23 the
            // slave. The caller's array is replaced, never resized.
            int numRTUs = _masterModule.RDI;

            foreach(IPBModule module in _modules.Values) 
            {
                numRTUs += module.RDI;
            }

            cosInfo = new SingleCOS[numRTUs];
            int j = 0;
            for(int i = 0; i < _masterModule.RDI; ++i) 
            {
                cosInfo[j++] = new SingleCOS(_masterModule.ModuleName, _masterModule.ModuleAddress);
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.RDI; ++i) 
                {
                    cosInfo[j++] = new SingleCOS(module.ModuleName, module.ModuleAddress);
                }
            }
        }

        //-----------------------------------------------------------------------------
        public void UpdateDIInformation(ref SingleDIPoint[] diPoints) 
        {
            // Same layout as UpdateCOSInformation and also counted from RDI; the other
            // Update...Information methods repeat it with their own count.
            int numDIs = _masterModule.RDI;

            foreach(IPBModule module in _modules.Values) 
            {
                numDIs += module.RDI;
            }

            diPoints = new SingleDIPoint[numDIs];
            int j = 0;
            for(int i = 0; i < _masterModule.RDI; ++i) 
            {
                diPoints[j++] = new SingleDIPoint(_masterModule.ModuleName, _masterModule.ModuleAddress);
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.RDI; ++i) 
                {
                    diPoints[j++] = new SingleDIPoint(module.ModuleName, module.ModuleAddress);
                }
            }
        }
        
        //-----------------------------------------------------------------------------
        public void UpdateNDIInformation(ref SingleNDIPoint[] diPoints) 
        {
            // Counts NDI rather than RDI, so master notionals set through the IO4 panel add points
            // here.
            int numDIs = _masterModule.NDI;

            foreach(IPBModule module in _modules.Values) 
            {
                numDIs += module.NDI;
            }

            diPoints = new SingleNDIPoint[numDIs];
            int j = 0;
            for(int i = 0; i < _masterModule.NDI; ++i) 
            {
                diPoints[j++] = new SingleNDIPoint(_masterModule.ModuleName, _masterModule.ModuleAddress);
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.NDI; ++i) 
                {
                    diPoints[j++] = new SingleNDIPoint(module.ModuleName, module.ModuleAddress);
                }
            }
        }

        //-----------------------------------------------------------------------------
        public void UpdateDOInformation(ref SingleDOPoint[] doPoints) 
        {
            // Counted from RDO, in the same master-then-slaves order.
            int numDOs = _masterModule.RDO;

            foreach(IPBModule module in _modules.Values) 
            {
                numDOs += module.RDO;
            }

            doPoints = new SingleDOPoint[numDOs];
            int j = 0;
            for(int i = 0; i < _masterModule.RDO; ++i) 
            {
                doPoints[j++] = new SingleDOPoint(_masterModule.ModuleName, _masterModule.ModuleAddress);
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.RDO; ++i) 
                {
                    doPoints[j++] = new SingleDOPoint(module.ModuleName, module.ModuleAddress);
                }
            }
        }

        //-----------------------------------------------------------------------------
        public void UpdateNDOInformation(ref SingleNDOPoint[] doPoints) 
        {
            // Counted from NDO, so master notional DO counts appear here too.
            int numDOs = _masterModule.NDO;

            foreach(IPBModule module in _modules.Values) 
            {
                numDOs += module.NDO;
            }

            doPoints = new SingleNDOPoint[numDOs];
            int j = 0;
            for(int i = 0; i < _masterModule.NDO; ++i) 
            {
                doPoints[j++] = new SingleNDOPoint(_masterModule.ModuleName, _masterModule.ModuleAddress);
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.NDO; ++i) 
                {
                    doPoints[j++] = new SingleNDOPoint(module.ModuleName, module.ModuleAddress);
                }
            }
        }
        
        //-----------------------------------------------------------------------------
        public void UpdateAIInformation(ref SingleAIPoint[] aiPoints)
        {
            // Only the master's points get per-channel settings; slave points keep whatever the
            // SingleAIPoint constructor gives them.
            int numAIs = _masterModule.RAI;

            foreach(IPBModule module in _modules.Values) 
            {
                numAIs += module.RAI;
            }

            aiPoints = new SingleAIPoint[numAIs];
            int j = 0;
            for(int i = 0; i < _masterModule.RAI; ++i) 
            {
                aiPoints[j] = new SingleAIPoint(_masterModule.ModuleName, _masterModule.ModuleAddress);
                // Position i within the master picks the analog channel: 0 to 5 take Analog1Range
                // to Analog6Range, and any further point falls back to Range4to20mA.
                aiPoints[j].SetMasterRange(AIRangeFromIndex(i));
                aiPoints[j].IsOutput = IsAIAnOutput(i);
                aiPoints[j].IsDifferential = IsAIDifferential(i);
                ++j;
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.RAI; ++i) 
                {
                    aiPoints[j++] = new SingleAIPoint(module.ModuleName, module.ModuleAddress);
                }
            }
        }

        //-----------------------------------------------------------------------------
        private Comms.XL4.XL4PacketHandler.AnalogRange AIRangeFromIndex(int idx)
        {
            // Calls GetAnalogProperties on each call, so the result follows the parent's current
            // analog settings.
            switch(idx)
            {
                case 0: return _parent.GetAnalogProperties().Analog1Range;
                case 1: return _parent.GetAnalogProperties().Analog2Range;
                case 2: return _parent.GetAnalogProperties().Analog3Range;
                case 3: return _parent.GetAnalogProperties().Analog4Range;
                case 4: return _parent.GetAnalogProperties().Analog5Range;
                case 5: return _parent.GetAnalogProperties().Analog6Range;
            }
            return Comms.XL4.XL4PacketHandler.AnalogRange.Range4to20mA;
        }

        //-----------------------------------------------------------------------------
        private bool IsAIDifferential(int idx)
        {
            // Only positions 1 and 3 can be differential, reading Analog1Differential and
            // Analog3Differential respectively; every other position reports false.
            switch(idx)
            {
                case 1: return _parent.GetAnalogProperties().Analog1Differential;
                case 3: return _parent.GetAnalogProperties().Analog3Differential;
            }
            return false;
        }

        //-----------------------------------------------------------------------------
        private bool IsAIAnOutput(int idx)
        {
            // Positions 4 and 5 are outputs when Analog5Type or Analog6Type is false; IsAOAnOutput
            // reads the same two flags for AO positions 0 and 1.
            switch(idx)
            {
                case 4: return !_parent.GetAnalogProperties().Analog5Type;
                case 5: return !_parent.GetAnalogProperties().Analog6Type;
            }
            return false;
        }
        
        //-----------------------------------------------------------------------------
        public void UpdateNAIInformation(ref SingleNAIPoint[] aiPoints)
        {
            // Counted from NAI; no channel settings are applied to these points.
            int numAIs = _masterModule.NAI;

            foreach(IPBModule module in _modules.Values) 
            {
                numAIs += module.NAI;
            }

            aiPoints = new SingleNAIPoint[numAIs];
            int j = 0;
            for(int i = 0; i < _masterModule.NAI; ++i) 
            {
                aiPoints[j++] = new SingleNAIPoint(_masterModule.ModuleName, _masterModule.ModuleAddress);
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.NAI; ++i) 
                {
                    aiPoints[j++] = new SingleNAIPoint(module.ModuleName, module.ModuleAddress);
                }
            }
        }
        
        //-----------------------------------------------------------------------------
        public void UpdateAOInformation(ref SingleAOPoint[] aoPoints)
        {
            // Master AO points 0 and 1 take the fifth and sixth analog channel settings, the same
            // ones AI points 4 and 5 use.
            int numAOs = _masterModule.RAO;

            foreach(IPBModule module in _modules.Values) 
            {
                numAOs += module.RAO;
            }

            aoPoints = new SingleAOPoint[numAOs];
            int j = 0;
            for(int i = 0; i < _masterModule.RAO; ++i) 
            {
                aoPoints[j] = new SingleAOPoint(_masterModule.ModuleName, _masterModule.ModuleAddress);
                aoPoints[j].SetMasterRange(AORangeFromIndex(i));
                aoPoints[j].IsOutput = IsAOAnOutput(i);
                ++j;
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.RAO; ++i) 
                {
                    aoPoints[j++] = new SingleAOPoint(module.ModuleName, module.ModuleAddress);
                }
            }
        }

        //-----------------------------------------------------------------------------
        private Comms.XL4.XL4PacketHandler.AnalogRange AORangeFromIndex(int idx)
        {
            // Positions past 1 fall back to Range4to20mA, as in AIRangeFromIndex.
            switch(idx)
            {
                case 0: return _parent.GetAnalogProperties().Analog5Range;
                case 1: return _parent.GetAnalogProperties().Analog6Range;
            }
            return Comms.XL4.XL4PacketHandler.AnalogRange.Range4to20mA;
        }

        //-----------------------------------------------------------------------------
        private bool IsAOAnOutput(int idx)
        {
            switch(idx)
            {
                case 0: return !_parent.GetAnalogProperties().Analog5Type;
                case 1: return !_parent.GetAnalogProperties().Analog6Type;
            }
            return false;
        }
        
        //-----------------------------------------------------------------------------
        public void UpdateNAOInformation(ref SingleNAOPoint[] aoPoints)
        {
            // Counted from NAO, in the same master-then-slaves order.
            int numAOs = _masterModule.NAO;

            foreach(IPBModule module in _modules.Values) 
            {
                numAOs += module.NAO;
            }

            aoPoints = new SingleNAOPoint[numAOs];
            int j = 0;
            for(int i = 0; i < _masterModule.NAO; ++i) 
            {
                aoPoints[j++] = new SingleNAOPoint(_masterModule.ModuleName, _masterModule.ModuleAddress);
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.NAO; ++i) 
                {
                    aoPoints[j++] = new SingleNAOPoint(module.ModuleName, module.ModuleAddress);
                }
            }
        }

        //-----------------------------------------------------------------------------
        public void UpdateDNP3DeadbandInformation(ref SingleDNP3Deadband[] dnpDeadband)
        {
            // Sized by RAI like UpdateAIInformation, giving one deadband per analog input point.
            int numAIs = _masterModule.RAI;

            foreach(IPBModule module in _modules.Values) 
            {
                numAIs += module.RAI;
            }

            // Keeps the caller's old array so its Deadband values can be carried into the fresh
            // entries.
            SingleDNP3Deadband[] cacheDeadband = dnpDeadband;

            dnpDeadband = new SingleDNP3Deadband[numAIs];
            int j = 0;
            for(int i = 0; i < _masterModule.RAI; ++i) 
            {
                dnpDeadband[j++] = new SingleDNP3Deadband(_masterModule.ModuleName, _masterModule.ModuleAddress);
            }
            foreach(IPBModule module in _modules.Values) 
            {
                for(int i = 0; i < module.RAI; ++i) 
                {
                    dnpDeadband[j++] = new SingleDNP3Deadband(module.ModuleName, module.ModuleAddress);
                }
            }

            // Values are copied by position, not by module. Old 10 and new 6 copy 6; old 4 and new
            // 6 copy 4 and leave the last two as constructed; a null old array copies none.
            int numToCopy = numAIs;
            if(cacheDeadband == null)
            {
                numToCopy = 0;
            }
            else if(cacheDeadband.GetLength(0) < numToCopy)
            {
                numToCopy = cacheDeadband.GetLength(0);
            }

            for(int i = 0; i < numToCopy; ++i)
            {
                dnpDeadband[i].Deadband = cacheDeadband[i].Deadband;
            }
        }

        //-----------------------------------------------------------------------------
        public void UpdateIPBModules(byte moduleAddress, IPBModule module) 
        {
            // A null module only removes the address; otherwise the new module replaces any old
            // one. The byte address widens to the int key, so it matches keys made from
            // ModuleAddress.
            if(_modules.ContainsKey(moduleAddress)) 
            {
                _modules.Remove(moduleAddress);
            }
            if(module != null) 
            {
                _modules.Add(moduleAddress, module);
            }
            // Sends the whole list, not just the changed module.
            SaveIPBChanges();
        }

        //-----------------------------------------------------------------------------
        public IPBModule RetrieveIPBModule(byte moduleAddress) 
        {
            // Returns null for an address with no slave; the master is never found here.
            if(_modules.ContainsKey(moduleAddress)) 
            {
                return _modules[moduleAddress];
            }
            return null;
        }

        //-----------------------------------------------------------------------------
        public void UpdateMasterAddress(int masterAddress) 
        {
            // The master address lives on _masterModule, so the write carries it at index 0.
            _masterModule.ModuleAddress = masterAddress;
            SaveIPBChanges();
        }

        //-----------------------------------------------------------------------------
        public void GetRS485PortSettings(out byte baudRate, out byte timeout, out byte numRetries) 
        {
            // Returns the cached values, which change only through the read reply or
            // SetRS485PortSettings.
            baudRate = _ipbBaud;
            timeout = _ipbTimeout;
            numRetries = _ipbRetries;
        }

        //-----------------------------------------------------------------------------
        public void SetRS485PortSettings(byte baudRate, byte timeout, byte numRetries) 
        {
            _ipbBaud = baudRate;
            _ipbTimeout = timeout;
            _ipbRetries = numRetries;
            SaveIPBChanges();
        }

        //-----------------------------------------------------------------------------
        public void UpdateSlaveRadioMask(ref SlaveRadioMask[] slaveRadioRTUs)
        {
            // Counts modules whose ModuleId is "Q22" or "Q20", capped at 8, in address order. The
            // second pass picks the same modules because both walk the same sorted list. Five such
            // modules give 5 entries; ten give the first 8 by address.
            int numRTUs = 0;
            foreach(IPBModule module in _modules.Values) 
            {
                if(module.ModuleId == "Q22" || module.ModuleId == "Q20") 
                {
                    ++numRTUs;
                }
                // Checked after counting, so the walk stops as soon as the eighth match is found.
                if(numRTUs == 8) 
                {
                    break;
                }
            }
            slaveRadioRTUs = new SlaveRadioMask[numRTUs];

            int i = 0;
            foreach(IPBModule module in _modules.Values) 
            {
                if(module.ModuleId == "Q22" || module.ModuleId == "Q20") 
                {
                    slaveRadioRTUs[i] = new SlaveRadioMask(module.ModuleName, module.ModuleAddress);
                    ++i;
                }
                if(i == 8) 
                {
                    break;
                }
            }
        }

        //-----------------------------------------------------------------------------
        public int LoadRTUData()
        {
            // Only sends the request; _modules changes later, when
            // _packetHandler_PacketReadIBPModulesReply runs.
            _packetHandler.SendReadIPBModules();
            return 1;
        }
        
        //-----------------------------------------------------------------------------
        public int SaveRTUData()
        {
            // The IPB write and the COS read after it are not counted: the same pair also follows
            // every module, master address and RS485 change.
            SaveIPBChanges();
            return 0;
        }

        //-----------------------------------------------------------------------------
        private void _packetHandler_PacketReadIBPModulesReply(
            byte ipbBaud, 
            byte ipbTimeout, 
            byte ipbRetries, 
            IPBModule[] modules)
        {
            // Slaves are cleared first so the list mirrors only the reply.
            _modules.Clear();
            _ipbBaud = ipbBaud;
            _ipbTimeout = ipbTimeout;
            _ipbRetries = ipbRetries;

            int numModules = modules.GetLength(0);
            
            // An empty reply keeps the previous master but still leaves no slaves.
            if(numModules > 0)
            {
                // Element 0 is always taken as the master and flagged so; every later element
                // becomes a slave.
                _masterModule = modules[0];
                _masterModule.IsMaster = true;
            }
            
            for(int i = 1; i < numModules; ++i) 
            {
                // Two slaves with the same address make SortedList.Add throw ArgumentException,
                // and then neither the grid refresh nor PacketReceived happens.
                _modules.Add(modules[i].ModuleAddress, modules[i]);
            }

            PopulateGrid();
            // Reports the reply to the parent only after the grid shows it.
            _parent.PacketReceived();
        }

        //-----------------------------------------------------------------------------
        private void SaveIPBChanges() 
        {
            // While offline, edits stay in memory only; nothing is queued to send later.
            if(!_parent.IsOnline) 
            {
                return;
            }

			int current_module = 0;

			// One slot longer than _modules to hold the master at index 0, with the slaves after
			// it in ascending address order.
			IPBModule[] modules = new IPBModule[_modules.Count + 1];
			
			modules[current_module++] = _masterModule;
			foreach(IPBModule module in _modules.Values)
			{
				modules[current_module++] = module;
			}

            // Every write also carries the cached RS485 settings, whatever the edit was.
            _packetHandler.SendWriteIPBModules(
                _ipbBaud, 
                _ipbTimeout, 
                _ipbRetries,
                modules);

            // Re-reads the COS mask after the write, but only for units without DNP3 support.
            if(!_parent.SupportsDNP3) 
            {
                _packetHandler.SendReadCOSMask();
            }
        }

        //-----------------------------------------------------------------------------
        private void EnableButtons()
        {
            // Add stays enabled below 20 slaves, the same number of slots SaveToDisk and
            // LoadFromDisk handle.
            btnRemoveAll.Enabled = _modules.Count > 0;
            btnAdd.Enabled = _modules.Count < 20;

            btnRemove.Enabled = false;
            // Only slave rows carry an IPBModule Tag, so the master, blank and totals rows keep
            // Remove disabled.
            if(lvModuleList.SelectedItems.Count > 0 && lvModuleList.SelectedItems[0].Tag is IPBModule) 
            {
                btnRemove.Enabled = true;
            }
        }

        //-----------------------------------------------------------------------------
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // OK starts disabled; edtAddr_TextChanged enables it once the address is in range and
            // free.
            btnAddOK.Enabled = false;
            // The panel is placed at the sheet's bottom edge and made visible before ShowPanel is
            // called; the other panels follow the same order.
            pnlAddModule.Top = this.Height;
            pnlAddModule.Visible = true;
            edtAddr.Text = "";
            edtAddr.Focus();
            // Preselects the fourth type, so SheetSelected must have listed at least four.
            cbxModType.SelectedIndex = 3;
            pnlAddModule.ShowPanel();
        }

        //-----------------------------------------------------------------------------
        private void lvModuleList_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        //-----------------------------------------------------------------------------
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if(lvModuleList.SelectedItems.Count == 0) 
            {
                return;
            }
            if(lvModuleList.SelectedItems[0].Tag is IPBModule) 
            {
                IPBModule module = lvModuleList.SelectedItems[0].Tag as IPBModule;
                // Removes the slave by its own address, which is its key in _modules.
                _modules.Remove(module.ModuleAddress);
                PopulateGrid();
            }
            SaveIPBChanges();
        }

        //-----------------------------------------------------------------------------
        private void btnRemoveAll_Click(object sender, EventArgs e)
        {
            // Clears only the slaves; the master stays.
            _modules.Clear();
            PopulateGrid();
            SaveIPBChanges();
        }

        //-----------------------------------------------------------------------------
        private void btnAddCancel_Click(object sender, EventArgs e)
        {
            pnlAddModule.HidePanel();
        }

        //-----------------------------------------------------------------------------
        private void btnAddOK_Click(object sender, EventArgs e)
        {
            pnlAddModule.HidePanel();

            // The chosen AddModuleName string goes to the IPBModule constructor, and the new
            // module's Requires flags then pick the follow-up panel.
            string moduleDescription = cbxModType.Items[cbxModType.SelectedIndex].ToString();

            IPBModule module = new IPBModule(edtAddr.Value, moduleDescription);

            // Stored before its IO is configured so the follow-up panels can reach it under
            // _curEditAddr; each panel's Cancel removes it again.
            _modules.Add(edtAddr.Value, module);

            _curEditAddr = edtAddr.Value;
            // The chain is comms address first and then IO8 (from btnCAddrOK_Click); otherwise IO4
            // with multiples of 16; otherwise IO8; otherwise nothing more to ask, and the list is
            // saved straight away.
            if(module.RequiresCommsAddress)
            {
                ShowCommsAddrPanel();
            }
            else if(module.RequiresIO4Config) 
            {
                ShowIO4Panel(module.ModuleName, false, 16);
            }
            else if(module.RequiresIO8Config) 
            {
                ShowIO8Panel(module.ModuleName);
            }
            else 
            {
                PopulateGrid();
                SaveIPBChanges();
            }
        }

        //-----------------------------------------------------------------------------
        private void edtAddr_TextChanged(object sender, EventArgs e)
        {
            // Valid when the address is 1 to 250 and not already a slave key; the check reruns on
            // every change to the text.
            btnAddOK.Enabled = edtAddr.IsValid(1, 250);
            if(_modules.ContainsKey(edtAddr.Value)) 
            {
                btnAddOK.Enabled = false;
            }
        }

        //-----------------------------------------------------------------------------
        private void btnMasterNotionals_Click(object sender, EventArgs e)
        {
            // Reuses the IO4 panel for the master's notional counts, with multiples of 8.
            ShowIO4Panel("Master Notional", true, 8);
        }

        //-----------------------------------------------------------------------------
        private void ShowIO4Panel(string modName, bool masterNotionals, int digitalMultiple) 
        {
            btnIO4OK.Enabled = false;

            // Both values are set before the text fields below, because setting their Text fires
            // edtIO4_TextChanged, which reads _edittingDIMultiple.
            _edittingMasterNotionals = masterNotionals;
            _edittingDIMultiple = digitalMultiple;
            lblIO4Multiple.Text = string.Format("(Multiples of {0})", digitalMultiple.ToString());
            
            // Master notionals prefill the current counts, which can enable OK at once through
            // edtIO4_TextChanged. A new module starts blank, and OK stays off until all four
            // fields are filled.
            edtIO4_DI.Text = masterNotionals ? _masterModule.NDI.ToString() : "";
            edtIO4_DO.Text = masterNotionals ? _masterModule.NDO.ToString() : "";
            edtIO4_AI.Text = masterNotionals ? _masterModule.NAI.ToString() : "";
            edtIO4_AO.Text = masterNotionals ? _masterModule.NAO.ToString() : "";
            
            lblIO4Title.Text = string.Format("Configure {0} IO", modName);

            pnlIO4.Top = this.Height;
            pnlIO4.Visible = true;
            edtIO4_DI.Focus();
            pnlIO4.ShowPanel();
        }

        //-----------------------------------------------------------------------------
        private void btnIO4Cancel_Click(object sender, EventArgs e)
        {
            // Cancelling master notionals changes nothing; cancelling a new module's IO removes
            // the half-built module.
            if(!_edittingMasterNotionals && _modules.ContainsKey(_curEditAddr)) 
            {
                _modules.Remove(_curEditAddr);
            }
            pnlIO4.HidePanel();
        }

        //-----------------------------------------------------------------------------
        private void btnIO4OK_Click(object sender, EventArgs e)
        {
            pnlIO4.HidePanel();

            // Master edits write the N counts and module edits write the R counts; validation
            // keeps each value within 0 to 240, so the byte casts keep the entered number.
            if(_edittingMasterNotionals) 
            {
                _masterModule.NDI = (byte)edtIO4_DI.Value;
                _masterModule.NDO = (byte)edtIO4_DO.Value;
                _masterModule.NAI = (byte)edtIO4_AI.Value;
                _masterModule.NAO = (byte)edtIO4_AO.Value;
            }
            else 
            {
                IPBModule module = _modules[_curEditAddr];
                module.RDI = (byte)edtIO4_DI.Value;
                module.RDO = (byte)edtIO4_DO.Value;
                module.RAI = (byte)edtIO4_AI.Value;
                module.RAO = (byte)edtIO4_AO.Value;
                _modules[_curEditAddr] = module;
            }
            
            // Grid and unit are refreshed only on OK; a cancelled module never reached the grid.
            PopulateGrid();
            SaveIPBChanges();
        }

        //-----------------------------------------------------------------------------
        private void edtIO4_TextChanged(object sender, EventArgs e)
        {
            bool valid = true;

            // Every field must be filled and within 0 to 240.
            if( edtIO4_DI.Text.Length == 0 || 
                edtIO4_DO.Text.Length == 0 || 
                edtIO4_AI.Text.Length == 0 || 
                edtIO4_AO.Text.Length == 0) 
            {
                valid = false;
            }

            if( !edtIO4_DI.IsValid(0, 240) || 
                !edtIO4_DO.IsValid(0, 240) || 
                !edtIO4_AI.IsValid(0, 240) || 
                !edtIO4_AO.IsValid(0, 240)) 
            {
                valid = false;
            }

            // Only DI and DO must divide by _edittingDIMultiple. With 16, a DI of 24 leaves 8 and
            // blocks OK, while 32 passes; AI and AO take any value in range.
            if(edtIO4_DI.Value % _edittingDIMultiple != 0 || 
                edtIO4_DO.Value % _edittingDIMultiple != 0) 
            {
                valid = false;
            }

            btnIO4OK.Enabled = valid;
        }

        //-----------------------------------------------------------------------------
        private void ShowIO8Panel(string modName)
        {
            // Clearing the fields fires edtIO8_TextChanged, which keeps OK off while they are
            // blank.
            btnIO8OK.Enabled = false;

            edtIO8_DI.Text = "";
            edtIO8_DO.Text = "";
            edtIO8_AI.Text = "";
            edtIO8_AO.Text = "";
            
            edtIO8_NDI.Text = "";
            edtIO8_NDO.Text = "";
            edtIO8_NAI.Text = "";
            edtIO8_NAO.Text = "";
            
            lblIO8Title.Text = string.Format("Configure {0} IO", modName);

            pnlIO8.Top = this.Height;
            pnlIO8.Visible = true;
            edtIO8_DI.Focus();
            pnlIO8.ShowPanel();
        }

        //-----------------------------------------------------------------------------
        private void btnIO8Cancel_Click(object sender, EventArgs e)
        {
            // Also reached after a comms address was entered, so cancelling here drops that
            // address along with the module.
            if(_modules.ContainsKey(_curEditAddr)) 
            {
                _modules.Remove(_curEditAddr);
            }
            pnlIO8.HidePanel();
        }

        //-----------------------------------------------------------------------------
        private void btnIO8OK_Click(object sender, EventArgs e)
        {
            pnlIO8.HidePanel();

            // Writes all eight counts to the module created in btnAddOK_Click, keeping any
            // CommsAddr set earlier in the chain.
            IPBModule module = _modules[_curEditAddr];
            module.RDI = (byte)edtIO8_DI.Value;
            module.RDO = (byte)edtIO8_DO.Value;
            module.RAI = (byte)edtIO8_AI.Value;
            module.RAO = (byte)edtIO8_AO.Value;
            module.NDI = (byte)edtIO8_NDI.Value;
            module.NDO = (byte)edtIO8_NDO.Value;
            module.NAI = (byte)edtIO8_NAI.Value;
            module.NAO = (byte)edtIO8_NAO.Value;
            _modules[_curEditAddr] = module;
            
            PopulateGrid();
            SaveIPBChanges();
        }

        //-----------------------------------------------------------------------------
        private void edtIO8_TextChanged(object sender, EventArgs e)
        {
            bool valid = true;

            // Only the four R fields are checked for being empty, but all eight must be within 0
            // to 240.
            if( edtIO8_DI.Text.Length == 0 || 
                edtIO8_DO.Text.Length == 0 || 
                edtIO8_AI.Text.Length == 0 || 
                edtIO8_AO.Text.Length == 0) 
            {
                valid = false;
            }

            if( !edtIO8_DI.IsValid(0, 240) || 
                !edtIO8_DO.IsValid(0, 240) || 
                !edtIO8_AI.IsValid(0, 240) || 
                !edtIO8_AO.IsValid(0, 240) || 
                !edtIO8_NDI.IsValid(0, 240) ||
                !edtIO8_NDO.IsValid(0, 240) ||
                !edtIO8_NAI.IsValid(0, 240) ||
                !edtIO8_NAO.IsValid(0, 240)) 
            {
                valid = false;
            }

            // The four digital counts must divide by 8, so 12 is refused and 16 accepted; analog
            // counts need not.
            if( edtIO8_DI.Value % 8 != 0 || 
                edtIO8_DO.Value % 8 != 0 ||
                edtIO8_NDI.Value % 8 != 0 ||
                edtIO8_NDO.Value % 8 != 0) 
            {
                valid = false;
            }
            btnIO8OK.Enabled = valid;
        }

        //-----------------------------------------------------------------------------
        private void ShowCommsAddrPanel() 
        {
            // Same show sequence as the other panels, with OK off until a valid address is typed.
            btnCAddrOK.Enabled = false;
            edtCAddr.Text = "";
            pnlCommsAddr.Top = this.Height;
            pnlCommsAddr.Visible = true;
            edtCAddr.Focus();
            pnlCommsAddr.ShowPanel();
        }

        //-----------------------------------------------------------------------------
        private void edtCommsAddr_TextChanged(object sender, EventArgs e)
        {
            bool valid = true;
            
            if(edtCAddr.Text.Length == 0) 
            {
                valid = false;
            }
            
            // Uses the same 1 to 250 range as module addresses.
            if(!edtCAddr.IsValid(1, 250)) 
            {
                valid = false;
            }
            
            btnCAddrOK.Enabled = valid;
        }

        //-----------------------------------------------------------------------------
        private void btnCAddrCancel_Click(object sender, EventArgs e)
        {
            if(_modules.ContainsKey(_curEditAddr)) 
            {
                _modules.Remove(_curEditAddr);
            }
            pnlCommsAddr.HidePanel();
        }

        //-----------------------------------------------------------------------------
        private void btnCAddrOK_Click(object sender, EventArgs e)
        {
            pnlCommsAddr.HidePanel();

            // Stores the comms address and moves straight on to the IO8 panel; nothing is sent
            // until that panel's OK.
            IPBModule module = _modules[_curEditAddr];
            module.CommsAddr = (byte)edtCAddr.Value;
            _modules[_curEditAddr] = module;

            ShowIO8Panel(module.ModuleName);
        }

        //-----------------------------------------------------------------------------
        public void SaveToDisk(IniFile saveFile)
        {
            // Master notional counts go under the IPB section, while the master address goes under
            // Module, where LoadFromDisk reads it back.
            saveFile.IniWriteValue(Category, "Master NDI", _masterModule.NDI.ToString());
            saveFile.IniWriteValue(Category, "Master NDO", _masterModule.NDO.ToString());
            saveFile.IniWriteValue(Category, "Master NAI", _masterModule.NAI.ToString());
            saveFile.IniWriteValue(Category, "Master NAO", _masterModule.NAO.ToString());
            saveFile.IniWriteValue("Module", "Address", _masterModule.ModuleAddress.ToString());
            // Always writes 20 slots. Slaves fill slots 1 to Count in address order and the rest
            // get a default IPBModule, so a shorter list overwrites slots left by an earlier,
            // longer one.
            for(int i = 0; i < 20; ++i) 
            {
                if(i < _modules.Count) 
                {
                    _modules[_modules.Keys[i]].ToINI(saveFile, Category, i + 1);
                }
                else 
                {
                    new IPBModule().ToINI(saveFile, Category, i + 1);
                }
            }
        }

        //-----------------------------------------------------------------------------
        public void LoadFromDisk(IniFile loadFile)
        {
            // Defaults apply when a key is missing: address 1 and notional counts 0. The byte
            // casts keep only the low 8 bits of larger numbers.
            _masterModule.ModuleAddress = loadFile.IniReadInt("Module", "Address", 1);
            _masterModule.IsMaster = true;
            _masterModule.NDI = (byte)loadFile.IniReadInt(Category, "Master NDI", 0);
            _masterModule.NDO = (byte)loadFile.IniReadInt(Category, "Master NDO", 0);
            _masterModule.NAI = (byte)loadFile.IniReadInt(Category, "Master NAI", 0);
            _masterModule.NAO = (byte)loadFile.IniReadInt(Category, "Master NAO", 0);

            _modules.Clear();
            // Stops at the first slot whose address reads as 255, so later slots are ignored; a
            // repeated address makes SortedList.Add throw.
            for(int i = 0; i < 20; ++i) 
            {
                IPBModule module = new IPBModule(loadFile, Category, i + 1);
                if(module.ModuleAddress == 255) 
                {
                    break;
                }
                _modules.Add(module.ModuleAddress, module);
            }

            // Only the grid is refreshed; the loaded list reaches the unit at the next
            // SaveIPBChanges.
            PopulateGrid();
        }

        //-----------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when there is one, before base disposal.
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //-----------------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.lvModuleList = new System.Windows.Forms.ListView();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colDesc = new System.Windows.Forms.ColumnHeader();
            this.colAddr = new System.Windows.Forms.ColumnHeader();
            this.colCAddr = new System.Windows.Forms.ColumnHeader();
            this.colRDI = new System.Windows.Forms.ColumnHeader();
            this.colRDO = new System.Windows.Forms.ColumnHeader();
            this.colNDI = new System.Windows.Forms.ColumnHeader();
            this.colNDO = new System.Windows.Forms.ColumnHeader();
            this.colRAI = new System.Windows.Forms.ColumnHeader();
            this.colRAO = new System.Windows.Forms.ColumnHeader();
            this.colNAI = new System.Windows.Forms.ColumnHeader();
            this.colNAO = new System.Windows.Forms.ColumnHeader();
            this.btnAdd = new System.Windows.Forms.Button();
            this.pnlAddModule = new Workbench.Controls.SlidePanel();
            this.btnAddCancel = new System.Windows.Forms.Button();
            this.btnAddOK = new System.Windows.Forms.Button();
            this.cbxModType = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.edtAddr = new Workbench.Controls.NumericTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnRemoveAll = new System.Windows.Forms.Button();
            this.pnlIO4 = new Workbench.Controls.SlidePanel();
            this.lblIO4Title = new System.Windows.Forms.Label();
            this.edtIO4_AO = new Workbench.Controls.NumericTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.edtIO4_AI = new Workbench.Controls.NumericTextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.edtIO4_DO = new Workbench.Controls.NumericTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btnIO4Cancel = new System.Windows.Forms.Button();
            this.btnIO4OK = new System.Windows.Forms.Button();
            this.lblIO4Multiple = new System.Windows.Forms.Label();
            this.edtIO4_DI = new Workbench.Controls.NumericTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pnlIO8 = new Workbench.Controls.SlidePanel();
            this.edtIO8_NAO = new Workbench.Controls.NumericTextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.edtIO8_NAI = new Workbench.Controls.NumericTextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.edtIO8_NDO = new Workbench.Controls.NumericTextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.edtIO8_NDI = new Workbench.Controls.NumericTextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.lblIO8Title = new System.Windows.Forms.Label();
            this.edtIO8_AO = new Workbench.Controls.NumericTextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.edtIO8_AI = new Workbench.Controls.NumericTextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.edtIO8_DO = new Workbench.Controls.NumericTextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.btnIO8Cancel = new System.Windows.Forms.Button();
            this.btnIO8OK = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.edtIO8_DI = new Workbench.Controls.NumericTextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.pnlCommsAddr = new Workbench.Controls.SlidePanel();
            this.btnCAddrCancel = new System.Windows.Forms.Button();
            this.btnCAddrOK = new System.Windows.Forms.Button();
            this.edtCAddr = new Workbench.Controls.NumericTextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.btnMasterNotionals = new System.Windows.Forms.Button();
            this.pnlAddModule.SuspendLayout();
            this.pnlIO4.SuspendLayout();
            this.pnlIO8.SuspendLayout();
            this.pnlCommsAddr.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvModuleList
            // 
            this.lvModuleList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvModuleList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                        this.colType,
                        this.colDesc,
                        this.colAddr,
                        this.colCAddr,
                        this.colRDI,
                        this.colRDO,
                        this.colNDI,
                        this.colNDO,
                        this.colRAI,
                        this.colRAO,
                        this.colNAI,
                        this.colNAO});
            this.lvModuleList.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvModuleList.FullRowSelect = true;
            this.lvModuleList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvModuleList.Location = new System.Drawing.Point(0, 0);
            this.lvModuleList.MultiSelect = false;
            this.lvModuleList.Name = "lvModuleList";
            this.lvModuleList.ShowGroups = false;
            this.lvModuleList.Size = new System.Drawing.Size(543, 706);
            this.lvModuleList.TabIndex = 23;
            this.lvModuleList.UseCompatibleStateImageBehavior = false;
            this.lvModuleList.View = System.Windows.Forms.View.Details;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 40;
            // 
            // colDesc
            // 
            this.colDesc.Text = "Description";
            this.colDesc.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colDesc.Width = 100;
            // 
            // colAddr
            // 
            this.colAddr.Text = "Addr";
            this.colAddr.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colAddr.Width = 40;
            // 
            // colCAddr
            // 
            this.colCAddr.Text = "CAddr";
            this.colCAddr.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colCAddr.Width = 40;
            // 
            // colRDI
            // 
            this.colRDI.Text = "RDI";
            this.colRDI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colRDI.Width = 40;
            // 
            // colRDO
            // 
            this.colRDO.Text = "RDO";
            this.colRDO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colRDO.Width = 40;
            // 
            // colNDI
            // 
            this.colNDI.Text = "NDI";
            this.colNDI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colNDI.Width = 40;
            // 
            // colNDO
            // 
            this.colNDO.Text = "NDO";
            this.colNDO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colNDO.Width = 40;
            // 
            // colRAI
            // 
            this.colRAI.Text = "RAI";
            this.colRAI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colRAI.Width = 40;
            // 
            // colRAO
            // 
            this.colRAO.Text = "RAO";
            this.colRAO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colRAO.Width = 40;
            // 
            // colNAI
            // 
            this.colNAI.Text = "NAI";
            this.colNAI.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colNAI.Width = 40;
            // 
            // colNAO
            // 
            this.colNAO.Text = "NAO";
            this.colNAO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colNAO.Width = 40;
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAdd.Location = new System.Drawing.Point(12, 718);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(118, 24);
            this.btnAdd.TabIndex = 24;
            this.btnAdd.Text = "Add Module";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // pnlAddModule
            // 
            this.pnlAddModule.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAddModule.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlAddModule.Controls.Add(this.btnAddCancel);
            this.pnlAddModule.Controls.Add(this.btnAddOK);
            this.pnlAddModule.Controls.Add(this.cbxModType);
            this.pnlAddModule.Controls.Add(this.label2);
            this.pnlAddModule.Controls.Add(this.edtAddr);
            this.pnlAddModule.Controls.Add(this.label1);
            this.pnlAddModule.Location = new System.Drawing.Point(16, 35);
            this.pnlAddModule.Name = "pnlAddModule";
            this.pnlAddModule.Size = new System.Drawing.Size(540, 106);
            this.pnlAddModule.TabIndex = 25;
            // 
            // btnAddCancel
            // 
            this.btnAddCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAddCancel.Location = new System.Drawing.Point(451, 64);
            this.btnAddCancel.Name = "btnAddCancel";
            this.btnAddCancel.Size = new System.Drawing.Size(72, 24);
            this.btnAddCancel.TabIndex = 5;
            this.btnAddCancel.Text = "Cancel";
            this.btnAddCancel.UseVisualStyleBackColor = true;
            this.btnAddCancel.Click += new System.EventHandler(this.btnAddCancel_Click);
            // 
            // btnAddOK
            // 
            this.btnAddOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAddOK.Location = new System.Drawing.Point(374, 64);
            this.btnAddOK.Name = "btnAddOK";
            this.btnAddOK.Size = new System.Drawing.Size(72, 24);
            this.btnAddOK.TabIndex = 4;
            this.btnAddOK.Text = "OK";
            this.btnAddOK.UseVisualStyleBackColor = true;
            this.btnAddOK.Click += new System.EventHandler(this.btnAddOK_Click);
            // 
            // cbxModType
            // 
            this.cbxModType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxModType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxModType.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbxModType.FormattingEnabled = true;
            this.cbxModType.Location = new System.Drawing.Point(354, 23);
            this.cbxModType.Name = "cbxModType";
            this.cbxModType.Size = new System.Drawing.Size(172, 24);
            this.cbxModType.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(258, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "Module Type";
            // 
            // edtAddr
            // 
            this.edtAddr.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtAddr.Location = new System.Drawing.Point(173, 23);
            this.edtAddr.MaxLength = 3;
            this.edtAddr.Name = "edtAddr";
            this.edtAddr.Size = new System.Drawing.Size(48, 22);
            this.edtAddr.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(158, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Unique Module Address";
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRemove.Location = new System.Drawing.Point(136, 718);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(118, 24);
            this.btnRemove.TabIndex = 26;
            this.btnRemove.Text = "Remove Module";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnRemoveAll
            // 
            this.btnRemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRemoveAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRemoveAll.Location = new System.Drawing.Point(260, 718);
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.Size = new System.Drawing.Size(118, 24);
            this.btnRemoveAll.TabIndex = 27;
            this.btnRemoveAll.Text = "Remove All";
            this.btnRemoveAll.UseVisualStyleBackColor = true;
            this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
            // 
            // pnlIO4
            // 
            this.pnlIO4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlIO4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlIO4.Controls.Add(this.lblIO4Title);
            this.pnlIO4.Controls.Add(this.edtIO4_AO);
            this.pnlIO4.Controls.Add(this.label6);
            this.pnlIO4.Controls.Add(this.edtIO4_AI);
            this.pnlIO4.Controls.Add(this.label7);
            this.pnlIO4.Controls.Add(this.edtIO4_DO);
            this.pnlIO4.Controls.Add(this.label5);
            this.pnlIO4.Controls.Add(this.btnIO4Cancel);
            this.pnlIO4.Controls.Add(this.btnIO4OK);
            this.pnlIO4.Controls.Add(this.lblIO4Multiple);
            this.pnlIO4.Controls.Add(this.edtIO4_DI);
            this.pnlIO4.Controls.Add(this.label4);
            this.pnlIO4.Location = new System.Drawing.Point(16, 147);
            this.pnlIO4.Name = "pnlIO4";
            this.pnlIO4.Size = new System.Drawing.Size(540, 153);
            this.pnlIO4.TabIndex = 28;
            // 
            // lblIO4Title
            // 
            this.lblIO4Title.AutoSize = true;
            this.lblIO4Title.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIO4Title.Location = new System.Drawing.Point(9, 11);
            this.lblIO4Title.Name = "lblIO4Title";
            this.lblIO4Title.Size = new System.Drawing.Size(148, 16);
            this.lblIO4Title.TabIndex = 0;
            this.lblIO4Title.Text = "Configure [module] IO";
            // 
            // edtIO4_AO
            // 
            this.edtIO4_AO.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO4_AO.Location = new System.Drawing.Point(330, 74);
            this.edtIO4_AO.MaxLength = 3;
            this.edtIO4_AO.Name = "edtIO4_AO";
            this.edtIO4_AO.Size = new System.Drawing.Size(48, 22);
            this.edtIO4_AO.TabIndex = 9;
            this.edtIO4_AO.TextChanged += new System.EventHandler(this.edtIO4_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(198, 77);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(105, 16);
            this.label6.TabIndex = 8;
            this.label6.Text = "Analog Outputs";
            // 
            // edtIO4_AI
            // 
            this.edtIO4_AI.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO4_AI.Location = new System.Drawing.Point(131, 74);
            this.edtIO4_AI.MaxLength = 3;
            this.edtIO4_AI.Name = "edtIO4_AI";
            this.edtIO4_AI.Size = new System.Drawing.Size(48, 22);
            this.edtIO4_AI.TabIndex = 7;
            this.edtIO4_AI.TextChanged += new System.EventHandler(this.edtIO4_TextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(9, 77);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(95, 16);
            this.label7.TabIndex = 6;
            this.label7.Text = "Analog Inputs";
            // 
            // edtIO4_DO
            // 
            this.edtIO4_DO.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO4_DO.Location = new System.Drawing.Point(330, 43);
            this.edtIO4_DO.MaxLength = 3;
            this.edtIO4_DO.Name = "edtIO4_DO";
            this.edtIO4_DO.Size = new System.Drawing.Size(48, 22);
            this.edtIO4_DO.TabIndex = 4;
            this.edtIO4_DO.TextChanged += new System.EventHandler(this.edtIO4_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(198, 46);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(101, 16);
            this.label5.TabIndex = 3;
            this.label5.Text = "Digital Outputs";
            // 
            // btnIO4Cancel
            // 
            this.btnIO4Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIO4Cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnIO4Cancel.Location = new System.Drawing.Point(451, 111);
            this.btnIO4Cancel.Name = "btnIO4Cancel";
            this.btnIO4Cancel.Size = new System.Drawing.Size(72, 24);
            this.btnIO4Cancel.TabIndex = 11;
            this.btnIO4Cancel.Text = "Cancel";
            this.btnIO4Cancel.UseVisualStyleBackColor = true;
            this.btnIO4Cancel.Click += new System.EventHandler(this.btnIO4Cancel_Click);
            // 
            // btnIO4OK
            // 
            this.btnIO4OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIO4OK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnIO4OK.Location = new System.Drawing.Point(374, 111);
            this.btnIO4OK.Name = "btnIO4OK";
            this.btnIO4OK.Size = new System.Drawing.Size(72, 24);
            this.btnIO4OK.TabIndex = 10;
            this.btnIO4OK.Text = "OK";
            this.btnIO4OK.UseVisualStyleBackColor = true;
            this.btnIO4OK.Click += new System.EventHandler(this.btnIO4OK_Click);
            // 
            // lblIO4Multiple
            // 
            this.lblIO4Multiple.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIO4Multiple.AutoSize = true;
            this.lblIO4Multiple.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIO4Multiple.Location = new System.Drawing.Point(404, 46);
            this.lblIO4Multiple.Name = "lblIO4Multiple";
            this.lblIO4Multiple.Size = new System.Drawing.Size(108, 16);
            this.lblIO4Multiple.TabIndex = 5;
            this.lblIO4Multiple.Text = "(multiples of 16)";
            // 
            // edtIO4_DI
            // 
            this.edtIO4_DI.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO4_DI.Location = new System.Drawing.Point(131, 43);
            this.edtIO4_DI.MaxLength = 3;
            this.edtIO4_DI.Name = "edtIO4_DI";
            this.edtIO4_DI.Size = new System.Drawing.Size(48, 22);
            this.edtIO4_DI.TabIndex = 2;
            this.edtIO4_DI.TextChanged += new System.EventHandler(this.edtIO4_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(9, 46);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(91, 16);
            this.label4.TabIndex = 1;
            this.label4.Text = "Digital Inputs";
            // 
            // pnlIO8
            // 
            this.pnlIO8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlIO8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlIO8.Controls.Add(this.edtIO8_NAO);
            this.pnlIO8.Controls.Add(this.label17);
            this.pnlIO8.Controls.Add(this.edtIO8_NAI);
            this.pnlIO8.Controls.Add(this.label18);
            this.pnlIO8.Controls.Add(this.label16);
            this.pnlIO8.Controls.Add(this.edtIO8_NDO);
            this.pnlIO8.Controls.Add(this.label14);
            this.pnlIO8.Controls.Add(this.edtIO8_NDI);
            this.pnlIO8.Controls.Add(this.label15);
            this.pnlIO8.Controls.Add(this.lblIO8Title);
            this.pnlIO8.Controls.Add(this.edtIO8_AO);
            this.pnlIO8.Controls.Add(this.label9);
            this.pnlIO8.Controls.Add(this.edtIO8_AI);
            this.pnlIO8.Controls.Add(this.label10);
            this.pnlIO8.Controls.Add(this.edtIO8_DO);
            this.pnlIO8.Controls.Add(this.label11);
            this.pnlIO8.Controls.Add(this.btnIO8Cancel);
            this.pnlIO8.Controls.Add(this.btnIO8OK);
            this.pnlIO8.Controls.Add(this.label12);
            this.pnlIO8.Controls.Add(this.edtIO8_DI);
            this.pnlIO8.Controls.Add(this.label13);
            this.pnlIO8.Location = new System.Drawing.Point(16, 306);
            this.pnlIO8.Name = "pnlIO8";
            this.pnlIO8.Size = new System.Drawing.Size(540, 218);
            this.pnlIO8.TabIndex = 29;
            // 
            // edtIO8_NAO
            // 
            this.edtIO8_NAO.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO8_NAO.Location = new System.Drawing.Point(330, 139);
            this.edtIO8_NAO.MaxLength = 3;
            this.edtIO8_NAO.Name = "edtIO8_NAO";
            this.edtIO8_NAO.Size = new System.Drawing.Size(48, 22);
            this.edtIO8_NAO.TabIndex = 18;
            this.edtIO8_NAO.TextChanged += new System.EventHandler(this.edtIO8_TextChanged);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.Location = new System.Drawing.Point(198, 142);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(84, 16);
            this.label17.TabIndex = 17;
            this.label17.Text = "Notional AO";
            // 
            // edtIO8_NAI
            // 
            this.edtIO8_NAI.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO8_NAI.Location = new System.Drawing.Point(131, 139);
            this.edtIO8_NAI.MaxLength = 3;
            this.edtIO8_NAI.Name = "edtIO8_NAI";
            this.edtIO8_NAI.Size = new System.Drawing.Size(48, 22);
            this.edtIO8_NAI.TabIndex = 16;
            this.edtIO8_NAI.TextChanged += new System.EventHandler(this.edtIO8_TextChanged);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new System.Drawing.Point(9, 142);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(78, 16);
            this.label18.TabIndex = 15;
            this.label18.Text = "Notional AI";
            // 
            // label16
            // 
            this.label16.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label16.AutoSize = true;
            this.label16.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(404, 78);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(101, 16);
            this.label16.TabIndex = 10;
            this.label16.Text = "(multiples of 8)";
            // 
            // edtIO8_NDO
            // 
            this.edtIO8_NDO.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO8_NDO.Location = new System.Drawing.Point(330, 75);
            this.edtIO8_NDO.MaxLength = 3;
            this.edtIO8_NDO.Name = "edtIO8_NDO";
            this.edtIO8_NDO.Size = new System.Drawing.Size(48, 22);
            this.edtIO8_NDO.TabIndex = 9;
            this.edtIO8_NDO.TextChanged += new System.EventHandler(this.edtIO8_TextChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(198, 78);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(84, 16);
            this.label14.TabIndex = 8;
            this.label14.Text = "Notional DO";
            // 
            // edtIO8_NDI
            // 
            this.edtIO8_NDI.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO8_NDI.Location = new System.Drawing.Point(131, 75);
            this.edtIO8_NDI.MaxLength = 3;
            this.edtIO8_NDI.Name = "edtIO8_NDI";
            this.edtIO8_NDI.Size = new System.Drawing.Size(48, 22);
            this.edtIO8_NDI.TabIndex = 7;
            this.edtIO8_NDI.TextChanged += new System.EventHandler(this.edtIO8_TextChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(9, 78);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(78, 16);
            this.label15.TabIndex = 6;
            this.label15.Text = "Notional DI";
            // 
            // lblIO8Title
            // 
            this.lblIO8Title.AutoSize = true;
            this.lblIO8Title.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIO8Title.Location = new System.Drawing.Point(9, 11);
            this.lblIO8Title.Name = "lblIO8Title";
            this.lblIO8Title.Size = new System.Drawing.Size(148, 16);
            this.lblIO8Title.TabIndex = 0;
            this.lblIO8Title.Text = "Configure [module] IO";
            // 
            // edtIO8_AO
            // 
            this.edtIO8_AO.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO8_AO.Location = new System.Drawing.Point(330, 107);
            this.edtIO8_AO.MaxLength = 3;
            this.edtIO8_AO.Name = "edtIO8_AO";
            this.edtIO8_AO.Size = new System.Drawing.Size(48, 22);
            this.edtIO8_AO.TabIndex = 14;
            this.edtIO8_AO.TextChanged += new System.EventHandler(this.edtIO8_TextChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(198, 110);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(105, 16);
            this.label9.TabIndex = 13;
            this.label9.Text = "Analog Outputs";
            // 
            // edtIO8_AI
            // 
            this.edtIO8_AI.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO8_AI.Location = new System.Drawing.Point(131, 107);
            this.edtIO8_AI.MaxLength = 3;
            this.edtIO8_AI.Name = "edtIO8_AI";
            this.edtIO8_AI.Size = new System.Drawing.Size(48, 22);
            this.edtIO8_AI.TabIndex = 12;
            this.edtIO8_AI.TextChanged += new System.EventHandler(this.edtIO8_TextChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(9, 110);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(95, 16);
            this.label10.TabIndex = 11;
            this.label10.Text = "Analog Inputs";
            // 
            // edtIO8_DO
            // 
            this.edtIO8_DO.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO8_DO.Location = new System.Drawing.Point(330, 43);
            this.edtIO8_DO.MaxLength = 3;
            this.edtIO8_DO.Name = "edtIO8_DO";
            this.edtIO8_DO.Size = new System.Drawing.Size(48, 22);
            this.edtIO8_DO.TabIndex = 4;
            this.edtIO8_DO.TextChanged += new System.EventHandler(this.edtIO8_TextChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(198, 46);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(101, 16);
            this.label11.TabIndex = 3;
            this.label11.Text = "Digital Outputs";
            // 
            // btnIO8Cancel
            // 
            this.btnIO8Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIO8Cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnIO8Cancel.Location = new System.Drawing.Point(451, 176);
            this.btnIO8Cancel.Name = "btnIO8Cancel";
            this.btnIO8Cancel.Size = new System.Drawing.Size(72, 24);
            this.btnIO8Cancel.TabIndex = 20;
            this.btnIO8Cancel.Text = "Cancel";
            this.btnIO8Cancel.UseVisualStyleBackColor = true;
            this.btnIO8Cancel.Click += new System.EventHandler(this.btnIO8Cancel_Click);
            // 
            // btnIO8OK
            // 
            this.btnIO8OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIO8OK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnIO8OK.Location = new System.Drawing.Point(374, 176);
            this.btnIO8OK.Name = "btnIO8OK";
            this.btnIO8OK.Size = new System.Drawing.Size(72, 24);
            this.btnIO8OK.TabIndex = 19;
            this.btnIO8OK.Text = "OK";
            this.btnIO8OK.UseVisualStyleBackColor = true;
            this.btnIO8OK.Click += new System.EventHandler(this.btnIO8OK_Click);
            // 
            // label12
            // 
            this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(404, 46);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(101, 16);
            this.label12.TabIndex = 5;
            this.label12.Text = "(multiples of 8)";
            // 
            // edtIO8_DI
            // 
            this.edtIO8_DI.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtIO8_DI.Location = new System.Drawing.Point(131, 43);
            this.edtIO8_DI.MaxLength = 3;
            this.edtIO8_DI.Name = "edtIO8_DI";
            this.edtIO8_DI.Size = new System.Drawing.Size(48, 22);
            this.edtIO8_DI.TabIndex = 2;
            this.edtIO8_DI.TextChanged += new System.EventHandler(this.edtIO8_TextChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(9, 46);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(91, 16);
            this.label13.TabIndex = 1;
            this.label13.Text = "Digital Inputs";
            // 
            // pnlCommsAddr
            // 
            this.pnlCommsAddr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlCommsAddr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlCommsAddr.Controls.Add(this.btnCAddrCancel);
            this.pnlCommsAddr.Controls.Add(this.btnCAddrOK);
            this.pnlCommsAddr.Controls.Add(this.edtCAddr);
            this.pnlCommsAddr.Controls.Add(this.label19);
            this.pnlCommsAddr.Location = new System.Drawing.Point(12, 530);
            this.pnlCommsAddr.Name = "pnlCommsAddr";
            this.pnlCommsAddr.Size = new System.Drawing.Size(540, 106);
            this.pnlCommsAddr.TabIndex = 30;
            // 
            // btnCAddrCancel
            // 
            this.btnCAddrCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCAddrCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCAddrCancel.Location = new System.Drawing.Point(455, 64);
            this.btnCAddrCancel.Name = "btnCAddrCancel";
            this.btnCAddrCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCAddrCancel.TabIndex = 3;
            this.btnCAddrCancel.Text = "Cancel";
            this.btnCAddrCancel.UseVisualStyleBackColor = true;
            this.btnCAddrCancel.Click += new System.EventHandler(this.btnCAddrCancel_Click);
            // 
            // btnCAddrOK
            // 
            this.btnCAddrOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCAddrOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCAddrOK.Location = new System.Drawing.Point(378, 64);
            this.btnCAddrOK.Name = "btnCAddrOK";
            this.btnCAddrOK.Size = new System.Drawing.Size(72, 24);
            this.btnCAddrOK.TabIndex = 2;
            this.btnCAddrOK.Text = "OK";
            this.btnCAddrOK.UseVisualStyleBackColor = true;
            this.btnCAddrOK.Click += new System.EventHandler(this.btnCAddrOK_Click);
            // 
            // edtCAddr
            // 
            this.edtCAddr.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.edtCAddr.Location = new System.Drawing.Point(215, 23);
            this.edtCAddr.MaxLength = 3;
            this.edtCAddr.Name = "edtCAddr";
            this.edtCAddr.Size = new System.Drawing.Size(48, 22);
            this.edtCAddr.TabIndex = 1;
            this.edtCAddr.TextChanged += new System.EventHandler(this.edtCommsAddr_TextChanged);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new System.Drawing.Point(9, 26);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(200, 16);
            this.label19.TabIndex = 0;
            this.label19.Text = "Slave Module Comms Address";
            // 
            // btnMasterNotionals
            // 
            this.btnMasterNotionals.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMasterNotionals.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnMasterNotionals.Location = new System.Drawing.Point(411, 718);
            this.btnMasterNotionals.Name = "btnMasterNotionals";
            this.btnMasterNotionals.Size = new System.Drawing.Size(118, 24);
            this.btnMasterNotionals.TabIndex = 31;
            this.btnMasterNotionals.Text = "Master Notionals";
            this.btnMasterNotionals.UseVisualStyleBackColor = true;
            this.btnMasterNotionals.Click += new System.EventHandler(this.btnMasterNotionals_Click);
            // 
            // sheetIOConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlIO8);
            this.Controls.Add(this.pnlIO4);
            this.Controls.Add(this.pnlCommsAddr);
            this.Controls.Add(this.pnlAddModule);
            this.Controls.Add(this.btnMasterNotionals);
            this.Controls.Add(this.btnRemoveAll);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.lvModuleList);
            this.Name = "sheetIOConfig";
            this.Size = new System.Drawing.Size(543, 756);
            this.pnlAddModule.ResumeLayout(false);
            this.pnlAddModule.PerformLayout();
            this.pnlIO4.ResumeLayout(false);
            this.pnlIO4.PerformLayout();
            this.pnlIO8.ResumeLayout(false);
            this.pnlIO8.PerformLayout();
            this.pnlCommsAddr.ResumeLayout(false);
            this.pnlCommsAddr.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
