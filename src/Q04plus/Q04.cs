/*
 * Acts as the device handler for one RTU type inside the Workbench shell: it loads settings and
 * JSON schemas, builds the configuration, device-specific, diagnostics, system-data and licence
 * models, and creates one property sheet per page type. Requests to the RTU go through three
 * command handlers that share one packet handler. JSON-RPC state requests answer through
 * GuardedResponse into On…Retrieved handlers, which update SystemData and push it to a sheet. File
 * transfers (configuration, DLP, data log) go through BulkTransferRead/BulkTransferWrite, show a
 * spinner and end in a per-transfer callback. The tree view is rebuilt from the configuration
 * model whenever ModelChanged fires, and its context menu adds or removes tasks and dynamic IO
 * modules. The constructor must run before Initialise, which builds the first tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using System.Resources;
using System.Globalization;
using System.Security.Cryptography;
using System.Runtime;

using Workbench.Base;
using Workbench.Q04plus.GUI;
using Workbench.Q04plus.GUI.Sheets;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Task;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Licence;
using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer;
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC.RtuState;
using Workbench.Q04plus.Comms.WorkbenchProtocol.DataLogging;
using Workbench.Q04plus.Comms.WorkbenchProtocol.Legacy;
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState;
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;
using Workbench.Q04plus.RtuState;
using Workbench.Q04plus.RtuDataLogging;
using Workbench.HandlerBase;
using WorkshopPropertyGrid;

using Sheets = Workbench.Q04plus.GUI.Sheets;
using Licence = Workbench.Q04plus.Comms.WorkbenchProtocol.Licence;
using BulkTransfer = Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer;
using DLP = Workbench.Q04plus.Comms.WorkbenchProtocol.DLP;
using RtuIO = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;
using IOModule = Workbench.Q04plus.Model.IOModule;
using Master = Workbench.Q04plus.Model.Master;
using Slave = Workbench.Q04plus.Model.Slave;
using Server = Workbench.Q04plus.Model.Server;
using CommsIOModule = Workbench.Q04plus.Model.CommsIOModule;

/*
 * NOTES
 * 
 * Stacked Numerics Controls
 * =========================
 * Beware when you want to add 
 * a Numeric control into a stack panel (docking=up). 
 * The stacking seems to apply the panels docking to the Numeric also 
 * meaning it next sits side by side with the text field -
 * it is required to set the Dock property to Fill to get it to display properly
 * It might display fine in design mode but not in use!.
 * 
 * Windows Resource Localisation
 * ==============================
 * 1/ In order to use resources from within the seperate DeviceHandler assembly, make sure that the Properties.Resources
 *    class is fully qualified. (ie the using directive causes CS0104 ambiguous reference errors).
 * 2/ Make sure the to-be deployed satelite assemblies (languages resource dll files) are built into the correct
 *    language codified folders (sub folders of the deployment folder where the root assembly dlls are built to).
 *    Foe example for the french language files: \bin\fr\AssemblyNamee.resources.dll.
 * 3/ Make sure each time the resource files are changed that you save and binary export the Qt.tasks.&lt;lang-code&gt;.resx
 *    to ~xx~\bin\fr\Workbench.Q04plus.resources.dll  those used (if part of a multi project sln) .... for example...
 *    xl4sdk_platform\QLib\lang\QLib.Tasks.fr.resx
 *    xl4sdk_platform\Q04plus\Workbench\lang\Workbench.Q04plus.Tasks.fr.resx
 * 
 * 
 * Schema validator and VS integration
 * ====================================
 * If you need to (re)build the Json schema files used in Workbench,
 * Keep in mind that since Visual Studio 2012 properties of the schema files
 * are not shown any more; see http://connect.microsoft.com/VisualStudio/feedback/details/768094/xml-schema-content-issue-clears-new-metadata-elements-when-saving
 * 
 * To circumvent this problem, in order to be able to see/edit properties of the schemas, 
 * you can have another instance of VS 2012 with an empty project and solution loaded to do your editing.
 * 
 */

namespace Workbench.Q04plus
{
    /// <summary>
    /// Holds all per-device state for the shell form passed to the constructor. The models, sheets
    /// and command handlers are created once and reused. Only m_RTUConfiguration is replaced, by
    /// LoadConfiguration, and the tree view holds references into it, so every replacement is
    /// followed by a ModelChanged-driven rebuild.
    /// </summary>
    public class Q04plus : Workbench.Base.DeviceHandlerBase
    {
        // General Resource Handling
        //
        private const int LicenceKeyLength = 32;
        /// <summary>
        /// GenerateLicence builds its 8-byte message from LicenceSNLength serial characters
        /// followed by LicenceFeaturesLength feature bytes. OnLicenceGetResponse keeps only the
        /// first LicenceFeaturesLength * 4 = 16 characters of the code returned by the RTU.
        /// </summary>
        private const int LicenceSNLength = 4;
        private const int LicenceFeaturesLength = 4;

        /// <summary>
        /// These prefixes are joined to a normalised key by GetPrefixedString to form resource
        /// names. For example, C_TaskNameStringKeyPrefix with "modbus master" looks up
        /// "LabelTaskModbusMaster".
        /// </summary>
        private const string C_TaskNameStringKeyPrefix     = "LabelTask";
        private const string C_ModuleNameStringKeyPrefix   = "LabelModule";
        private const string C_TreeViewLabelPrefix         = "TreeViewLabel";
        private const string C_PageTitleStringKeyPrefix    = "PageTitle";
        private const string C_PageTextStringKeyPrefix     = "PageText";
        private const string C_PropertyHelpPrefix          = "PropertyHelp";
        private const string C_TreeViewToolTipPrefix       = "TreeViewTooltip";


        // Constants used with the Q04Plus implementation of the Json treeview
        // PlaceHolders Names
        private const string C_PlaceHolderContainerName    = "PlaceHolders";
        /// <summary>
        /// Serves both as the AppConfig name in the constructor and as the key of the tree's root
        /// node. GoToActivePage compares the selected sheet with the same literal to send a root
        /// selection to the overview page.
        /// </summary>
        public static string CDeviceShortName             = "Q04 Plus";

        // Datran Names
        private const string C_DatranNodeName = "datran";
        /// <summary>
        /// These strings are used as tree node keys, as context-menu item names and as resource
        /// keys for display names. TreeViewCtxMenu_AddItem_Click compares item names against them,
        /// so renaming one here changes all three uses at once.
        /// </summary>
        private const string C_SlaveRtuNodeName = "slave rtu";
        private const string C_ModbusMasterRootNodeName = "modbus master root";
        private const string C_ModbusSerialSlaveNodeName = "modbus serial slave";
        private const string C_ModbusEthernetSlaveNodeName = "modbus ethernet slave";

        // Tree View ordering
        private const string CName_RtuOverview = "Overview";
        /// <summary>
        /// CName_RtuOverview is the default page returned by GetDefaultTreeViewNodeName.
        /// CName_TaskOverview is the resource key for the label of the communications tasks branch.
        /// </summary>
        private const string CName_TaskOverview = "Comms Options";
        // --- 

        public event ModelChangedDelegate ModelChanged;
        /// <summary>
        /// Indexes into the shell's tree image list, cast to int when nodes are added. Several
        /// members share index 0, so those node kinds show the same image.
        /// </summary>
        private enum IconIdx
        {
            DNP3 = 0,
            Folder = 0,
            Form = 1,
            Analogue = 6,
            Digital = 7,
            DF1 = 0,
            Hardware = 14,
            PowerSupply = 15,
            DataLogging = 16,
            DLP = 17,
            GPIO = 0,
            Testing = 21,
            Licensing = 23,
            Ethernet = 24,
            Datran = 29,
            Rtu = 30,
            Modbus = 31,
            VellaZa = 32,
        }

        private struct ModuleManagementInfo
        {
            private Workbench.Q04plus.Model.Master ModuleContainer;
            private string ModuleType;
        }

        // Property sheets
        private Sheets.Blank m_sheetBlank;
        /// <summary>
        /// Each sheet is created once in InitSheets and shared by every node of its kind. A
        /// TreeViewNodeInfo pairs a sheet with the data object it should show when the node is
        /// selected.
        /// </summary>
        private Sheets.Test m_sheetTest;
        private Sheets.Overview m_sheetOverview;
        private Sheets.VoltageAlarm m_sheetBattery;
        private Sheets.DLP m_sheetDLP;
        private Sheets.DataLogging m_sheetDataLogging;
        private Sheets.EthernetPort m_sheetEthernetPort;
        private Sheets.ModbusMaster m_sheetModbusMaster;
        private Sheets.ModbusSlave m_sheetModbusSlave;
        private Sheets.ModbusClient m_sheetModbusClient;
        private Sheets.ModbusModule m_sheetModbusModule;
        private Sheets.ModbusTcpModule m_sheetModbusTcpModule;
        private Sheets.QCommsMaster m_sheetQCommsMaster;
        private Sheets.QCommsSlave m_sheetQCommsSlave;
        private Sheets.QCommsServer m_sheetQCommsServer;
        private Sheets.QCommsModule m_sheetQCommsModule;
        private Sheets.IPBMaster m_sheetIPBMaster;
        private Sheets.IPBModule m_sheetIPBModule;
        private Sheets.PlaceHolderContainer m_sheetPlaceHolderContainer;
        private Sheets.PlaceHolder m_sheetPlaceHolder;
        private Sheets.IOSummary m_sheetIOConfig;
        private Sheets.DI m_sheetDI;
        private Sheets.DO m_sheetDO;
        private Sheets.AI m_sheetAI;
        private Sheets.AO m_sheetAO;
        private Sheets.AnalogueConfiguration m_AnalogueConfiguration;
        private Sheets.AIRangeConfiguration m_AIRangeConfiguration;
        private Sheets.AIResolutionConfiguration m_AIResolutionConfiguration;
        private Sheets.AORangeConfiguration m_AORangeConfiguration;
        private Sheets.AOResolutionConfiguration m_AOResolutionConfiguration;
        private Sheets.AICalibration m_AICalibration;
        private Sheets.AOCalibration m_AOCalibration;
        private Sheets.AnalogueIOCalibration m_AnalogueIOCalibration;
        private Sheets.DigitalConfiguration m_digitalConfiguration;
        private Sheets.RtuDiagnostics m_rtuDiagnosticsView;
        private Sheets.RtuDiagnosticsConfig m_rtuDiagnosticsConfigView;
        private Sheets.Licensing m_sheetLicensing;
        private Sheets.CommsOverview m_sheetModulesOverview;
        private Sheets.ExtraIOOverview m_extraIosOverview;
        private Sheets.SelfTest m_sheetSelfTest;
        private sheetARMProgram m_sheetFirmwareUpgrade;
        private Sheets.LicensingPrivate m_sheetLicenceEnable;
        private DiagnosticsWindow m_diagnosticsWindow;

        /// <summary>
        /// The bulk-transfer, RTU IO and JSON-RPC state command handlers are all built in InitComms
        /// over the same packet handler, so a reset of that handler affects all three.
        /// </summary>
        private Comms.WorkbenchProtocol.BulkTransfer.CommandHandler m_bulkTransferCmdHandler;
        private AppConfig m_appConfig;
        private Model.Settings.Settings m_settings;
        private Model.Schema.Schema m_schema;
        private Model.Schema.Schema m_rtuSpecificSchema;
        private Model.Schema.Schema m_licenceSchema;
        /// <summary>
        /// Replaced wholesale by LoadConfiguration. The tree view, the sort call and the
        /// context-menu handlers read tasks and modules from whatever instance is current.
        /// </summary>
        private Model.Q04Plus m_RTUConfiguration;
        private Model.RtuSpecific m_rtuSpecific;
        private SystemData m_rtuData;
        private Model.Diagnostics m_RTUDiagnostics;
        private Info m_licenceInfo;
        private int _outstandingPacketReplies;
        private bool _fLoading;
        private bool _supportsDNP3;
        private Comms.WorkbenchProtocol.CommandHandler m_rtuIOCmdHandler;
        private Comms.WorkbenchProtocol.JsonRPC.RtuState.CommandHandler m_rtuStateCmdHandler;
        /// <summary>
        /// Set at the end of TreeView_CommsTasks. TreeViewUpdateModuleName searches from its
        /// parent, so a label can only be updated after the tree has been built once.
        /// </summary>
        private TreeNode m_tasksNode;

        private List<RtuTask> m_activeTasks = new List<RtuTask>();

        /// <summary>
        /// Both fields start at -1 and are set together from the loaded configuration in
        /// OnBulkTransferReadConfigDone. SaveToDevice asks for confirmation when the two differ.
        /// </summary>
        private float m_rtuVersion = -1;    // The handled device's version number
        private float m_configVersion = -1; // The current configuration version number
        /// <summary>
        /// Keyed by the name each sheet chooses, so subscribing again with the same key replaces
        /// the earlier recipient instead of adding a second one.
        /// </summary>
        private Dictionary<string, GUI.Sheets.Base> m_rtuEventRecipients = new Dictionary<string, GUI.Sheets.Base>();
        private bool m_debugPrint = true;


        /// <summary>
        /// The call order matters. Settings must exist before any model, the schemas before the
        /// models that validate against them, and comms before the sheets, because some sheets
        /// receive the packet handler in their constructors.
        /// </summary>
        public Q04plus(frmMain parent)
        {
            // Must do this first since the AppConfig defines the location of
            // the schema and schema-dependent objects such as the settings or RTU objects.
            m_appConfig = new AppConfig(StaticDeviceShortName);


            // On failure LoadSettings only shows a message, so construction continues with
            // whatever m_settings holds.
            LoadSettings();
            m_schema           = LoadSchema(m_appConfig.GetConfigSchemaFilepath());
            m_rtuSpecificSchema= LoadSchema(m_appConfig.GetDeviceSpecificConfigSchemaFilepath());
            m_licenceSchema    = LoadSchema(m_appConfig.GetLicenceSchemaFilepath());

            m_RTUConfiguration = new Model.Q04Plus(m_settings, m_schema);

            // The device-specific model is sized from the first native IO entry. With no entry, it
            // is built with zero analogue inputs and outputs.
            int ai = 0;
            int ao = 0;
            if (m_RTUConfiguration.NativeIO.Count > 0)
            {
                ai = m_RTUConfiguration.NativeIO[0].AI;
                ao = m_RTUConfiguration.NativeIO[0].AO;
            }
            m_rtuSpecific          = new Model.RtuSpecific(ai, ao, m_settings, m_rtuSpecificSchema);

            m_RTUDiagnostics       = new Model.Diagnostics(m_settings, m_schema);
            m_rtuData              = new SystemData(m_settings, m_schema);
            m_licenceInfo          = new Info(m_settings, m_licenceSchema);

            // _parent is the shell form. It is used for tree building, spinners, dialogs, enabling
            // buttons and the online state throughout the class.
            _parent                = parent;


            // InitComms must run before InitSheets. Sheets.DLP and the firmware sheet take
            // _packetHandler in their constructors and would otherwise receive null.
            InitComms();

            // Every LoadConfiguration raises ModelChanged, which rebuilds the whole tree and
            // reselects the active page through GUI_ModelChanged.
            this.ModelChanged += new ModelChangedDelegate(GUI_ModelChanged);

            InitSheets();
            InitDiagnostics();
        }

        /// <summary>
        /// Called by the shell after construction. It builds the full tree and then turns on the
        /// tree's context menu, which triggers SetupContextMenu for right-clicked nodes.
        /// </summary>
        public override void Initialise()
        {
            TreeView_Root();
            TreeViewCtxMenu_Enable();
        }

        /// <summary>
        /// Exposes the shell's grid so that sheets can reach it through this handler.
        /// </summary>
        public WorkshopPropertyGrid.WorkshopPropertyGrid PropertyGrid
        {
            get
            {
                return _parent.PropertyGrid;
            }
        }

        /// <summary>
        /// A deep refresh rebuilds the whole tree from the current model. Either way, the last
        /// selected page is selected again so the visible sheet matches the tree.
        /// </summary>
        private void RefreshDisplay(bool deep)
        {
            if (deep)
            {
                RebuildTreeView();
            }
            GoToActivePage();
        }

        /// <summary>
        /// Creates every sheet once. Sheets that need schema-driven validation get m_schema or
        /// m_licenceSchema, so the schemas must be loaded before this runs.
        /// </summary>
        private void InitSheets()
        {
            m_sheetOverview                  = new Sheets.Overview                  (this);
            m_sheetBattery                   = new Sheets.VoltageAlarm              (this, m_schema);
            m_sheetDLP                       = new Sheets.DLP                       (this, _packetHandler as Q04PlusPacketHandler);
            m_sheetDataLogging               = new Sheets.DataLogging               (this, m_schema);
            m_sheetLicensing                 = new Sheets.Licensing                 (this, m_licenceSchema);
            m_extraIosOverview               = new Sheets.ExtraIOOverview           (this);
            m_sheetModulesOverview           = new Sheets.CommsOverview             (this);
            // The modules overview sheet raises this after the user reorders modules. The handler
            // reorders the matching child nodes under every master.
            m_sheetModulesOverview.IOModuleListSorted += new Workbench.Q04plus.GUI.Sheets.IOModulesListSortedDelegate(PropertySheetModulesOverview_IOModulesSorted);


            // Task property sheets
            //
            m_sheetBlank                     = new Sheets.Blank                     (this);
            m_sheetTest                      = new Sheets.Test                      (this);
            m_sheetModbusSlave               = new Sheets.ModbusSlave               (this, m_schema);
            m_sheetQCommsSlave               = new Sheets.QCommsSlave               (this, m_schema);
            m_sheetQCommsServer              = new Sheets.QCommsServer              (this, m_schema);
            m_sheetModbusMaster              = new Sheets.ModbusMaster              (this, m_schema);
            m_sheetModbusClient              = new Sheets.ModbusClient              (this, m_schema);
            m_sheetModbusModule              = new Sheets.ModbusModule              (this, m_schema);
            m_sheetModbusTcpModule           = new Sheets.ModbusTcpModule           (this, m_schema);
            // Every module-type sheet reports property edits to the same handler, which relabels
            // the module's tree node when its Name or Address changes.
            m_sheetModbusModule.OnPropertyChanged    += new Sheets.PropertyChangedDelegate(PropertySheetModule_OnPropertyChanged);
            m_sheetModbusTcpModule.OnPropertyChanged += new Sheets.PropertyChangedDelegate(PropertySheetModule_OnPropertyChanged);

            m_sheetQCommsMaster              = new Sheets.QCommsMaster              (this, m_schema);
            m_sheetQCommsModule              = new Sheets.QCommsModule              (this, m_schema);
            m_sheetQCommsModule.OnPropertyChanged    += new Sheets.PropertyChangedDelegate(PropertySheetModule_OnPropertyChanged);


            m_sheetIPBMaster                 = new Sheets.IPBMaster                 (this, m_schema);
            m_sheetIPBModule                 = new Sheets.IPBModule                 (this, m_schema);
            m_sheetIPBModule.OnPropertyChanged += new Sheets.PropertyChangedDelegate(PropertySheetModule_OnPropertyChanged);


            // This is the only sheet constructed without the handler or a schema.
            m_sheetPlaceHolderContainer      = new Sheets.PlaceHolderContainer      ();
            m_sheetPlaceHolder               = new Sheets.PlaceHolder               (this, m_schema);
            m_sheetPlaceHolder.OnPropertyChanged     += new Sheets.PropertyChangedDelegate(PropertySheetModule_OnPropertyChanged);


            // RTU IO
            // 
            m_sheetIOConfig                  = new Sheets.IOSummary                 (this);
            m_sheetDI                        = new Sheets.DI                        (this);
            m_sheetDO                        = new Sheets.DO                        (this);
            m_sheetAI                        = new Sheets.AI                        (this);
            m_sheetAO                        = new Sheets.AO                        (this);

            m_AnalogueConfiguration          = new Sheets.AnalogueConfiguration     (this, m_schema);

            m_AIRangeConfiguration           = new Sheets.AIRangeConfiguration      (this, m_schema);
            m_AIResolutionConfiguration      = new Sheets.AIResolutionConfiguration (this, m_schema);

            m_AORangeConfiguration           = new Sheets.AORangeConfiguration      (this, m_schema);
            m_AOResolutionConfiguration      = new Sheets.AOResolutionConfiguration (this, m_schema);

            // The calibration sheets receive the configured default IO polling interval, so the
            // rate at which they refresh live values comes from AppConfig.
            m_AICalibration                  = new Sheets.AICalibration             (this, m_schema, m_appConfig.GetDefaultIOPollingInterval());
            m_AOCalibration                  = new Sheets.AOCalibration             (this, m_schema, m_appConfig.GetDefaultIOPollingInterval());

            m_AnalogueIOCalibration          = new Sheets.AnalogueIOCalibration     (this, m_schema, m_appConfig.GetDefaultIOPollingInterval());
            m_digitalConfiguration           = new Sheets.DigitalConfiguration      (this, m_schema);


            // RTU Overview
            // 
            m_sheetEthernetPort              = new Sheets.EthernetPort              (this, m_schema);
            m_rtuDiagnosticsView             = new Sheets.RtuDiagnostics            (this, m_schema);
            m_rtuDiagnosticsConfigView       = new Sheets.RtuDiagnosticsConfig      (this, m_schema);

            // VellaZa
            // 
            m_sheetSelfTest                  = new Sheets.SelfTest                  (this, m_schema);
            // The firmware upgrade sheet receives the shared packet handler along with fixed
            // device parameters that it uses for programming.
            m_sheetFirmwareUpgrade           = new sheetARMProgram                  (this, _packetHandler, 12.0d, FlashMagicARMNET.Devices.XL4_OP, new string[] { "369164085" });
            m_sheetLicenceEnable             = new Sheets.LicensingPrivate          (this, m_licenceSchema);
        }

        /// <summary>
        /// Sheets register here to receive connection, busy/available and transfer-complete events
        /// from NotifyEvent.
        /// </summary>
        public void SubscribeToRtuEvents(string key, Sheets.Base propertySheet)
        {
            m_rtuEventRecipients[key] = propertySheet;
        }

        /// <summary>
        /// Every registered sheet gets every event. A sheet that calls SubscribeToRtuEvents from
        /// inside OnRtuEvent would change the dictionary while it is being enumerated, and that
        /// throws.
        /// </summary>
        private void NotifyEvent(RtuEvent evt)
        {
            foreach (KeyValuePair<string, Sheets.Base> item in m_rtuEventRecipients)
            {
                item.Value.OnRtuEvent(evt);
            }
        }

        public void PropertySheetModulesOverview_IOModulesSorted(List<IOModule> ioModules)
        {
            SortTreeViewIOModules(ioModules);
        }

        /// <summary>
        /// Any sheet name containing "COS" is mapped to the single full label "Change of State
        /// (COS)" before the shell looks it up.
        /// </summary>
        public void DisplaySheet(string partialSheetName)
        {
            if(partialSheetName.Contains("COS")) 
            { 
                partialSheetName = "Change of State (COS)"; 
            }
            _parent.DisplaySheet(partialSheetName);
        }

        private void GUI_ModelChanged(Model.Q04Plus model)
        {
            RefreshDisplay(true);
        }

        /// <summary>
        /// Falls back to the constructed key itself when no resource exists, so callers always get
        /// a non-null label.
        /// </summary>
        public string GetPrefixedString(string prefix, string key)
        {
            return GetPrefixedString(prefix, key, true);
        }

        /// <summary>
        /// The key is lowercased, title-cased in the current culture and stripped of spaces before
        /// the prefix is added. For example, "modbus serial slave" becomes "Modbus Serial Slave",
        /// then "ModbusSerialSlave", giving "LabelTaskModbusSerialSlave". When the resource is
        /// missing, returnKeyIfNotFound chooses between that full key and null.
        /// </summary>
        public string GetPrefixedString(string prefix, string key, bool returnKeyIfNotFound)
        {
            TextInfo ti = CultureInfo.CurrentCulture.TextInfo;
            key = ti.ToLower(key);
            key = ti.ToTitleCase(key);
            key = key.Replace(" ", string.Empty);
            string fullKey = prefix + key;
            string result = GetString(fullKey, true);
            if (result != null)
            {
                return result;
            }
            else
            {
                return returnKeyIfNotFound ? fullKey : null;
            }
        }

        /// <summary>
        /// Returns the key itself when the resource manager has no entry, so a missing translation
        /// shows up as its key text rather than as null.
        /// </summary>
        public string GetString(string key)
        {
            string s = Properties.Resources.ResourceManager.GetString(key);
            if (s == null)
            {
                return key;
            }
            return s;
        }

        /// <summary>
        /// Unlike the one-argument overload, this returns null for a missing entry, and
        /// GetPrefixedString relies on that to detect missing resources. The bool argument is not
        /// read.
        /// </summary>
        public string GetString(string key, bool dummy)
        {
            return Properties.Resources.ResourceManager.GetString(key);
        }


        private void InitDiagnostics()
        {
            m_diagnosticsWindow = new DiagnosticsWindow();
            m_diagnosticsWindow.Visible = false;
        }

        /// <summary>
        /// When the window is hidden, the argument decides whether it becomes visible. When it is
        /// already visible, the window is brought to the front whatever the argument says.
        /// </summary>
        public void ShowDiagnosticsWindow(bool visible)
        {
            if (!m_diagnosticsWindow.Visible)
            {
                m_diagnosticsWindow.Visible = visible;
            }
            else
            {
                m_diagnosticsWindow.BringToFront();
            }
        }
        

        // ================= LICENCING ===================
        //
        public Result LicenceGet()
        {
            // The request is sent at once and its reply is handled later through GuardedResponse,
            // which calls OnLicenceGetResponse to fill m_licenceInfo.
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new Licence.LicenceGet((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnLicenceGetResponse);
                })));
        }

        /// <summary>
        /// Lets a caller such as OnOnline supply its own completion handler in place of
        /// OnLicenceGetResponse. The default handler is not run for this request.
        /// </summary>
        public Result LicenceGet(OnCommandDone doneCallback)
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new Licence.LicenceGet((Result result, object data) =>
                {
                    GuardedResponse(result, data, (Result result2, object data2) =>
                    {
                        doneCallback(result2, data2);
                    });
                })));
        }

        /// <summary>
        /// Called by the command handler as a result of performing the licence get command - this will occur when Workbench
        /// connectes to the RTU and the licensing page is displayed
        /// </summary>
        /// <param name="result"></param>
        /// <param name="data"></param>
        private void OnLicenceGetResponse(Result result, object data)
        {
            if (result.IsError())
            {
                // We don't load the RTU or report any errors - 
                // since this doesn't affect the RTU we don't want to refuse to connect to it.
                // The Licencing page must handle excepted or unlicenced values if no data is available.
                return;
            }
            Licence.LicenceGet.Data d = data as Licence.LicenceGet.Data;
            m_licenceInfo.SerialNumber = d.SerialNumber;
            // The code string is cut to its first 16 characters. A reply shorter than that would
            // make Substring throw, and GuardedResponse would discard that exception.
            m_licenceInfo.Code = d.Code.Substring(0, (int)(LicenceFeaturesLength * 4));

            // Only features already known to m_licenceInfo are updated. Extra names in the reply
            // are ignored, and features missing from the reply keep their previous state.
            foreach (KeyValuePair<string, bool> entry in d.Features)
            {
                if (m_licenceInfo.Features.ContainsKey(entry.Key))
                {
                    m_licenceInfo.Features[entry.Key].Enabled = entry.Value;
                }
            }
            // Both licence sheets display the same Info object, so both are refreshed after it
            // changes.
            m_sheetLicensing.Refresh();
            m_sheetLicenceEnable.Refresh();
        }


        /// <summary>
        /// Sends the current m_licenceInfo as an object. The user is told the outcome through a
        /// message box in OnLicenceSetResponse.
        /// </summary>
        public Result LicenceSet()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new Licence.LicenceSet((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnLicenceSetResponse);
                },
                m_licenceInfo.ToObject())));
        }

        private void OnLicenceSetResponse(Result result, object data)
        {
            if (result.IsError())
            {
                MessageBox.Show(string.Format("Error while applying the licence:\n{0}", result.Description),
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show("Licence successfully applied to the RTU",
                "Information",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// DLPEnable, DLPDisable, DLPErase and DLPReload each send one parameterless JSON-RPC
        /// command whose name is given as a string. Their response handlers return on error and
        /// otherwise do nothing further.
        /// </summary>
        public Result DLPEnable()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new Comms.WorkbenchProtocol.JsonRPC.SimpleCommandRequest("enableDLP", 
                    (Result result, object data) =>
                    {
                        GuardedResponse(result, data, OnDLPEnableResponse);
                    })));
        }

        private void OnDLPEnableResponse(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
        }

        public Result DLPDisable()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new Comms.WorkbenchProtocol.JsonRPC.SimpleCommandRequest("disableDLP", 
                    (Result result, object data) =>
                    {
                        GuardedResponse(result, data, OnDLPDisableResponse);
                    })));
        }

        private void OnDLPDisableResponse(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
        }


        public Result DLPErase()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new Comms.WorkbenchProtocol.JsonRPC.SimpleCommandRequest("eraseDLP", 
                    (Result result, object data) =>
                    {
                        GuardedResponse(result, data, OnDLPEraseResponse);
                    })));
        }

        private void OnDLPEraseResponse(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
        }


        public Result DLPReload()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new Comms.WorkbenchProtocol.JsonRPC.SimpleCommandRequest("reloadDLP", 
                    (Result result, object data) =>
                    {
                        GuardedResponse(result, data, OnDLPReloadResponse);
                    })));
        }

        private void OnDLPReloadResponse(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
        }

        /// <summary>
        /// Upload is a chain: erase the DLP on the RTU, then, from the erase reply, ask the user
        /// for a file and bulk-write it, and on a successful write send a reload.
        /// </summary>
        public void DLPUpload()
        {
            // Erase the DLP file first
            GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new DLP.Erase((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnDLPErased);
                })));
        }

        /// <summary>
        /// The write starts from the erase reply whatever its result, so the file dialog opens only
        /// after the RTU has answered the erase.
        /// </summary>
        private void OnDLPErased(Result result, object data)
        {
            // Then upload it to the RTU
            DLPWrite();
        }

        /// <summary>
        /// The file is read from the RTU under the name given by AppConfig. The save dialog opens
        /// only after the whole transfer has completed.
        /// </summary>
        public void DLPRead()
        {
            BulkTransferRead(m_appConfig.GetRtuDLPFilename(), "DLP", OnBulkTransferReadDLPDone);
        }

        /// <summary>
        /// A cancelled open dialog ends the upload before any transfer starts, so no busy event or
        /// spinner is shown.
        /// </summary>
        public void DLPWrite()
        {
            string selectedFile = GetDLPOpenFileLocation();
            if (selectedFile == null) 
            {  
                return; 
            }

            BulkTransferWrite(m_appConfig.GetRtuDLPFilename(), selectedFile, "DLP", OnBulkTransferWriteDLPDone);
        }

        /// <summary>
        /// The completion event is raised before the result is checked, so sheets waiting on the
        /// write are released on failure too. Returning false lets OnBulkTransferResponse report
        /// any error in its standard way.
        /// </summary>
        private bool OnBulkTransferWriteDLPDone(Result result, object data, string description)
        {
            NotifyEvent(RtuEvent.DLPWriteCompleted);

            if (result.IsError())
            {
                return false;
            }
            DLPReload();
            return false;
        }

        /// <summary>
        /// The read data is only written to disk after the user picks a target. Cancelling the
        /// dialog discards the downloaded bytes.
        /// </summary>
        private bool OnBulkTransferReadDLPDone(Result result, object data, string description)
        {
            NotifyEvent(RtuEvent.DLPReadCompleted);

            if (result.IsError())
            {
                return false;
            }

            BulkTransfer.ReadData dataReceived = data as BulkTransfer.ReadData;


            // SaveBytes reports its own failures, so nothing more is checked here.
            string selectedFile = GetDLPSaveFileLocation();
            if (selectedFile == null)
            {
                return false;
            }
            SaveBytes(selectedFile, dataReceived.Data);
            return false;
        }

        /// <summary>
        /// Returns null when the user cancels, which DLPWrite treats as abandoning the upload.
        /// </summary>
        private string GetDLPOpenFileLocation()
        {
            OpenFileDialog sfd = new OpenFileDialog();
            sfd.Filter = "DLP File (*.dlp)|*.dlp";
            sfd.Title = "Specify the location and filename where to get the DLP file to send to the RTU";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                return sfd.FileName;
            }
            return null;
        }

        private string GetDLPSaveFileLocation()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "DLP File (*.dlp)|*.dlp";
            sfd.Title = "Specify the location and filename to store the retrieved DLP file to";
            sfd.CheckPathExists = true;

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                return sfd.FileName;
            }
            return null;
        }


        /// <summary>
        /// Builds "xl4-&lt;serial&gt;-&lt;UTC time as yyyyMMddHHmmss&gt;". The serial is "0000"
        /// when none has been read yet, so a file named before connecting still has four digits
        /// there.
        /// </summary>
        public string GetDefaultDataLogFileName()
        {
            string serialNumber = m_rtuData.SerialNumber != "" ? m_rtuData.SerialNumber : "0000";
            return string.Format("xl4-{0}-{1}", serialNumber, DateTime.UtcNow.ToString("yyyyMMddHHmmss"));
        }

        /// <summary>
        /// These are the text formats that SaveDataLog dispatches on. The binary format used for
        /// the downloaded log is listed separately.
        /// </summary>
        public string[] GetDataLogFileExtensions()
        {
            return new string[] {"json", "csv"};
        }

        public string[] GetDataLogBinaryFileExtensions()
        {
            return new string[] { "db" };
        }

        /// <summary>
        /// The data log is fetched as one bulk-transfer resource. The save dialog is shown from the
        /// completion callback.
        /// </summary>
        public void RetrieveDataLogging()
        {
            BulkTransferRead(m_appConfig.GetRtuDataLoggingFilename(), "DataLog", OnBulkTransferReadDataLoggingDone);
        }

        /// <summary>
        /// The completion event is raised first so the data-logging sheet leaves its busy state
        /// even on error or cancel.
        /// </summary>
        private bool OnBulkTransferReadDataLoggingDone(Result result, object data, string description)
        {
            NotifyEvent(RtuEvent.DataLogReadCompleted);

            if (result.IsError())
            {
                return false;
            }

            // The dialog offers only the binary extension, so the bytes are saved unchanged rather
            // than converted.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = GetDefaultDataLogFileName();
            sfd.Filter = BuildFileFilter(GetDataLogBinaryFileExtensions());
            sfd.Title = "Specify the location and filename for this data log";
            sfd.CheckPathExists = true;

            if (sfd.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            BulkTransfer.ReadData dataReceived = data as BulkTransfer.ReadData;

            SaveBytes(sfd.FileName, dataReceived.Data);
            // The sheet is notified only after a successful save. Cancelling the dialog returns
            // before this call.
            m_sheetDataLogging.OnDataloggingDownloadCompletedEvent();
            return false;
        }

        /// <summary>
        /// Turns each extension into a file-dialog filter pair. For example, {"json","csv"} gives
        /// "JSON File (*.json)|*.json|CSV File (*.csv)|*.csv".
        /// </summary>
        private string BuildFileFilter(string[] exts)
        {
            List<string> filter = new List<string>();
            for (int i = 0; i < exts.Length; i++)
            {
                filter.Add(string.Format("{0} File (*.{1})|*.{1}", exts[i].ToUpper(), exts[i]));
            }
            return string.Join("|", filter.ToArray());
        }

        /// <summary>
        /// Only ".csv" is converted into records. Any other extension, including ".json", gets the
        /// data's ToString text. The method returns true even when SaveDataLogRecords finds no
        /// records.
        /// </summary>
        private bool SaveDataLog(string filename, object data)
        {
            string ext = Path.GetExtension(filename);

            if (ext == ".csv")
            {
                SaveDataLogRecords(filename, data);
            }
            else if (ext == ".json")
            {
                SaveDataLogBulk(filename, data.ToString());
            }
            else
            {
                SaveDataLogBulk(filename, data.ToString());
            }
            return true;
        }

        private bool SaveDataLogBulk(string filename, string dataLog)
        {
            using (StreamWriter outfile = new StreamWriter(filename))
            {
                outfile.WriteLine(dataLog);
            }
            return true;
        }

        private bool SaveDataLogRecords(string filename, object data)
        {
            // A null record list means nothing could be extracted, and no file is created in that
            // case.
            List<Record> records = Query.GetDataLogRecords(data);
            if (records == null)
            {
                return false;
            }
            using (StreamWriter outfile = new StreamWriter(filename))
            {
                // Write CSV header
                outfile.WriteLine(string.Format("\"{0}\",{1},{2},{3}",
                    "Type",
                    "Index",
                    "Value",
                    "Timestamp"));

                // Write records
                foreach (Record r in records)
                {
                    // Only the Type column is quoted. Index, Value and Timestamp are written with
                    // their default ToString text.
                    outfile.WriteLine(string.Format("\"{0}\",{1},{2},{3}", 
                        r.Type,
                        r.Index,
                        r.Value,
                        r.Timestamp
                    ));
                }
            }
            return true;
        }









        // ================  RTU CONFIGURATION FILE read/write  ================
        public override void SaveToDevice()
        {
            // The steps run in this order: a version check with user confirmation, validation,
            // caching to disk, then the transfer of the cached file. Each failure throws to the
            // caller before any data is sent.
            if (m_rtuVersion != m_configVersion)
            {
                // Warning: the device and the configuration are for different versions
                if (MessageBox.Show("You are trying to update the RTU with a configuration file whose version number doesn't match the RTU's. This could render the RTU unusable, are you sure you want to proceed?\n(If you do, make sure you have a copy of the original configuration file)",
                    "Warning",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.No)
                {
                    // Throwing is how a user's "No" abandons the save, so the caller sees an
                    // exception rather than a return value.
                    throw new Exception("");
                }
            }

            // Validate the configuration; it is not sent if there are errors
            List<ValidationError> errors = ValidateConfiguration();
            string errorMsg;
            // At most 10 errors are listed, followed by a count of the rest.
            if(errors.Count > 0)
            {
                errorMsg = NicelyFormatErrors(errors, 10);
                throw new Exception("The configuration is not going to be written to the RTU as there are errors:\n" + errorMsg);
            }

            // Save the configuration in the cache before sending it.
            // This is useful is an error occurs
            string rtuConfigFilename = m_appConfig.GetRtuConfigFilename();
            string rtuConfigFilepath = m_appConfig.GetDefaultRtuConfigFilepath();
            try
            {
                // The text that is sent is the one written to the cache file, because
                // BulkTransferWrite reads that file back from disk.
                string configObjString = ToJSONString(m_RTUConfiguration.ToObject());
                SaveConfigText(rtuConfigFilepath, configObjString);

                // The modified flag is cleared once the cache file is written, before the RTU has
                // confirmed the transfer.
                m_configurationChanged = false;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not cache the configuration to disk and therefore it will not be sent to the RTU\n" + ex.Message);
            }

            BulkTransferWrite(m_appConfig.GetRtuConfigFilename(), rtuConfigFilepath, "RTU Configuration", OnBulkTransferWriteConfigDone);
        }

        /// <summary>
        /// The reply is handled in OnBulkTransferReadConfigDone, which caches the file and loads it
        /// into the model.
        /// </summary>
        public override void LoadFromDevice()
        {
            BulkTransferRead(m_appConfig.GetRtuConfigFilename(), "RTU Configuration", OnBulkTransferReadConfigDone);
        }

        private bool OnBulkTransferReadConfigDone(Result result, object data, string description)
        {
            // The event and the re-enabled load button come before the error check, so the UI
            // recovers on every outcome.
            NotifyEvent(RtuEvent.ConfigReadCompleted);
            
            _parent.EnableLoadButton();

            if (result.IsError())
            {
                // Returning true after showing a known error stops OnBulkTransferResponse from
                // showing a second dialog. For unknown codes, false lets its standard report show
                // result.Description.
                string errDesc = GetBulkTransferErrorDescription(result.Code);
                if (errDesc == null)
                {
                    // The problem will be reported in another way by another handler
                    return false;
                }
                ReportInformation(errDesc);
                return true;
            }

            // Save to cache dir and load
            try
            {
                BulkTransfer.ReadData dataReceived = data as BulkTransfer.ReadData;
                // The resource name from the RTU is resolved inside the working directory.
                // GetWorkingFilepath throws for names that would leave it, and the general catch
                // below reports that.
                string path = GetWorkingFilepath(dataReceived.ResourceName);
                SaveText(path, dataReceived.Data);
                LoadConfiguration(path);
                // Both versions are taken from the same loaded model, which makes them equal for
                // SaveToDevice's check.
                m_rtuVersion = m_RTUConfiguration.Version;
                m_configVersion = m_RTUConfiguration.Version;
            }
            catch (UnsupportedNewerVersionException ex)
            {
                // The message shows the configuration version found, the version supported and the
                // running Workbench version's major, minor and build numbers.
                var workbenchVersion = new Version(System.Windows.Forms.Application.ProductVersion);
                ReportInformation(string.Format(
                    "Cannot load RTU configuration, it has been created with a more recent version of Workbench; please update Workbench.\n\n"
                    + "RTU configuration version is {0}.\n"
                    + "This version of Workbench (ver. {2}.{3}) supports up to configuration version {1}.\n",
                    ex.FoundVersion,
                    ex.SupportedVersion,
                    workbenchVersion.Major, workbenchVersion.Minor, workbenchVersion.Build)
                );
            }
            catch (UnsupportedOldVersionException ex)
            {
                ReportInformation(string.Format(
                    "Cannot load RTU configuration, it has version number {0} which is not supported anymore.\n"
                    + "A new installation could fix the problem.\n"
                    + "If you contact VellaZa support you may want to report the following:\n{1}",
                    ex.FoundVersion,
                    ex.Message)
                );
            }
            catch (WrongDeviceException ex)
            {
                ReportInformation(string.Format(
                    "Cannot load RTU configuration, it has a wrong device type ({0}).\n"
                    + "A new installation may fix the problem.\n"
                    + "If you contact VellaZa support you may want to report the following: {1}\n",
                    ex.FoundDeviceType,
                    ex.Message)
                );
            }
            catch (Exception ex)
            {
                ReportInformation("Cannot load RTU configuration.\n" + "(" + ex.Message + ")");
            }
            // All load failures are reported here, so the standard error processing is skipped by
            // returning false only after success or a handled exception.
            return false;
        }

        /// <summary>
        /// The save button is re-enabled before the error check, so it comes back on every outcome.
        /// </summary>
        private bool OnBulkTransferWriteConfigDone(Result result, object data, string description)
        {
            NotifyEvent(RtuEvent.ConfigWriteCompleted);

            _parent.EnableSaveButton();

            if (result.IsError())
            {
                string errDesc = GetBulkTransferErrorDescription(result.Code);
                if (errDesc == null)
                {
                    // The problem will be reported in another way by another handler
                    return false;
                }
                ReportInformation(errDesc);
                return true;
            }

            // The reboot prompt appears only when the reply carries WriteData. Otherwise success
            // ends silently.
            BulkTransfer.WriteData dataReceived = data as BulkTransfer.WriteData;
            if (dataReceived != null)
            {
                // Ask the user to reboot the RTU
                DialogResult reboot = MessageBox.Show(
                    String.Format("Successfully sent \"{0}\".\nYou need to reboot the RTU in order for the new configuration to be effective. Do you want to reboot it now?",
                    dataReceived.ResourceName),
                    "Question",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
                if (reboot == DialogResult.Yes)
                {
                    Reboot();
                }
            }
            return false;
        }

        /// <summary>
        /// Maps bulk-transfer codes to user text. A null return means the code has no text here and
        /// is left to OnBulkTransferResponse's standard report.
        /// </summary>
        private string GetBulkTransferErrorDescription(Result.ErrorCode errCode)
        {
            switch (errCode)
            {
                case Result.ErrorCode.ErrorBulkTransferSuccess:
                    // The completion dialog will be displayed differently
                    return "The file has been successfully retrieved from the RTU";
                
                case Result.ErrorCode.ErrorBulkTransferCmdNotSupported:
                    return "The command is not supported by this RTU";
                
                case Result.ErrorCode.ErrorBulkTransferFileDoesntExist:
                    return "There is no configuration file on the RTU";
                
                case Result.ErrorCode.ErrorBulkTransferFileAccess:
                    return "The RTU cannot access the configuration file";
                default:
                    return null;
            }
        }


        /// <summary>
        /// Finalise and OnViewChanging both call this to stop every task in m_activeTasks.
        /// </summary>
        private void StopAllTasks()
        {
            foreach (RtuTask task in m_activeTasks)
            {
                task.Stop();
            }
        }


        /// <summary>
        /// When a packet gets no reply, the shell is told the load is complete so it leaves its
        /// loading state.
        /// </summary>
        private void _packetHandler_PacketReplyFailure(string Reason)
        {
            _parent.LoadComplete();
        }
        /// <summary>
        /// A USB disconnect takes the shell offline. MakeOffline's argument here differs from the
        /// one OnRebootResponse passes.
        /// </summary>
        private void _packetHandler_USBDisconnected()
        {
            _parent.MakeOffline(true);
        }

        public bool CanDoBulkTransfers()
        {
            return true;
        }

        private void DisengageExclusiveComms()
        {
        }

        private Q04PlusPacketHandler GetQ04PlusPacketHandler()
        {
            return _packetHandler as Q04PlusPacketHandler;
        }

        /// <summary>
        /// Only opens the port. The online work (serial number, licence, events) happens later in
        /// OnOnline.
        /// </summary>
        public override bool ConnectToDevice(string port)
        {
            return _packetHandler.OpenPort(port);
        }

        /// <summary>
        /// The base disconnect runs first, then the packet handler is reset, and only then are
        /// sheets told that the RTU is gone.
        /// </summary>
        public override void DisconnectFromDevice()
        {
            base.DisconnectFromDevice();

            // Reset the communications
            ResetComms();
            NotifyEvent(RtuEvent.RtuDisconnected);
        }

        /// <summary>
        /// The requests are asynchronous, so the serial number and licence replies arrive after
        /// RtuConnected has been raised and the page has been reselected.
        /// </summary>
        public override void OnOnline()
        {
            // Get serial number to see if RTU has been licenced
            ReadSerialNumber();
            LicenceGet(OnLicenceReadOnConnect);

            NotifyEvent(RtuEvent.RtuConnected);
            
            GoToActivePage();
        }

        /// <summary>
        /// Counts the features the RTU reports as enabled. When none is enabled, the
        /// "UnlicensedRTU" resource text is shown. Read errors are ignored.
        /// </summary>
        private bool OnLicenceReadOnConnect(Result result, object data)
        {
            if (result.IsError())
            {
                // Exceptions aren't reported
                return false;
            }
            Licence.LicenceGet.Data returnedData = data as Licence.LicenceGet.Data;
            int licensedCounter = 0;
            foreach (KeyValuePair<string, bool> item in returnedData.Features)
            {
                if (returnedData.Features[item.Key])
                {
                    licensedCounter++;
                }
            }
            if (licensedCounter == 0)
            {
                ReportInformation(GetString("UnlicensedRTU"));
            }
            return true;
        }


        // ================== COMMS HANDLING =============================
        public void InitComms()
        {
            // Timeout and retry counts come from AppConfig. The disconnect, reply-failure and
            // diagnostics events are wired before the handler is stored, so no event is missed.
            Q04PlusPacketHandler packetHandler = new Q04PlusPacketHandler(m_appConfig.GetCommsTimeout(), m_appConfig.GetCommsRetries());
            packetHandler.USBDisconnected += new global::Comms.Base.USBDisconnectedDelegate(_packetHandler_USBDisconnected);
            packetHandler.PacketReplyFailure += new global::Comms.Base.PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);
            packetHandler.DiagnosticsReceived += new Q04PlusPacketHandler.DiagnosticsReceivedDelegate(OnDiagnosticsReceived);
            _packetHandler = packetHandler;

            // All three command handlers wrap the same packet handler, so they share one link to
            // the RTU.
            m_rtuStateCmdHandler = new Comms.WorkbenchProtocol.JsonRPC.RtuState.CommandHandler(GetQ04PlusPacketHandler());
            m_rtuIOCmdHandler = new Comms.WorkbenchProtocol.CommandHandler(GetQ04PlusPacketHandler());
            m_bulkTransferCmdHandler = new Comms.WorkbenchProtocol.BulkTransfer.CommandHandler(GetQ04PlusPacketHandler());
        }

        /// <summary>
        /// Resetting the packet handler affects every command handler built on it.
        /// </summary>
        private void ResetComms()
        {
            GetQ04PlusPacketHandler().Reset();
            DisengageExclusiveComms();            
        }

        /// <summary>
        /// The description is quoted and suffixed with "Read" for the progress and completion
        /// callbacks, and used plainly for the spinner and error text.
        /// </summary>
        private void BulkTransferRead(string resourceName, string description, BulkTransferDone callback)
        {
            string readDescription = string.Format("\"{0}\" Read", description);
            Result result = m_bulkTransferCmdHandler.Read(resourceName, (Result rcvdResult, object data) =>
                {
                    OnBulkTransferResponse(rcvdResult, data, readDescription, callback);
                });
            // The busy event and the spinner are shown only when the request was accepted. A
            // rejected request is reported at once, and no completion callback will follow.
            if (!result.IsError())
            {
                NotifyEvent(RtuEvent.RtuBTBusy);
                _parent.ShowSpinner("Reading " + description);
                return;
            }
            // The description is combined with the Result's text into a single error dialog.
            string description2 = string.Format("{0}: could not retrieve the data\n({1})", description, result);
            ReportError(description2);
        }

        /// <summary>
        /// Reads the whole file into memory first. A missing file and an empty file are reported
        /// separately, and neither starts a transfer.
        /// </summary>
        private void BulkTransferWrite(string resourceName, string fullFilepath, string description, BulkTransferDone callback)
        {
            byte[] data = null;
            bool ret = LoadBytes(fullFilepath, ref data);

            if (!ret)
            {
                ReportError(string.Format("Could not open the file ({0})", fullFilepath));
                return;
            }

            // A zero-length file is refused because a write of no bytes would have nothing to
            // send.
            if (data == null || data.Length == 0)
            {
                ReportError(string.Format("No data in the file ({0})", fullFilepath));
                return;
            }

            BulkTransferWrite(resourceName, data, description, callback);
        }

        /// <summary>
        /// Mirrors BulkTransferRead. Every reply is routed through OnBulkTransferResponse with the
        /// quoted "Write" description and the caller's callback.
        /// </summary>
        private void BulkTransferWrite(string resourceName, byte[] data, string description, BulkTransferDone callback)
        {
            string writeDescription = string.Format("\"{0}\" Write", description);
            Result result = m_bulkTransferCmdHandler.Write(resourceName, data, (Result rcvdResult, object rcvdData) =>
            {
                OnBulkTransferResponse(rcvdResult, rcvdData, writeDescription, callback);
            });
            if (!result.IsError())
            {
                NotifyEvent(RtuEvent.RtuBTBusy);
                _parent.ShowSpinner("Writing " + description);
                return;
            }
            string description2 = string.Format("{0}: could not send the data\n({1})", description, result);
            ReportError(description2);
        }

        /// <summary>
        /// Receives every reply of one transfer. Progress replies only update the spinner. The
        /// final reply hides the spinner, raises RtuBTAvailable and then runs the custom action. A
        /// custom action that returns true ends processing. Otherwise, or when it throws, an error
        /// result is shown with its Description.
        /// </summary>
        private void OnBulkTransferResponse(Result result, object data, string description, BulkTransferDone customAction)
        {
            if (result.Code == Result.ErrorCode.Progress)
            {
                OnBulkTransferProgress(data, description);
                return;
            }
            // The spinner is hidden and RtuBTAvailable raised before the custom action runs, so a
            // custom action that throws cannot leave the UI busy.
            _parent.HideSpinner();
            NotifyEvent(RtuEvent.RtuBTAvailable);
            try
            {
                if (customAction(result, data, description))
                {
                    // The custom action answered that it has *not* completed the processing; skip the standard processing now
                    return;
                }
            }
            catch (Exception ex)
            {
                // Display the error to the user
                ReportError("An error occurred during data transfer.\n" + ex.Message);
            }
            // Standard report processing
            // Display the error to the user
            if (result.IsError())
            {
                // When the custom action threw, this can show a second dialog for the same failed
                // transfer.
                ReportError(result.Description);
            }
        }

        /// <summary>
        /// Unlike OnBulkTransferResponse, this checks for an error before progress, so an error
        /// reply ends the load before any progress handling.
        /// </summary>
        private void OnBulkTransferReadDeviceConfigResponse(Result result, object data)
        {

            if (result.IsError())
            {
                ReportError(result.Description);
                _parent.LoadComplete(true);
                return;
            }
            // Progress replies return before the completion work, so LoadComplete is called only
            // once per transfer.
            if (result.Code == Result.ErrorCode.Progress)
            {
                OnBulkTransferProgress(data, "device specific configuration read");
                return;
            }

            // Reception of the configuration is complete
            _parent.LoadComplete(true);
            
            BulkTransfer.ReadData dataReceived = data as BulkTransfer.ReadData;
            string path = GetWorkingFilepath(dataReceived.ResourceName);
            SaveText(path, dataReceived.Data);
            
            try
            {
                // The bytes are decoded as ASCII and parsed as JSON. Only then are both
                // calibration sheets refreshed, so they show the new factors.
                object jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(Encoding.ASCII.GetString(dataReceived.Data));
                m_rtuSpecific.FromObject(jsonObj);
                m_AICalibration.Refresh();
                m_AOCalibration.Refresh();
            }
            catch (Exception ex)
            {
                string err = string.Format("An error occurred while reading {0}.\nThe configuration hasn't been loaded.\nThe error is:\n{1}\n",
                    path, ex.Message);
                MessageBox.Show(
                    err,
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// On success it asks whether to reboot, as the configuration write does. Errors complete
        /// the save and are reported with the result's description.
        /// </summary>
        private void OnBulkTransferWriteDeviceConfigResponse(Result result, object data)
        {
            if (result.IsError())
            {
                _parent.SaveComplete(true);
                ReportError(result.Description);
                return;
            }

            if (result.Code == Result.ErrorCode.NoError)
            {
                _parent.SaveComplete(true);
                // Reception of the configuration is complete
                BulkTransfer.WriteData dataReceived = data as BulkTransfer.WriteData;
                if (dataReceived != null)
                {
                    // Ask the user to reboot the RTU
                    DialogResult reboot = MessageBox.Show(
                        String.Format("Successfully sent \"{0}\".\nYou need to reboot the RTU in order for the new configuration to be effective. Do you want to reboot it now?",
                        dataReceived.ResourceName),
                        "Question",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    if (reboot == DialogResult.Yes)
                    {
                        Reboot();
                    }
                }
            }
            else if (result.Code == Result.ErrorCode.Progress)
            {
                BulkTransfer.ProgressData dataReceived = data as BulkTransfer.ProgressData;
            }
        }

        /// <summary>
        /// The text shows the percentage and the kilobyte counts. For example, 1536 of 4096 bytes
        /// gives ceil(37.5) = 38 and "38% (2 of 4 KB)".
        /// </summary>
        private void OnBulkTransferProgress(object data, string description)
        {
            BulkTransfer.ProgressData dataReceived = data as BulkTransfer.ProgressData;
            // The division is done in float so that partial percentages round up rather than
            // truncate to 0.
            int progressPercent = (int) Math.Ceiling((float)dataReceived.BytesSoFar / (float)dataReceived.TotalBytes*100);
            _parent.UpdateSpinner(string.Format("{5}% ({3:0} of {4:0} KB)", description, dataReceived.SegmentNumber + 1, dataReceived.TotalSegments,
                (float)dataReceived.BytesSoFar / (float)(1024), (float)dataReceived.TotalBytes / (float)(1024), progressPercent));
        }

        /// <summary>
        /// Resolves the resource name under the working directory, or under the current directory
        /// when none is set. Any name whose full path does not start with that directory plus a
        /// separator throws. For example, "..\x.json" resolves outside it and is refused.
        /// </summary>
        private string GetWorkingFilepath(string resourceName)
        {
            string workingDir = m_appConfig.WorkingDirectory();
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(workingDir) ? "." : workingDir);
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, resourceName));
            // The trailing separator stops a sibling directory whose name only starts with the
            // base directory's name from passing the check.
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception(string.Format("Invalid resource name ({0})", resourceName));
            }
            return fullPath;
        }

        /// <summary>
        /// Overwrites any existing file. Failures are reported to the user here, so callers only
        /// need the bool.
        /// </summary>
        private bool SaveBytes(string fullpath, byte[] data)
        {
            try
            {
                using (BinaryWriter binary = new BinaryWriter(File.Open(fullpath, FileMode.Create)))
                {
                    binary.Write(data);
                }
                return true;
            }
            catch (Exception ex)
            {
                ReportError(string.Format("Could not save the file ({0})\n{1}", fullpath, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// The bytes are decoded as ASCII before writing, so the file ends up in the StreamWriter's
        /// default encoding. Failures are swallowed and only the false return reports them.
        /// </summary>
        private bool SaveText(string fullpath, byte[] data)
        {
            try
            {
                using (StreamWriter outfile = new StreamWriter(fullpath))
                {
                    outfile.Write(Encoding.ASCII.GetString(data));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// On failure the ref argument keeps its previous value and false is returned, which
        /// BulkTransferWrite reports as an unopenable file.
        /// </summary>
        public bool LoadBytes(string fullpath, ref byte[] data)
        {
            try
            {
                data = File.ReadAllBytes(fullpath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        

        /// <summary>
        /// The default handler takes the shell offline once the RTU confirms the reboot.
        /// </summary>
        public Result Reboot()
        {
            return Reboot(new HandleResponseDelegate(OnRebootResponse));
        }

        public Result Reboot(HandleResponseDelegate callback)
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new Reboot((Result result, object data) =>
                {
                    GuardedResponse(result, data, callback);
                })));
        }

        /// <summary>
        /// Only a successful reply takes the shell offline. A failed reboot request leaves the
        /// connection state unchanged.
        /// </summary>
        public void OnRebootResponse(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            _parent.MakeOffline(false);
        }

        /// <summary>
        /// Asks the RTU to load its defaults. The reply handler only returns, so the local model is
        /// not reloaded afterwards.
        /// </summary>
        public Result LoadDefaults()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new LoadDefaults((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnLoadDefaultsResponse);
                })));
        }

        public void OnLoadDefaultsResponse(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
        }

        public AppConfig AppConfig
        {
            get
            {
                return m_appConfig;
            }
        }

        public bool SupportsDNP3
        {
            get
            {
                return _supportsDNP3;
            }
        }

        public override string DeviceName
        {
            get
            {
                return "DATRAN Q04 Plus RTU";
            }
        }

        public override string DeviceShortName
        {
            get
            {
                return CDeviceShortName;
            }
        }

        public override string DeviceMenuName
        {
            get
            {
                return "DATRAN Q04& Plus RTU";
            }
        }

        public override string ProductId
        {
            get
            {
                return "0x002C";
            }
        }


        public static string StaticDeviceShortName
        {
            get
            {
                return CDeviceShortName;
            }
        }

        /// <summary>
        /// m_configurationChanged is set by property edits and tree add/remove actions. It is
        /// cleared by Save and by the cache step of SaveToDevice, and IsModified reports it.
        /// </summary>
        private bool m_configurationChanged = false;
        private bool m_rtuSpecificChanged = false;
        public void OnPropertyChanged()
        {
            m_configurationChanged = true;
        }

        public override bool IsModified()
        {
            return m_configurationChanged;
        }

        /// <summary>
        /// Reports the AI calibration sheet's CalibrationChanged flag.
        /// </summary>
        public bool IsDeviceSpecificModified()
        {
            return m_AICalibration.CalibrationChanged;
        }

        /// <summary>
        /// Keys take the form "PropertyHelp_&lt;page&gt;_&lt;Property&gt;". For example, page
        /// "Ethernet" with property "ip address" looks up "PropertyHelp_Ethernet_IpAddress". The
        /// page part is not normalised.
        /// </summary>
        public string GetPropertyHelpText(string page, string propertyName)
        {
            string prefix = "PropertyHelp_" +page+ "_";
            string s = GetPrefixedString(prefix, propertyName, false);
            if (s != null)
            {
                return s;
            }
            return string.Format("Sorry, no help for property {0} ({1})", propertyName, page);
        }

        /// <summary>
        /// Only spaces are removed, with no case change. "Analogue Calibration" looks up
        /// "PageTitleAnalogueCalibration", and the page name itself is returned when the key is
        /// missing.
        /// </summary>
        public string GetPageTitle(string pageName)
        {
            string k = pageName;
            k = k.Replace(" ", string.Empty);
            string result = Properties.Resources.ResourceManager.GetString(C_PageTitleStringKeyPrefix + k);
            if (result != null)
            {
                return result;
            }
            return pageName;
        }

        public string GetPageText(string pageName)
        {
            string k = pageName;
            k = k.Replace(" ", string.Empty);
            string result = Properties.Resources.ResourceManager.GetString(C_PageTextStringKeyPrefix + k);
            if (result != null)
            {
                return result;
            }
            return pageName;
        }

        /// <summary>
        /// An empty selection and the root node's key both fall back to the overview page, so the
        /// root never stays selected on its own.
        /// </summary>
        public void GoToActivePage()
        {
            if (m_selectedSheet == "")
            {
                m_selectedSheet = GetDefaultTreeViewNodeName();
            }
            if (m_selectedSheet == "Q04 Plus")
            {
                m_selectedSheet = GetDefaultTreeViewNodeName();
            }
            _parent.tvSelectNode(m_selectedSheet);
        }

        /// <summary>
        /// The shell selects the node before m_selectedSheet is updated, so GoToActivePage later
        /// returns to this page.
        /// </summary>
        public void GoToPage(string pageName)
        {
            _parent.tvSelectNode(pageName);
            m_selectedSheet = pageName;
        }

        /// <summary>
        /// Modules are found by the "&lt;Type&gt;.&lt;Index&gt;" key that TreeView_AddIOModule gave
        /// their nodes.
        /// </summary>
        public void GoToModulePage(IOModule ioModule)
        {
            string label = GetIOModuleKeyName(ioModule);
            _parent.tvSelectNode(label);
        }

        public override void Finalise()
        {
            StopAllTasks();
        }

        public override void OnViewChanging()
        {
            StopAllTasks();
        }

        /// <summary>
        /// A schema that fails to load is reported and an unloaded Schema object is still returned,
        /// so construction continues.
        /// </summary>
        private Workbench.Q04plus.Model.Schema.Schema LoadSchema(string path)
        {
            Workbench.Q04plus.Model.Schema.Schema schema = new Model.Schema.Schema();
            try
            {
                schema.Load(path);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Cannot load schema\n(" + ex.Message + ")",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            return schema;
        }

        /// <summary>
        /// A read or parse failure only shows a message box. m_settings is not assigned in that
        /// case.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                var obj = ConfigFile.ReadJsonFile(m_appConfig.GetDefaultSettingsFilepath());
                m_settings = new Model.Settings.Settings(obj);
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Cannot load settings\n(" + ex.Message + ")", 
                    "Error", 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Lists at most max errors as "&lt;source&gt;: &lt;message&gt;". Task sources use their
        /// display name. IO module sources are shown as "&lt;task&gt;/&lt;module&gt;". Any task in
        /// Ref is appended in brackets.
        /// </summary>
        private string NicelyFormatErrors(List<ValidationError> errors, int max)
        {
            List<string> sb = new List<string>();
            // The counter starts at max - 1 and is checked after each add, so the loop stops after
            // exactly max lines. With max 10, the tenth error ends it.
            int i = max - 1;

            foreach (ValidationError error in errors)
            {
                string refName = error.Source.ToString();
                // Any other source uses its ToString text.
                if (error.Source is Model.Task)
                {
                    refName = GetTaskDisplayName((error.Source as Model.Task).GetKeyString());
                }
                else if (error.Source is IOModule)
                {
                    IOModule ioModule = error.Source as IOModule;
                    refName = GetTaskDisplayName(ioModule.Owner.GetKeyString()) + "/" + GetIOModuleDisplayName(ioModule);
                }
                string message = error.Message;
                Model.Task ref2 = error.Ref as Model.Task;
                if (ref2 != null)
                {
                    message = message + " (" + GetTaskDisplayName(ref2.GetKeyString()) + ")";
                }

                sb.Add(string.Format("{0}: {1}", refName, message));

                if (i-- == 0)
                {
                    break;
                }
            }

            // How many errors are we not displaying ?
            if (max < errors.Count)
            {
                // For example, 12 errors with max 10 give ten lines followed by "... 2 more errors
                // ...".
                sb.Add(string.Format("... {0} more errors ...", errors.Count - max));
            }

            return string.Join("\n", sb.ToArray());
        }


        /// <summary>
        /// Shows a modal error dialog. Callers run on the UI thread, as the other dialogs in this
        /// class do.
        /// </summary>
        private void ReportError(string errorDescription)
        {
            MessageBox.Show(errorDescription, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        private void ReportInformation(string message)
        {
            MessageBox.Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void UpdateMasterAddress(int masterAddress)
        {
        }

        public void GetRS485PortSettings(out byte baudRate, out byte timeout, out byte numRetries)
        {
            timeout = 0;
            baudRate = 0;
            numRetries = 0;
        }

        public void SetRS485PortSettings(byte baudRate, byte timeout, byte numRetries)
        {
        }

        public string GetRS232APortStatus()
        {
            return "";
        }

        public string GetRS232BPortStatus()
        {
            return "";
        }

        public string GetEthernetPortStatus()
        {
            return "";
        }

        /// <summary>
        /// Serialises with indentation and default settings, so the cached and saved files are
        /// human-readable JSON.
        /// </summary>
        private string ToJSONString(object o)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(o, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings() { });
        }


        /// <summary>
        /// Unlike SaveToDevice, validation errors only produce a warning and the file is still
        /// written.
        /// </summary>
        public bool Save(string path)
        {
            List<ValidationError> errors = ValidateConfiguration();
            if (errors.Count > 0)
            {
                string errorMsg = NicelyFormatErrors(errors, 10);
                System.Windows.Forms.MessageBox.Show(
                    "The configuration is going to be saved anyway, but there are some errors in the configuration:\n" + errorMsg,
                    "Warning", 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Warning);
            }

            try
            {
                string configObjString = ToJSONString(m_RTUConfiguration.ToObject());
                SaveConfigText(path, configObjString);

                m_configurationChanged = false;
            }
            catch (Exception ex)
            {
                ReportError("Could not save configuration\n" + ex.Message);
            }
            // The method returns true even when writing failed. That failure has already been
            // shown to the user.
            return true;
        }

        private List<ValidationError> ValidateConfiguration()
        {
            List<ValidationError> errors = new List<ValidationError>();
            // Run our custom validations first
            // We'll be able to report case errors the schema validator doesn't pick up.
            m_RTUConfiguration.Validate(ref errors);
            m_RTUConfiguration.ValidateJson(ref errors);
            return errors;
        }

        private List<ValidationError> ValidateDeviceSpecificConfiguration()
        {
            List<ValidationError> errors = new List<ValidationError>();
            m_rtuSpecific.Validate(ref errors);
            m_rtuSpecific.ValidateJson(ref errors);
            return errors;
        }

        /// <summary>
        /// Writes the text followed by a line break and overwrites any existing file. Exceptions
        /// reach the caller.
        /// </summary>
        private void SaveConfigText(string path, string configObjString)
        {
            using (StreamWriter outfile = new StreamWriter(path))
            {
                outfile.WriteLine(configObjString);
            }
        }


        /// <summary>
        /// With keepOldConfiguration false, the model is replaced by an empty one and ModelChanged
        /// fires before the file is read. A file that reads as null then leaves that empty model
        /// shown. Exceptions from FromObject propagate to the caller.
        /// </summary>
        private bool LoadConfiguration(string path, bool keepOldConfiguration)
        {
            if (!keepOldConfiguration)
            {
                // Earlier references into the old model, such as node tags and open sheets, still
                // point to the old object until the tree rebuild triggered by ModelChanged.
                m_RTUConfiguration = new Model.Q04Plus(m_settings, m_schema);    // Clear existing config
                if (ModelChanged != null)
                {
                    ModelChanged(m_RTUConfiguration);
                }
            }


            // Now apply the configuration file
            object data = ConfigFile.ReadJsonFile(path);
            // A null result from ReadJsonFile means no usable content, and the method returns
            // false.
            if (data == null)
            {
                return false;
            }
            m_RTUConfiguration.FromObject(data);
            if (ModelChanged != null)
            {
                ModelChanged(m_RTUConfiguration);
            }

            return true;
        }


        public bool LoadConfiguration(string path)
        {
            return LoadConfiguration(path, false);
        }


        
        /// <summary>
        /// Fills the device-specific model from the file without raising ModelChanged, so the
        /// calibration sheets are not refreshed from this path.
        /// </summary>
        private bool LoadDeviceSpecificConfiguration(string path)
        {
            object data = ConfigFile.ReadJsonFile(path);
            if (data == null)
            {
                return false;
            }
            m_rtuSpecific.FromObject(data);
            return true;
        }


        //==============================================
        public string GenerateLicence(Info licenceInfo)
        {
            // The message is 4 serial-number bytes followed by 4 feature bytes. Its HMAC-MD5 under
            // the licence key is returned as 32 uppercase hex characters, or an empty string when
            // the serial number is rejected.
            byte[] message = new byte[8];

            // Both Info's own validation and an exact length of 4 are required before any hashing.
            if (licenceInfo.ValidateSerialNumber() != Info.ValidationResult.Success)
            {
                return "";
            }
            string sn = licenceInfo.SerialNumber;
            if (sn.Length != LicenceSNLength)
            {
                return "";
            }

            // build the message
            UInt16 i = 0;
            // Each character is cast to a byte, which keeps its low 8 bits. For example, the
            // serial "1234" gives the bytes 0x31, 0x32, 0x33, 0x34.
            for (i = 0; i < LicenceSNLength; i++)
            {
                message[i] = (byte)sn[i];
            }
            // The feature bytes come from the dictionary's enumeration order, so the code depends
            // on Info listing the features in their fixed bit order.
            byte[] featArray = FeaturesAsBytes(licenceInfo.Features);
            for (i = 0; i < LicenceFeaturesLength; i++)
            {
                message[LicenceSNLength + i] = featArray[i];
            }

            // the HMAC key is made of the licence file content

            HMACMD5 hm5 = new HMACMD5(GetLicenceKey());

            // Compute the HMAC-MD5 digest
            byte[] hashResult = hm5.ComputeHash(message);

            // Display the hash into a hex string

            return ByteToHexString(hashResult);
        }

        /// <summary>
        /// Packs one bit per feature into 4 bytes. Feature n goes to byte n / 8, bit n % 8, with
        /// feature 0 in the least significant bit. For example, the enabled flags true, false, true
        /// give 0x05 in byte 0.
        /// </summary>
        private byte[] FeaturesAsBytes(Dictionary<string, Info.Feature> features)
        {
            /*
             * format the features into a byte array 
             * 
             * Details
             * -------
             * Each feature is sena as a single bit
             * 0: not enabled
             * 1: enabled
             * 
             * The byte are displayed and read from left to right, f_0 to f_32.
             * for example, 4 bytes: f f 0 a
             * to decide what features this represent, convert it into binary form first
             * 
             * ff = 1 1 1 1 1 1 1 1
             * 0a = 0 0 0 0 1 0 1 0
             * 
             * then see 0,  1 =f0
             * features f0, f1, f2, f3... 
             * 
             * Now the f0 feature is located at bit 0 so we are OK - they are both activated:
             * f0 = 1
             * f1 = 1
             * f2 = 1       The next char is 0a, with all those we support 0 to 31 (32 features)
             * f3 = 1       ff = 8 features, 0a is 4 more with 4 being set f = (8+4) = 12
             * f4 = 1      
             * f5 = 1      
             * f6 = 1      
             * f7 = 1      
             * f8 = 0  
             * f9 = 0      
             * f10= 0      
             * f11= 0      
             * f12= 1      
             * f13= 0      
             * f14= 1      
             * f15= 0      
             * f16= 0
             * f17= 0      
             * f18= 0      
             * f19= 0      
             * f20= 0      
             * f21= 0      
             * f22= 0      
             * f23= 0      
             * f24= 0      
             * f25= 0
             * f26= 0
             * f27= 0
             * f28= 0
             * f29= 0
             * f30= 0
             * f31= 0
             * 
             *
             */

            byte[] featArray = new byte[LicenceFeaturesLength];

            UInt16 i = 0;
            UInt16 j = 0;
            byte f = 0;

            byte b;

            // order important here, bit are read from left to right
            foreach (KeyValuePair<string, Info.Feature> pair in features)
            {
                // After 8 bits the finished byte is stored and the bit counter restarts at 0. The
                // i > 0 test keeps the very first feature from storing an empty byte.
                if (i % 8 == 0 && i > 0)
                {
                    featArray[j] = f;
                    f = 0;
                    j++;
                    i = 0;
                }
                // Enabled features contribute a 1 at the current bit position. Disabled ones add
                // nothing.
                b = (byte)(pair.Value.Enabled ? 1 : 0);
                f |= (byte)((b << (i)) & 0xff);
                i++;
            }
            // Skipping an all-zero last byte has no effect on the result, because the array
            // elements already start at 0.
            if (f != 0)
            {
                featArray[j] = f;
            }
            // if smaller than sizeof(int) pad with zeros - sainty is unknown, not sure caller will cope
            return featArray;
        }

        /// <summary>
        /// BitConverter gives "0A-FF" style text, and removing the dashes leaves "0AFF" for the
        /// bytes 0x0A and 0xFF.
        /// </summary>
        static string ByteToHexString(byte[] bytes)
        {
            string hexstr = BitConverter.ToString(bytes);
            return hexstr.Replace("-", "");
        }


        /// <summary>
        /// The key is always exactly 32 bytes. The file's characters are copied as bytes and the
        /// rest are zero, and a file longer than 32 characters throws.
        /// </summary>
        private byte[] GetLicenceKey()
        {
            string s = LoadLicenceKey();
            // The length includes every character in the file, so a trailing line break counts and
            // becomes part of the key.
            if (s.Length > Q04plus.LicenceKeyLength)
            {
                throw new Exception(
                    String.Format("The private key is too long ({0} characters, must be {1} at most)",
                    s.Length, Q04plus.LicenceKeyLength));
            }
            byte[] data = new byte[Q04plus.LicenceKeyLength];
            UInt16 i = 0;
            for (i = 0; i < s.Length; i++)
            {
                data[i] = (byte)s[i];
            }
            for (; i < Q04plus.LicenceKeyLength; i++)
            {
                data[i] = 0;
            }
            return data;
        }

        /// <summary>
        /// Reads the whole key file as text. A missing file throws to the caller of
        /// GenerateLicence.
        /// </summary>
        private string LoadLicenceKey()
        {
            string path = m_appConfig.GetLicenceKeyFilepath();
            string contents = "";
            using (StreamReader stream = new StreamReader(path))
            {
                contents = stream.ReadToEnd();
            }
            return contents;
        }

        void test()
        {
            TestComputeHash(
                new byte[] { 
                    0x0b, 0x0b, 0x0b, 0x0b,     0x0b, 0x0b, 0x0b, 0x0b, 
                    0x0b, 0x0b, 0x0b, 0x0b,     0x0b, 0x0b, 0x0b, 0x0b 
                }, "Hi There");

            TestComputeHash("Jefe", "what do ya want for nothing?");

            TestComputeHash(
                new byte[] { 
                    (byte)0xAA, (byte)0xAA, (byte)0xAA, (byte)0xAA,     (byte)0xAA, (byte)0xAA, (byte)0xAA, (byte)0xAA,
                    (byte)0xAA, (byte)0xAA, (byte)0xAA, (byte)0xAA,     (byte)0xAA, (byte)0xAA, (byte)0xAA, (byte)0xAA
                },
                new byte[] { 
                        (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD,     (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD, 
                        (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD,     (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD, 
                        (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD,     (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD, 
                        (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD,     (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD, 
                        (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD,     (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD, 
                        (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD,     (byte)0xDD, (byte)0xDD, (byte)0xDD, (byte)0xDD, 
                        (byte)0xDD, (byte)0xDD
                    }
                );
        }
        byte[] TestComputeHash(String key, String message)
        {
            // Initialize the keyed hash object using the passed in key.
            HMACMD5 myhmacmd5 = new HMACMD5(System.Text.Encoding.ASCII.GetBytes(key));

            // Compute the hash value from the passed in message.
            return myhmacmd5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(message));
        }

        byte[] TestComputeHash(byte[] key, String message)
        {
            HMACMD5 myhmacmd5 = new HMACMD5(key);

            // Compute the hash value from the passed in message.
            return myhmacmd5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(message));
        }

        byte[] TestComputeHash(byte[] key, byte[] message)
        {
            HMACMD5 myhmacmd5 = new HMACMD5(key);

            // Compute the hash value from the passed in message.
            return myhmacmd5.ComputeHash(message);
        }


        // IO Stuff
        public Result ReadDigitalIO(RtuIO.DataType type, UInt16 start, UInt16 count, HandleResponseDelegate callback)
        {
            // The operands are promoted to int, so the sum cannot wrap. For example, 0xFFF0 + 0x20
            // = 65552 is rejected rather than wrapping to 16.
            if (start + count > 0xffff)
            {
                return new Result(Result.ErrorCode.InvalidParameters, "Out of range read (Start + Quantity > Max)");
            }
            // Adjust which byte should be sent over based on the specification
            UInt16 start2 = RoundDownToNextMultiple(start, (RtuIO.Request.NumOfDigitalsPerByte));
            // The range is widened to whole bytes of digitals. With 8 digitals per byte, start 10
            // and count 3 give start2 = 8 and an end of 13 rounded up to 16, so quantity2 = 8.
            UInt16 quantity2 = RoundUpToNextMultiple((UInt16)(start + count), (RtuIO.Request.NumOfDigitalsPerByte));
            quantity2 = (UInt16)(quantity2 - start2);

            // Always want to read more than is actually necessary, otherwise 
            // it won't be displayed in the grid
            return GuardedRequest_New(m_rtuIOCmdHandler, new RtuIO.ReadDigitals((Result result, object data) =>
                {
                    GuardedResponse(result, data, callback);
                },
                    // Adjust which byte we send
                    type, start2, quantity2));
        }


        public Result ReadAnalogueIO(RtuIO.DataType type, UInt16 start, UInt16 count, HandleResponseDelegate callback)
        {
            // Analogues are read exactly as requested, with no widening to byte boundaries.
            if (start + count > 0xffff)
            {
                return new Result(Result.ErrorCode.InvalidParameters, "Out of range read (Start + Quantity > Max)");
            }
            return GuardedRequest_New(m_rtuIOCmdHandler, new RtuIO.ReadAnalogues((Result result, object data) =>
                {
                    GuardedResponse(result, data, callback);
                },
                    type, start, count));
        }

        /// <summary>
        /// start and count are ints here and checked separately and then together, before they are
        /// narrowed to UInt16.
        /// </summary>
        public Result WriteDigitalIO(RtuIO.DataType type, int start, int count, bool[] values, HandleResponseDelegate callback)
        {
            if (start > 0xffff)
            {
                return new Result(Result.ErrorCode.InvalidParameters, "Out of range read (Start > Max)");
            }
            if (count > 0xffff)
            {
                return new Result(Result.ErrorCode.InvalidParameters, "Out of range read (Quantity > Max)");
            }
            if (start + count > 0xffff)
            {
                return new Result(Result.ErrorCode.InvalidParameters, "Out of range read (Start + Quantity > Max)");
            }
            
            // Adjust which byte should be sent over based on the specification
            UInt16 start2 = RoundDownToNextMultiple((UInt16)start, (RtuIO.Request.NumOfDigitalsPerByte));
            // The range is widened the same way as in ReadDigitalIO. With 8 per byte, start 10 and
            // count 3 give start2 = 8 and quantity2 = 8.
            UInt16 quantity2 = RoundUpToNextMultiple((UInt16)(start + count), (RtuIO.Request.NumOfDigitalsPerByte));
            quantity2 = (UInt16)(quantity2 - start2);

            // The values move with the start, so value 0 stays at point 'start' in the widened range
            bool[] values2 = new bool[quantity2];
            // The caller's values are placed at offset start - start2 in the widened array, so in
            // that example values[0..2] land at indices 2..4. The other positions in the widened
            // range are sent as false.
            Array.Copy(values, 0, values2, start - start2, Math.Min(values.Length, quantity2 - (start - start2)));

            return GuardedRequest_New(m_rtuIOCmdHandler, new RtuIO.WriteDigitals((Result result, object data) =>
                {
                    GuardedResponse(result, data, callback);
                },
                    // Adjust which byte we send
                    type, start2, quantity2, values2));
        }

        /// <summary>
        /// Analogue writes use the requested range unchanged after the same three range checks as
        /// the digital write.
        /// </summary>
        public Result WriteAnalogueIO(RtuIO.DataType type, int start, int count, UInt16[] values, HandleResponseDelegate callback)
        {
            if (start > 0xffff)
            {
                return new Result(Result.ErrorCode.InvalidParameters, "Out of range read (Start > Max)");
            }
            if (count > 0xffff)
            {
                return new Result(Result.ErrorCode.InvalidParameters, "Out of range read (Quantity > Max)");
            }
            if (start + count > 0xffff)
            {
                return new Result(Result.ErrorCode.InvalidParameters, "Out of range read (Start + Quantity > Max)");
            }
            return GuardedRequest_New(m_rtuIOCmdHandler, new RtuIO.WriteAnalogues((Result result, object data) =>
                {
                    GuardedResponse(result, data, callback);
                },
                    type, (UInt16)start, (UInt16)count, values));
        }

        /// <summary>
        /// A factor of 0 is treated as 1 to avoid dividing by zero. For example, 13 with factor 8
        /// gives 8.
        /// </summary>
        private UInt16 RoundDownToNextMultiple(UInt16 value, UInt16 factor)
        {
            if (factor == 0)
            {
                factor = 1;
            }
            int start2 = ((int)((double)value / (double)factor)) * factor;
            return (UInt16)start2;
        }

        /// <summary>
        /// Rounds up to a multiple of the factor. For example, 13 with factor 8 gives 16. A factor
        /// of 0 is treated as 1.
        /// </summary>
        private UInt16 RoundUpToNextMultiple(UInt16 value, UInt16 factor)
        {
            if(factor == 0)
            {
                factor = 1;
            }
            int quantity2 = ((int) Math.Ceiling((double)value / (double)factor)) * factor;
            return (UInt16)quantity2;
        }

        /// <summary>
        /// Each diagnostics message from the packet handler is stored in the model and appended to
        /// both the diagnostics sheet and the floating window.
        /// </summary>
        private void OnDiagnosticsReceived(string message)
        {
            m_RTUDiagnostics.Add(message);
            m_rtuDiagnosticsView.AddMessage(message);

            m_diagnosticsWindow.AddMessage(message);
        }


        /// <summary>
        /// Follows the same order as SaveToDevice: validate, cache the JSON under the working
        /// directory, then transfer the cached file. Failures throw to the caller, and there is no
        /// version check.
        /// </summary>
        public void DeviceSpecificConfigWrite()
        {
            // Validate the configuration; it is not sent if there are errors
            List<ValidationError> errors = ValidateDeviceSpecificConfiguration();
            string errorMsg;
            if (errors.Count > 0)
            {
                errorMsg = NicelyFormatErrors(errors, 10);
                throw new Exception("The configuration is not going to be written to the RTU as there are errors:\n" + errorMsg);
            }

            // Save the configuration in the cache before sending it.
            // This is useful is an error occurs
            string rtuConfigFilename = m_appConfig.GetRtuDeviceSpecificConfigFilename();
            // The cache path is a plain join of the working directory and the file name, without
            // GetWorkingFilepath's containment check.
            string rtuConfigFilepath = System.IO.Path.Combine(m_appConfig.WorkingDirectory(), rtuConfigFilename);
            try
            {
                SaveConfigText(rtuConfigFilepath, m_rtuSpecific.ToJson());
            }
            catch (Exception ex)
            {
                throw new Exception("Could not cache the configuration to disk and therefore it will not be sent to the RTU\n" + ex.Message);
            }

            BulkTransferWrite(m_appConfig.GetRtuDeviceSpecificConfigFilename(), rtuConfigFilepath, "RTU Device Specific Configuration", OnBulkTransferWriteDeviceSpecificConfigDone);
        }

        /// <summary>
        /// Behaves like the configuration write completion, but its reboot prompt speaks of
        /// calibration factors.
        /// </summary>
        private bool OnBulkTransferWriteDeviceSpecificConfigDone(Result result, object data, string description)
        {
            NotifyEvent(RtuEvent.DeviceConfigWriteCompleted);

            if (result.IsError())
            {
                string errDesc = GetBulkTransferErrorDescription(result.Code);
                if (errDesc == null)
                {
                    // The problem will be reported in another way by another handler
                    return false;
                }
                ReportInformation(errDesc);
                return true;
            }

            BulkTransfer.WriteData dataReceived = data as BulkTransfer.WriteData;
            if (dataReceived != null)
            {
                // Ask the user to reboot the RTU
                DialogResult reboot = MessageBox.Show(
                    String.Format("Successfully sent \"{0}\".\nYou need to reboot the RTU in order for the new calibration factors to be effective. Do you want to reboot it now?",
                    dataReceived.ResourceName),
                    "Question",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
                if (reboot == DialogResult.Yes)
                {
                    Reboot();
                }
            }

            return false;
        }


        /// <summary>
        /// The reply is cached and loaded into m_rtuSpecific by
        /// OnBulkTransferReadDeviceSpecificConfigDone.
        /// </summary>
        public void DeviceSpecificConfigRead()
        {
            BulkTransferRead(m_appConfig.GetRtuDeviceSpecificConfigFilename(), "RTU Device Specific Configuration", OnBulkTransferReadDeviceSpecificConfigDone);
        }

        private bool OnBulkTransferReadDeviceSpecificConfigDone(Result result, object data, string description)
        {
            NotifyEvent(RtuEvent.DeviceConfigReadCompleted);

            if (result.IsError())
            {
                string errDesc = GetBulkTransferErrorDescription(result.Code);
                if (errDesc == null)
                {
                    // The problem will be reported in another way by another handler
                    return false;
                }
                ReportInformation(errDesc);
                return true;
            }

            // Save to cache dir and load
            BulkTransfer.ReadData dataReceived = data as BulkTransfer.ReadData;
            // Exceptions here, such as GetWorkingFilepath refusing the name, reach
            // OnBulkTransferResponse's catch and are shown there.
            string path = GetWorkingFilepath(dataReceived.ResourceName);
            SaveText(path, dataReceived.Data);
            LoadDeviceSpecificConfiguration(path);

            return false;
        }

        public void DisplayError(Result result)
        {
        }

        /// <summary>
        /// Wraps the Result of an already sent JSON-RPC request. It returns an InUse result when
        /// CanDoBulkTransfers is false, and otherwise passes the request's Result through after
        /// handing errors to DisplayError.
        /// </summary>
        public Result GuardedRequest(Result requestResult)
        {
            if (!CanDoBulkTransfers())
            {
                return new Result(Result.ErrorCode.InUse, "There's a bulk transfer in the background");
            }
            if (requestResult.IsError())
            {
                DisplayError(requestResult);
            }
            return requestResult;
        }

        /// <summary>
        /// Sends the request itself, so an exception thrown while sending becomes a Result with
        /// ErrorCode.Unknown and the exception's message instead of reaching the caller.
        /// </summary>
        public Result GuardedRequest_New(Comms.WorkbenchProtocol.CommandHandler commandHandler, Comms.WorkbenchProtocol.Request request)
        {
            try
            {
                Result r = commandHandler.SendRequest(request);
                if (r.IsError())
                {
                    DisplayError(r);
                }
                return r;
            }
            catch (Exception ex)
            {
                return new Result(Result.ErrorCode.Unknown, ex.Message);
            }
        }

        /// <summary>
        /// Every reply handler in this class runs through here. Any exception thrown by the
        /// callback, such as a failed cast of data, is caught and discarded, so handlers cannot
        /// report failures by throwing.
        /// </summary>
        public void GuardedResponse(Result responseResult, object data, HandleResponseDelegate callback)
        {
            try
            {
                if (responseResult.IsError())
                {
                    DisplayError(responseResult);
                }
                if (callback != null)
                {
                    callback(responseResult, data);
                }
            }
            catch (Exception)
            {
            }
        }

        public Result FakeCommandThatThrowsAnException()
        {
            throw new Exception("This is just a test");
        }


        /// <summary>
        /// The reply fills the serial number in three models at once: system data, device-specific
        /// and licence.
        /// </summary>
        public Result ReadSerialNumber()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new SerialNumberRead((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnSerialNumberRetrieved);
                })));
        }
        public void OnSerialNumberRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            // The reply data must be a string. Each model gets the same value so that the
            // overview, calibration and licensing pages agree.
            m_rtuData.SerialNumber = (string)data;
            m_rtuSpecific.SerialNumber = (string)data;
            m_licenceInfo.SerialNumber = (string)data;

            m_sheetOverview.SetData(m_rtuData);
        }


        public Result WriteSerialNumber(string serialNumber)
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new SerialNumberWrite((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnSerialNumberWritten);
                }, serialNumber)));
        }
        public void OnSerialNumberWritten(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
        }


        /// <summary>
        /// The reply is converted to local time before it is stored for display.
        /// </summary>
        public Result ReadRTCTime()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new RTCTimeRead((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnRTCTimeRetrieved);
                })));
        }
        public void OnRTCTimeRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            // The data must be a boxed DateTime. Any other type throws, and GuardedResponse
            // swallows that exception.
            m_rtuData.RTCTime = ((DateTime)data).ToLocalTime();
            m_sheetOverview.SetData(m_rtuData);
        }


        public Result WriteRTCTime(DateTime dateTime)
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new RTCTimeWrite((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnRTCTimeWritten);
                }, dateTime)));
        }
        public void OnRTCTimeWritten(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
        }


        /// <summary>
        /// The counters object replaces the previous one in SystemData wholesale.
        /// </summary>
        public Result ReadResetCounters()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new ResetCountersRead((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnResetCountersRetrieved);
                })));
        }
        public void OnResetCountersRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            m_rtuData.ResetCounters = (SystemData.CResetCounters)data;
            m_sheetOverview.SetData(m_rtuData);
        }


        public Result ClearResetCounters()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new ResetCountersClear((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnResetCountersCleared);
                })));
        }
        public void OnResetCountersCleared(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            // A successful clear zeroes only the Resets field of the current counters object.
            m_rtuData.ResetCounters.Resets = 0;
            m_sheetOverview.SetData(m_rtuData);
        }

        public Result ReadBoardTemperature()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new BoardTemperatureRead((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnBoardTemperatureRetrieved);
                })));
        }
        /// <summary>
        /// The reply must be a BoardTemperature. Any other type stores null because of the as cast.
        /// </summary>
        public void OnBoardTemperatureRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            m_rtuData.Temperature = (data as SystemData.BoardTemperature);
            m_sheetOverview.SetData(m_rtuData);
        }

        public Result ClearBoardTemperature()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new BoardTemperatureClear((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnBoardTemperatureCleared);
                })));
        }

        public void OnBoardTemperatureCleared(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            // A successful clear replaces the stored temperature with a fresh default object
            // rather than reading the RTU again.
            m_rtuData.Temperature = new SystemData.BoardTemperature();
            m_sheetOverview.SetData(m_rtuData);
        }

        public Result ReadRunHours()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new RunHoursRead((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnRunHoursRetrieved);
                })));
        }
        public void OnRunHoursRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            // The reply must be a boxed double. An unboxing cast to any other type throws.
            m_rtuData.RunHours = (double)data;
            m_sheetOverview.SetData(m_rtuData);
        }


        public Result ClearRunHours()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new RunHoursClear((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnRunHoursCleared);
                })));
        }
        public void OnRunHoursCleared(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            // The reply carries the run hours after the clear, as a double like the read.
            m_rtuData.RunHours = (double)data;
            m_sheetOverview.SetData(m_rtuData);
        }


        /// <summary>
        /// ReadApplicationInfo and ReadBootloaderInfo send the same request type with a different
        /// AppType, and store the result in separate SystemData fields.
        /// </summary>
        public Result ReadApplicationInfo()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new ReadApplicationInfo(
                    Comms.WorkbenchProtocol.RtuState.ReadApplicationInfo.AppType.Application, 
                    (Result result, object data) =>
                        {
                            GuardedResponse(result, data, OnApplicationInfoRetrieved);
                        })));
        }
        public void OnApplicationInfoRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            m_rtuData.ApplicationInfo = data as SystemData.CApplicationInfo;
            m_sheetOverview.SetData(m_rtuData);
        }

        public Result ReadBootloaderInfo()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new ReadApplicationInfo(
                    Comms.WorkbenchProtocol.RtuState.ReadApplicationInfo.AppType.Bootloader,
                    (Result result, object data) =>
                        {
                            GuardedResponse(result, data, OnBootloaderInfoRetrieved);
                        })));
        }
        public void OnBootloaderInfoRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            m_rtuData.BootloaderInfo = data as SystemData.CApplicationInfo;
            m_sheetOverview.SetData(m_rtuData);
        }


        public Result ReadMACAddress()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new ReadMAC((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnMACAddressRetrieved);
                })));
        }
        public void OnMACAddressRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            m_rtuData.MACAddress = (string)data;
            m_sheetOverview.SetData(m_rtuData);
        }

        public Result ReadNetworkInfo()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new ReadNetwork((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnNetworkInfoRetrieved);
                })));
        }

        /// <summary>
        /// Network information is shown on the Ethernet sheet rather than on the overview sheet
        /// that the other reads update.
        /// </summary>
        public void OnNetworkInfoRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            m_rtuData.NetworkInfo = (SystemData.CNetworkInfo)data;
            m_sheetEthernetPort.SetData(m_rtuData);
        }


        public Result ReadCurrentErrors()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new ReadCurrentErrors((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnCurrentErrorsRetrieved);
                })));
        }
        public void OnCurrentErrorsRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            m_rtuData.CurrentErrors = data as SystemData.CCurrentErrors;
            m_sheetOverview.SetData(m_rtuData);
        }


        public Result ReadSupplyVoltage()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new ReadSupplyVoltage((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnSupplyVoltageRetrieved);
                })));
        }
        public void OnSupplyVoltageRetrieved(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
            // The reply is unboxed as a double first. Unboxing it straight to float would throw,
            // and the value is only narrowed after that.
            double v = (double) data;
            m_rtuData.SupplyVoltage = (float)v;
            m_sheetOverview.SetData(m_rtuData);
        }



        /// <summary>
        /// The test is chosen by name. The result is passed to the self-test sheet rather than
        /// stored in SystemData.
        /// </summary>
        public Result RunSelfTest(string testName)
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new HardwareTest((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnSelfTestRun);
                },
                testName)));
        }
        public void OnSelfTestRun(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }

            // Any reply of another type is replaced by a failed result whose message names the
            // type received, so the sheet always gets a CSelfTestTestResult.
            if(!(data is SystemData.CSelfTestTestResult))
            {
                data = new SystemData.CSelfTestTestResult { Passed = false, Message = string.Format("Invalid result format error ({0})", data.GetType().ToString()) };
            }

            SystemData.CSelfTestTestResult res = data as SystemData.CSelfTestTestResult;
            m_sheetSelfTest.OnTestPerformed(res);
        }

        public Result ReadDiagnostics()
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new DiagnosticsRead((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnDiagnosticsReadResponse);
                })));
        }

        public void OnDiagnosticsReadResponse(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }

            // A reply of the wrong type stores null here.
            SystemData.CDiagnosticsCategory diags = data as SystemData.CDiagnosticsCategory;

            // Update model
            m_rtuData.DiagnosticsCategories = diags;
            // Display
            m_rtuDiagnosticsConfigView.SetData(m_rtuData);
        }

        /// <summary>
        /// Sends the given category settings to the RTU. The reply handler only returns, so the
        /// local SystemData is not changed by the write.
        /// </summary>
        public Result WriteDiagnostics(SystemData.CDiagnosticsCategory categories)
        {
            return GuardedRequest(m_rtuStateCmdHandler.SendRequest(
                new DiagnosticsWrite((Result result, object data) =>
                {
                    GuardedResponse(result, data, OnDiagnosticsWriteResponse);
                }, categories)));
        }

        public void OnDiagnosticsWriteResponse(Result result, object data)
        {
            if (result.IsError())
            {
                return;
            }
        }




        /// <summary>
        /// Every request is sent even if an earlier one fails. Only the last result (supply
        /// voltage) decides the return value. The sequence only reads values from the RTU.
        /// </summary>
        public bool GetSystemVariables()
        {
            // When offline, nothing is sent and false is returned.
            if (!IsOnline)
            {
                return false;
            }
            Result result = new Result();
            result = ReadSerialNumber();
            result = ReadRTCTime();
            result = ReadResetCounters();
            result = ReadBoardTemperature();
            result = ReadRunHours();
            result = ReadApplicationInfo();
            result = ReadBootloaderInfo();
            result = ReadMACAddress();
            result = ReadCurrentErrors();
            result = ReadSupplyVoltage();
            return !result.IsError();
        }

        /// <summary>
        /// Rebuilding means clearing and recreating the whole tree from the current model, with no
        /// partial update.
        /// </summary>
        private void RebuildTreeView()
        {
            TreeView_Root();
        }

        // =================  TREEVIEW  =============================================
        public override string GetDefaultTreeViewNodeName()
        {
            // Used by GoToActivePage whenever no valid page is selected.
            return CName_RtuOverview;
        }


        /// <summary>
        /// Property Grid Event Handling 
        /// </summary>
        /// 
        private void PropertySheetModule_OnPropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            // Only Name and Address feed GetIOModuleDisplayName, so only edits to those two
            // properties relabel a node.
            switch (e.PropertyEnum.Property.DisplayName)
            {
                case "Name":
                case "Address":
                    WorkshopPropertyGrid.WorkshopPropertyGrid propGrid = sender as WorkshopPropertyGrid.WorkshopPropertyGrid;
                    if (propGrid != null)
                    {
                        ModuleNameChanged(propGrid, e.PropertyEnum.Property.Value.DisplayString);
                    }
                    break;
                default:
                    break;
            }
        }

        private void ModuleNameChanged(WorkshopPropertyGrid.WorkshopPropertyGrid propGrid, string newName)
        {
            // The grid's selected object is expected to be a ViewModel that wraps the module.
            // Other models leave the tree untouched.
            ViewModel v = propGrid.SelectedObject as ViewModel;
            
            IOModule model = v.Model as IOModule;
            if (model == null)
            {
                return;
            }
            // The label is rebuilt from the model's current Name and Address rather than from
            // newName, so the model must already hold the edited value.
            TreeViewUpdateModuleName(model, newName);            
        }


        /// <summary>
        /// We are only interested in sorting module nodes for the master nodes (modbus, datran, qcomms)
        /// </summary>
        /// <param name="ioModules"></param>
        public void SortTreeViewIOModules(List<IOModule> ioModules)
        {
            // The modules are copied into a List of object because the shell's sort method takes
            // that type.
            List<object> ioModules2 = new List<object>();
            foreach(IOModule m in ioModules)
            {
                ioModules2.Add(m);
            }
            // The same ordering is applied under every master node, looked up by the master's
            // Name.
            foreach (KeyValuePair<string, Master> pair in m_RTUConfiguration.Masters)
            {
                _parent.tvSortChildNodes(pair.Value.Name, ioModules2);
            }
        }


        // Tre View Context menu
        // ---------------------
        private void TreeViewCtxMenu_Enable()
        {
            // Without this, SetupContextMenu is not triggered for right-clicked nodes.
            _parent.EnableTreeViewContextMenu(true);
        }

        /// <summary>
        /// Check if the selected node on the tree can be operate on by the context menu for actions
        /// like dynamic I/O block creation of new master (modbus, qcommms, datran extensions)
        /// on the main form or dynamic block deletion on children nodes of modbus blocks.
        /// </summary>
        /// <returns></returns>
        public override bool SupportsTreeViewContextMenu()
        {
            return true;
        }
        /// <summary>
        /// The Context Menu in Workbench contains three main methods of enquiring and querying is nodes on
        /// the treeview support the increate of inclusion of Dynamic I/O blocks on its nodes.  This includes
        /// AddSubNodes, AddPlaceHolders and am internal 'Delete' node functionality to remove the specified
        /// Dynamic IO blocks.
        /// 
        /// See TreeViewNodeInfo.cs for info on the different actions - e.g. TreeViewNodeInfo.Action.
        /// 
        /// </summary>
        /// <param name="node"></param>
        public override void SetupContextMenu(TreeNode node)
        {
            // the context menu triggers this 
            ContextMenuStrip ctxMenu = _parent.GetTreeViewContextMenu();

            // The shared menu is cleared first, so a node without TreeViewNodeInfo shows an empty
            // menu.
            ctxMenu.Items.Clear();

            TreeViewNodeInfo nodeInfo = node.Tag as TreeViewNodeInfo;
            if (nodeInfo == null)
            {
                return;
            }

            // Add entries come from two sources. Module types supported by the node's model make
            // one "Add" submenu, and the node's own MenuItems make another, so a node with both
            // shows two "Add" entries.
            if (nodeInfo.Actions == TreeViewNodeInfo.Action.AddSubModules
                || nodeInfo.Actions == TreeViewNodeInfo.Action.AddPlaceHolders)
            {
                Model.Model mod = nodeInfo.ViewInfos.Data as Model.Model;
                if (mod != null)
                {
                    // Null entries in the supported-module list are skipped. Each menu item's Name
                    // carries the module type and its Tag carries the node for the click handler.
                    string[] moduleTypesArray = mod.SupportedModules();
                    System.Windows.Forms.ToolStripMenuItem menuItemA = new ToolStripMenuItem("Add");
                    foreach (string moduleType in moduleTypesArray)
                    {
                        if (moduleType != null)
                        {
                            System.Windows.Forms.ToolStripMenuItem menuItemB = new ToolStripMenuItem(GetIOModuleTypeDisplayName(moduleType));
                            menuItemB.Name = moduleType;
                            menuItemB.Click += new System.EventHandler(TreeViewCtxMenu_AddItem_Click);
                            menuItemB.Tag = node;
                            menuItemA.DropDownItems.Add(menuItemB);
                        }
                    }
                    ctxMenu.Items.Add(menuItemA);
                }
                // Here each item's Name is the task or node name that
                // TreeViewCtxMenu_AddItem_Click compares against.
                if (nodeInfo.MenuItems != null && nodeInfo.MenuItems.Count > 0)
                {
                    System.Windows.Forms.ToolStripMenuItem menuItemA = new ToolStripMenuItem("Add");
                    foreach (TreeViewNodeMenuItems item in nodeInfo.MenuItems)
                    {
                        System.Windows.Forms.ToolStripMenuItem menuItemB = new ToolStripMenuItem(item.DisplayName);
                        menuItemB.Name = item.Name;
                        menuItemB.Click += new System.EventHandler(TreeViewCtxMenu_AddItem_Click);
                        menuItemB.Tag = node;
                        menuItemA.DropDownItems.Add(menuItemB);
                    }
                    ctxMenu.Items.Add(menuItemA);
                }
            }
            else if (nodeInfo.Actions == TreeViewNodeInfo.Action.CanBeDeleted)
            {
                // Nodes marked CanBeDeleted get "Remove" only when their data is a Model.Model.
                // The click handler then disables the task rather than deleting it.
                Model.Model model = nodeInfo.ViewInfos.Data as Model.Model;
                if (model != null)
                {
                    ToolStripMenuItem menuItemA = new ToolStripMenuItem("Remove");
                    menuItemA.Click += new System.EventHandler(TreeViewCtxMenu_DelItem_Click);
                    menuItemA.Tag = node;
                    ctxMenu.Items.Add(menuItemA);
                }
            }
            // Dynamic IO blocks can be deleted individually
            IOModule module = nodeInfo.ViewInfos.Data as IOModule;
            // This check runs after the action branches, so a dynamic IO module can get "Delete"
            // whatever its node's Actions value.
            if (module != null)
            {
                if (module.IsDynamic)
                {
                    ToolStripMenuItem menuItemA = new ToolStripMenuItem("Delete");
                    menuItemA.Click += new System.EventHandler(TreeViewCtxMenu_DelItem_Click);
                    menuItemA.Tag = node;
                    ctxMenu.Items.Add(menuItemA);
                }
            }
        }


        /// <summary>
        /// The handler works back from the menu item to the node to the node info. A missing link
        /// at any step ends the click silently.
        /// </summary>
        private void TreeViewCtxMenu_AddItem_Click(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null)
            {
                return;
            }
            TreeNode node = item.Tag as TreeNode;
            if (node == null)
            {
                return;
            }
            TreeViewNodeInfo nodeInfo = node.Tag as TreeViewNodeInfo;
            if (nodeInfo == null)
            {
                return;
            }

            // A node whose data is a Master gets the module type named by the menu item. Otherwise
            // the node's MenuItems decide which task or module to add.
            Master modContainer = nodeInfo.ViewInfos.Data == null ? null : nodeInfo.ViewInfos.Data as Master;
            if (modContainer != null)
            {
                try
                {
                    // The modified flag is set only when a module was created. The tree node is
                    // then added and selected.
                    IOModule ioModule = m_RTUConfiguration.AddIOModule(modContainer, item.Name);
                    if(ioModule != null)
                    {
                        m_configurationChanged = true;
                    }
                    TreeView_AddIOModule(node, ioModule, IconIdx.Rtu, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format("Could not create the requested IO module.\n{0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (nodeInfo.MenuItems.Count > 0)
            {
                // These two names enable a single task through TreeView_AddBaseStation, which also
                // removes the menu entry.
                if (item.Name == "qcomms slave" || item.Name == "qcomms server")
                {
                    TreeView_AddBaseStation(item.Name, node);
                }
                else if (item.Name == C_ModbusEthernetSlaveNodeName)
                {
                    // add TCP
                    try
                    {
                        // We want to add a modbus dynamic IOmodule to the modbus client
                        //
                        // task node
                        TreeNode clientTaskNode;
                        // the modbus client task
                        String modbusClientName = "modbus client";
                        // the dynamic IO module
                        IOModule ioModule;
                        // we need to enable the modbus client task
                        if (m_RTUConfiguration.GetTask(modbusClientName).Enabled == false)
                        {
                            // Enabling the client task creates its tree node under the clicked
                            // node. When it is already enabled, its existing child node is looked
                            // up by the key "modbus client".
                            m_RTUConfiguration.GetTask(modbusClientName).Enabled = true;
                            m_configurationChanged = true;
                            // add the client task node for the modbus client
                            clientTaskNode = TreeView_AddTask(node, m_RTUConfiguration.GetTask("modbus client"), IconIdx.Modbus);
                        }
                        else
                        {
                            // get the task node
                            clientTaskNode = node.Nodes[modbusClientName];
                        }
                        // The module is added to the Client model stored on the task node, so the
                        // task node must have been built by TreeView_AddClient.
                        TreeViewNodeInfo clientTaskInfo = clientTaskNode.Tag as TreeViewNodeInfo;
                        Client modContainer2 = clientTaskInfo.ViewInfos.Data as Client;

                        // add the dynamic IO module to the modbus client
                        ioModule = m_RTUConfiguration.AddIOModule(modContainer2, item.Name);
                        if (ioModule != null)
                        {
                            m_configurationChanged = true;
                        }
                        // add the dynamic IO moduke node in client task node
                        TreeView_AddIOModule(clientTaskNode, ioModule, IconIdx.Modbus, true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(String.Format("Could not create the requested IO module.\n{0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if (item.Name == C_ModbusSerialSlaveNodeName)
                {
                    // add serial
                    try
                    {
                        // We want to add a modbus dynamic IOmodule to the modbus master
                        //
                        // task node
                        TreeNode serverTaskNode;
                        // the modbus server task
                        String modbusServerName = "modbus master";
                        // the dynamic IO module
                        IOModule ioModule;

                        // Works like the ethernet branch, but enables the "modbus master" task and
                        // adds the module to its Master model.
                        if (m_RTUConfiguration.GetTask(modbusServerName).Enabled == false)
                        {
                            m_RTUConfiguration.GetTask(modbusServerName).Enabled = true;
                            m_configurationChanged = true;
                            // add the task node for the modbus server
                            serverTaskNode = TreeView_AddTask(node, m_RTUConfiguration.GetTask("modbus master"), IconIdx.Modbus);
                        }
                        else
                        {
                            // get the task node
                            serverTaskNode = node.Nodes[modbusServerName];
                        }
                        
                        // get the view info to get the modbus master model
                        TreeViewNodeInfo serverTaskInfo = serverTaskNode.Tag as TreeViewNodeInfo;
                        Master modContainer2 = serverTaskInfo.ViewInfos.Data as Master;

                        // add the dynamic IO module to the modbus master
                        ioModule = m_RTUConfiguration.AddIOModule(modContainer2, item.Name);
                        if (ioModule != null)
                        {
                            m_configurationChanged = true;
                        }
                        // add the new dynamic IO module node
                        TreeView_AddIOModule(serverTaskNode, ioModule, IconIdx.Modbus, true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(String.Format("Could not create the requested IO module.\n{0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the task is already enabled. Otherwise it enables the task, adds its
        /// node, removes the menu entry so it cannot be added twice, expands the parent and opens
        /// the task's page.
        /// </summary>
        private void TreeView_AddBaseStation(string taskName, TreeNode parentNode)
        {
            try
            {
                Model.Task task = m_RTUConfiguration.GetTask(taskName);
                if (task.Enabled == false)
                {
                    task.Enabled = true;
                    m_configurationChanged = true;

                    TreeNode node = TreeView_AddBaseStationSlave(parentNode, task);
                    // now remove the taskname add menu item option - no more than one
                    TreeViewCtxMenu_RemoveMenuItem(parentNode, taskName);
                    node.Parent.Expand();
                    GoToPage(taskName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("Could not create the requested slave/server.\n{0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// The loop stops right after Remove. Continuing to enumerate the list after changing it
        /// would throw.
        /// </summary>
        private void TreeViewCtxMenu_RemoveMenuItem(TreeNode node, string name)
        {
            TreeViewNodeInfo nodeInfo = node.Tag as TreeViewNodeInfo;
            foreach (TreeViewNodeMenuItems item in nodeInfo.MenuItems)
            {
                if (item.Name == name)
                {
                    nodeInfo.MenuItems.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Handles both "Remove" and "Delete" entries, using the node's Actions value to decide
        /// between disabling a task and deleting an IO module.
        /// </summary>
        private void TreeViewCtxMenu_DelItem_Click(object sender, EventArgs e)
        {
            ToolStripItem item      = sender    as ToolStripItem;
            if (item == null)
            {
                return;
            }
            TreeNode node           = item.Tag  as TreeNode;
            if (node == null)
            {
                return;
            }
            TreeViewNodeInfo nodeInfo = node.Tag  as TreeViewNodeInfo;
            if (nodeInfo == null)
            {
                return;
            }

            // Removing a task only disables it, so its settings stay in the model and come back
            // when it is enabled again.
            if (nodeInfo.Actions == TreeViewNodeInfo.Action.CanBeDeleted)
            {
                Model.Task task = nodeInfo.ViewInfos.Data as Model.Task;
                if (task == null)
                {
                    return;
                }
                task.Enabled = false;
            }
            else
            {
                // A module that DeleteIOModule refuses is reported, and both the model and the
                // tree are left unchanged.
                IOModule module = nodeInfo.ViewInfos.Data as IOModule;
                if (module == null)
                {
                    return;
                }
                if (!m_RTUConfiguration.DeleteIOModule(module))
                {
                    MessageBox.Show("Could not delete the IO module", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Update model
            m_configurationChanged = true;

            // The parent is captured before the node is removed, because a removed node no longer
            // has a parent.
            TreeNode parent = node.Parent;

            // Update view node and model
            node.Remove();

            bool parentRemoved = false;
            // an empty modbus master/client is removed as well
            if (parent.Name == "modbus master" || parent.Name == "modbus client")
            {
                // Deleting the last module under a modbus master or client also disables that task
                // and removes its node, and the selection moves up one more level.
                if (parent.Nodes.Count == 0)
                {
                    // now we need to reset the parent node back one and tick =off the modbus request
                    TreeNode parent2 = parent;
                    parent = parent2.Parent;
                    // now inactivate the server
                    Model.Task task = m_RTUConfiguration.GetTask(parent2.Name);
                    task.Enabled = false;
                    parent2.Remove();
                    parentRemoved = true;
                }
            }
            // The parent is selected before the rebuild too. After the rebuild it is selected
            // again by name, because RefreshDisplay replaces every node.
            if (!parentRemoved)
            {
                _parent.tvSelectNode(parent.Name);
            }

            // update view
            RefreshDisplay(true);
            // This selection runs after RefreshDisplay's own page selection, so the parent of the
            // deleted node ends up selected.
            _parent.tvSelectNode(parent.Name);
        }

        /// <summary>
        /// Branches are added in the order Overview, communications tasks, input/output, RTU
        /// input/output, data logging, firmware and, for admin instances only, the extra test and
        /// licence branch. InitTreeView and EndInitTreeView bracket the whole build.
        /// </summary>
        private void TreeView_Root()
        {
            _parent.InitTreeView();
            TreeNode root = _parent.AddTreeNode(DeviceShortName, null, 0, null);

            TreeView_Overview  (root);
            TreeView_CommsTasks(root);
            TreeView_InputOutput(root);
            TreeView_RtuInputOutput(root);

            _parent.AddTreeNode("Data Logging", m_sheetDataLogging, (int)IconIdx.DataLogging, root);
            _parent.AddTreeNode("Firmware Upgrade", m_sheetFirmwareUpgrade, (int)IconIdx.Hardware, root);

            // The self-test and licence-enable pages are only in the tree when the shell runs as
            // an admin instance.
            if (_parent.IsAdminInstance)
            {
                TreeView_VellaZa(root);
            }

            _parent.EndInitTreeView();
        }

        /// <summary>
        /// Each child node pairs a sheet with the part of a model it edits. The overview and
        /// diagnostics configuration pages both show m_rtuData.
        /// </summary>
        private void TreeView_Overview(TreeNode parentNode)
        {
            TreeNode node = _parent.AddTreeNode(CName_RtuOverview, new TreeViewNodeInfo(m_sheetOverview, m_rtuData), (int)IconIdx.Form, parentNode);
            _parent.AddTreeNode(GetTreeViewItemLabel("Voltage Alarm"), new TreeViewNodeInfo(m_sheetBattery, m_RTUConfiguration.AVoltageAlarm), (int)IconIdx.PowerSupply, node);
            _parent.AddTreeNode(GetTreeViewItemLabel("Ethernet"), new TreeViewNodeInfo(m_sheetEthernetPort, m_RTUConfiguration.NetworkSettings), (int)IconIdx.Ethernet, node);
            _parent.AddTreeNode(GetTreeViewItemLabel("Licensing"), new TreeViewNodeInfo(m_sheetLicensing, m_licenceInfo), (int)IconIdx.Licensing, node);

            // The diagnostics view shows the message model, while its configuration child shows
            // the category settings held in m_rtuData.
            TreeNode nodeDiagnostics = _parent.AddTreeNode("Diagnostics", new TreeViewNodeInfo(m_rtuDiagnosticsView, m_RTUDiagnostics), (int)IconIdx.Analogue, node);
            _parent.AddTreeNode("Configuration", new TreeViewNodeInfo(m_rtuDiagnosticsConfigView, m_rtuData), (int)IconIdx.Analogue, nodeDiagnostics);
            _parent.AddTreeNode("DLP", m_sheetDLP, (int)IconIdx.DLP, node);

        }

        /// <summary>
        /// Groups the self-test and licence-enable pages under a label taken from resources.
        /// </summary>
        private void TreeView_VellaZa(TreeNode parentNode)
        {
            TreeNode node = _parent.AddTreeNode(GetTreeViewItemLabel("VellaZa"), null, (int)IconIdx.VellaZa, parentNode);
            _parent.AddTreeNode("Self Test", new TreeViewNodeInfo(m_sheetSelfTest, m_rtuData), (int)IconIdx.Hardware, node);
            _parent.AddTreeNode(GetTreeViewItemLabel("License Enable"), new TreeViewNodeInfo(m_sheetLicenceEnable, m_licenceInfo), (int)IconIdx.Licensing, node);
        }

        /// <summary>
        /// All five IO pages share the whole configuration model and differ only in their sheet.
        /// </summary>
        private void TreeView_InputOutput(TreeNode parentNode)
        {
            TreeNode node = _parent.AddTreeNode("Input / Output", new TreeViewNodeInfo(m_sheetIOConfig, m_RTUConfiguration), (int)IconIdx.Form, parentNode);
            _parent.AddTreeNode("Digital Inputs", new TreeViewNodeInfo(m_sheetDI, m_RTUConfiguration), (int)IconIdx.Digital, node);
            _parent.AddTreeNode("Digital Outputs", new TreeViewNodeInfo(m_sheetDO, m_RTUConfiguration), (int)IconIdx.Digital, node);
            _parent.AddTreeNode("Analogue Inputs", new TreeViewNodeInfo(m_sheetAI, m_RTUConfiguration), (int)IconIdx.Analogue, node);
            _parent.AddTreeNode("Analogue Outputs", new TreeViewNodeInfo(m_sheetAO, m_RTUConfiguration), (int)IconIdx.Analogue, node);
        }

        /// <summary>
        /// Parent nodes with no sheet of their own get a blank page whose title and text come from
        /// resources.
        /// </summary>
        private void TreeView_RtuInputOutput(TreeNode parentNode)
        {
            // The resource keys become "PageTitleRTUIO" and "PageTextRTUIO".
            TreeViewNodeInfo info = CreateBlankPageInfo(GetPageTitle("RTUIO"), GetPageText("RTUIO"));
            TreeNode node = _parent.AddTreeNode(GetTreeViewItemLabel("RTU Input Output"), info, (int)IconIdx.Form, parentNode);

            _parent.AddTreeNode(GetTreeViewItemLabel("Analogue Configuration"), new TreeViewNodeInfo(m_AnalogueConfiguration, m_RTUConfiguration.AIOConfig), (int)IconIdx.Analogue , node);
            
            TreeViewNodeInfo info2 = CreateBlankPageInfo(GetPageTitle("Analogue Calibration"), GetPageText("Analogue Calibration"));
            TreeNode node2 = _parent.AddTreeNode(GetTreeViewItemLabel("Analogue Calibration"), info2, (int)IconIdx.Analogue, node);
            // The calibration pages edit m_rtuSpecific, which is saved with
            // DeviceSpecificConfigWrite rather than with the main configuration.
            _parent.AddTreeNode(GetTreeViewItemLabel("Analogue Input Calibration"), new TreeViewNodeInfo(m_AICalibration, m_rtuSpecific), (int)IconIdx.Analogue, node2);
            _parent.AddTreeNode(GetTreeViewItemLabel("Analogue Output Calibration"), new TreeViewNodeInfo(m_AOCalibration, m_rtuSpecific), (int)IconIdx.Analogue, node2);
            
            _parent.AddTreeNode(GetTreeViewItemLabel("Digital Configuration"), new TreeViewNodeInfo(m_digitalConfiguration, m_RTUConfiguration.DigitalConfiguration), (int)IconIdx.Analogue, node);
        }

        /// <summary>
        /// Children are added in the order datran branch, IPB master, placeholders, modbus slave,
        /// modbus root, and then the module nodes are sorted into the model's module order.
        /// </summary>
        private void TreeView_CommsTasks(TreeNode parentNode)
        {
            TreeNode node = _parent.AddTreeNode(GetTreeViewItemLabel(CName_TaskOverview), new TreeViewNodeInfo(m_sheetModulesOverview, m_RTUConfiguration), (int)IconIdx.Testing, parentNode);

            // Node ordering: Datran, others, Modbus
            //
            // Datran
            TreeView_Datran(node, true);

            // Add task nodes, disabled as default
            TreeView_AddTask(node, m_RTUConfiguration.GetTask("ipb master"), IconIdx.Rtu);
            // Placeholders use IconIdx.DNP3, which shares index 0 with Folder and the other
            // zero-valued icons.
            TreeView_AddTask(node, m_RTUConfiguration.GetTask("placeholders"), IconIdx.DNP3);
            TreeView_AddTask(node, m_RTUConfiguration.GetTask("modbus slave"), IconIdx.Modbus);

            // Modbus
            TreeView_Modbus(node, true);


            //  View task modules in the right order on the tree view
            SortTreeViewIOModules(new List<IOModule>(m_RTUConfiguration.GetModulesList(true)));

            // Stored last, after all children exist, for use by TreeViewUpdateModuleName and
            // ClearModulesSubTree.
            m_tasksNode = node;
        }


        /// <summary>
        /// Clears the children of the tasks node. It does nothing when the tree has not been built
        /// or the node has no children.
        /// </summary>
        private void ClearModulesSubTree()
        {
            if (m_tasksNode == null)
            {
                return;
            }
            if (m_tasksNode.Nodes.Count == 0)
            {
                return;
            }
            m_tasksNode.Nodes.Clear();
        }

        /// <summary>
        /// Now that this is configured in smaller sections we can bring the load times down
        /// Issue with Qcomms master in datran is that the pages are showing icon+text, they shouldn't
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="expand"></param>
        /// <returns></returns>
        private TreeNode TreeView_Datran(TreeNode parent, bool expand)
        {

            TreeViewNodeInfo typeToAdd = new TreeViewNodeInfo()
            {
                Actions = TreeViewNodeInfo.Action.AddSubModules,
                ViewInfos = new ViewInfo() { PropertySheetTemplate = null, Data = null }
            };

            // Slave and server are offered as menu entries only while their task is disabled.
            string qCommsSlaveName = "qcomms slave";
            Model.Task qComSlaveTask = m_RTUConfiguration.GetTask(qCommsSlaveName);
            bool qComSlaveTaskEnabled = qComSlaveTask.Enabled;
            if (!qComSlaveTaskEnabled)
            {
                typeToAdd.MenuItems.Add(new TreeViewNodeMenuItems
                {
                    Name = qCommsSlaveName,
                    DisplayName = GetTaskDisplayName(qCommsSlaveName)
                });
            }

            string qCommsServerName = "qcomms server";
            Model.Task qCommsServerTask = m_RTUConfiguration.GetTask(qCommsServerName);
            bool qCommsServerTaskEnabled = qCommsServerTask.Enabled;
            if (!qCommsServerTaskEnabled)
            {
                typeToAdd.MenuItems.Add(new TreeViewNodeMenuItems
                {
                    Name = qCommsServerName,
                    DisplayName = GetTaskDisplayName(qCommsServerName)
                });
            }

            TreeViewNodeInfo infoDatran = CreateBlankPageInfo(GetPageTitle("Datran"), GetPageText("Datran"));
            // The icon index 29 equals IconIdx.Datran. The node's page is a blank page with
            // resource title and text.
            TreeNode nodeDatran = _parent.AddTreeNode(C_DatranNodeName, GetTaskDisplayName(C_DatranNodeName), infoDatran, 29, parent);
            nodeDatran.ToolTipText = GetToolTip(C_DatranNodeName);

            // Slave and server nodes are added whether or not their task is enabled.
            TreeView_AddBaseStationSlave(nodeDatran, qComSlaveTask);
            TreeView_AddBaseStationSlave(nodeDatran, qCommsServerTask);
            TreeView_AddTask(nodeDatran, m_RTUConfiguration.GetTask("qcomms master"), IconIdx.Rtu);
            
            return nodeDatran;
        }

        /// <summary>
        /// Builds the modbus root node. Its menu offers serial and ethernet slaves, which enable
        /// the modbus master or client task and add a module to it.
        /// </summary>
        private TreeNode TreeView_Modbus(TreeNode parent, bool expand)
        {

            TreeViewNodeInfo typeToAdd = new TreeViewNodeInfo()
            {
                Actions = TreeViewNodeInfo.Action.AddSubModules,
                ViewInfos = new ViewInfo() { PropertySheetTemplate = m_sheetBlank, Data = new BlankPageInfo() {  Title = GetPageTitle("ModbusMaster"), Text = GetPageText("ModbusMaster") } }
            };
            // These menu names match the constants that TreeViewCtxMenu_AddItem_Click tests for.
            typeToAdd.MenuItems.Add(new TreeViewNodeMenuItems
            {
                Name = C_ModbusSerialSlaveNodeName,
                DisplayName = GetTaskDisplayName(C_ModbusSerialSlaveNodeName)
            });
            typeToAdd.MenuItems.Add(new TreeViewNodeMenuItems
            {
                Name = C_ModbusEthernetSlaveNodeName,
                DisplayName = GetTaskDisplayName(C_ModbusEthernetSlaveNodeName)
            });
            // The root node carries typeToAdd, so it shows a blank page and offers the two Add
            // entries.
            TreeNode nodeDatran = _parent.AddTreeNode(C_ModbusMasterRootNodeName, GetTaskDisplayName(C_ModbusMasterRootNodeName), typeToAdd, 31, parent);
            nodeDatran.ToolTipText = GetToolTip(C_ModbusMasterRootNodeName);
            
            Model.ModbusMaster modbusMaster = m_RTUConfiguration.GetTask("modbus master") as Model.ModbusMaster;
            if(modbusMaster != null)
            {
                // A master or client node appears when its task is enabled or still owns modules,
                // so modules left in a disabled task stay reachable.
                if(modbusMaster.Enabled || modbusMaster.IOModules.Count > 0)
                {
                    TreeView_AddTask(nodeDatran, modbusMaster, IconIdx.Datran);
                }
            }

            Model.ModbusClient modbusClient = m_RTUConfiguration.GetTask("modbus client") as Model.ModbusClient;
            if(modbusClient != null)
            {
                if(modbusClient.Enabled || modbusClient.IOModules.Count > 0)
                {
                    TreeView_AddTask(nodeDatran, modbusClient, IconIdx.Datran);
                }
            }
            
            return nodeDatran;
        }

        /// <summary>
        /// Tooltips are looked up as "TreeViewTooltip" plus the normalised key, and the key itself
        /// is shown when no resource exists.
        /// </summary>
        public string GetToolTip(string key)
        {
            return GetPrefixedString(C_TreeViewToolTipPrefix, key);
        }

        /// <summary>
        /// Resource key names  
        /// 'LabelTask' - for names associated with master tasks - e.g. Datran, modbus master
        /// 'ModuleType' - for modbus dynamic modules and dnp3 placeholders
        /// </summary>
        /// <param name="moduleType"></param>
        /// <returns></returns>
        public string GetIOModuleTypeDisplayName(string moduleType)
        {
            return GetPrefixedString(C_ModuleNameStringKeyPrefix, moduleType);
        }

        /// <summary>
        /// A missing resource yields the "LabelTask…" key itself unless the two-argument overload
        /// asks for null.
        /// </summary>
        public string GetTaskDisplayName(string taskName)
        {
            return GetPrefixedString(C_TaskNameStringKeyPrefix, taskName);
        }

        public string GetTaskDisplayName(string taskName, bool returnTaskNameIfNotFound)
        {
            return GetPrefixedString(C_TaskNameStringKeyPrefix, taskName, returnTaskNameIfNotFound);
        }

        public string GetTreeViewItemLabel(string key)
        {
            return GetPrefixedString(C_TreeViewLabelPrefix, key);
        }


        /// <summary>
        /// Forms "&lt;type&gt; (&lt;n&gt;)", where n is Index + 1 for ordinary modules and Address
        /// for CommsIOModule. A user-given Name is put in front. For example, Name "Pump" with
        /// Index 2 gives "Pump - &lt;type&gt; (3)".
        /// </summary>
        public string GetIOModuleDisplayName(IOModule module)
        {
            string moduleTypeName = GetIOModuleTypeDisplayName(module);
            
            // Indexes are 0-based, so one is added to make the displayed number start at 1.
            int addr = module.Index + 1;
            if (module is CommsIOModule) {
                addr = (module as CommsIOModule).Address;
            }

            string friendly = string.Format("{0} ({1})", moduleTypeName, addr);
            
            // Name given by user
            if (module.Name != null && module.Name != "") {
                // Null and empty names both leave the label without a name part.
                friendly = string.Format("{0} - ", module.Name) + friendly;
            }

            return friendly;
        }

        /// <summary>
        /// The key "&lt;Type&gt;.&lt;Index&gt;" is unique per node and is used to find nodes again
        /// for selection and relabelling. Renaming a module does not change it.
        /// </summary>
        public string GetIOModuleKeyName(IOModule module)
        {
            // Reference key name
            return module.Type + "." + module.Index;
        }

        public string GetIOModuleTypeDisplayName(IOModule module)
        {
            // IPB modules are labelled by their IPBType rather than by the generic Type string.
            string moduleTypeName = module is Model.IPBModule ? (module as Model.IPBModule).IPBType : module.Type;
            return GetIOModuleTypeDisplayName(moduleTypeName);
        }
        
        /// <summary>
        /// The module's class chooses both its sheet and its icon, overriding the icon passed in. A
        /// module of none of these classes gets a node with a null tag.
        /// </summary>
        private TreeNode TreeView_AddIOModule(TreeNode root, IOModule ioModule, IconIdx nodeIconIdx, bool expand)
        {
            TreeViewNodeInfo node = null;
            // ModbusTcpModule is tested before ModbusModule, so an object matching both takes the
            // TCP sheet.
            if (ioModule is Model.ModbusTcpModule)
            {
                nodeIconIdx = IconIdx.Modbus;
                node = new TreeViewNodeInfo(m_sheetModbusTcpModule, ioModule);
            }
            else if (ioModule is Model.ModbusModule)
            {
                nodeIconIdx = IconIdx.Modbus;
                node = new TreeViewNodeInfo(m_sheetModbusModule, ioModule);
            }
            else if (ioModule is Model.QCommsModule)
            {
                nodeIconIdx = IconIdx.Rtu;
                node = new TreeViewNodeInfo(m_sheetQCommsModule, ioModule);
            }
            else if (ioModule is Model.IPBModule)
            {
                nodeIconIdx = IconIdx.Rtu;
                node = new TreeViewNodeInfo(m_sheetIPBModule, ioModule);
            }
            else if (ioModule is Model.PlaceHolder)
            {
                nodeIconIdx = IconIdx.DNP3;
                node = new TreeViewNodeInfo(m_sheetPlaceHolder, ioModule);
            }
            // The node key is the module key, and the visible text is the friendly display name.
            TreeNode moduleNode = _parent.AddTreeNode(GetIOModuleKeyName(ioModule), GetIOModuleDisplayName(ioModule), node, (int)nodeIconIdx, root);
            moduleNode.ToolTipText = GetToolTip("master module");

            // Automatically expand and select new modules
            if (expand)
            {
                // Only interactive additions pass expand=true. Tree rebuilds leave new modules
                // collapsed and unselected.
                moduleNode.Parent.Expand();
                _parent.tvSelectNode(GetIOModuleKeyName(ioModule));
            }
            return moduleNode;
        }

        private void TreeView_AddIOModule(TreeNode root, IOModule ioModule, IconIdx nodeIconIdx)
        {
            TreeView_AddIOModule(root, ioModule, nodeIconIdx, false);
        }


        /// <summary>
        /// Master nodes always allow adding sub-modules. Their sheet and icon are chosen by the
        /// concrete master class, and PlaceHolderContainer keeps the passed icon.
        /// </summary>
        private TreeNode TreeView_AddMaster(TreeNode root, Master master, IconIdx nodeIconIdx)
        {
            TreeViewNodeInfo node = new TreeViewNodeInfo() { Actions = TreeViewNodeInfo.Action.AddSubModules, ViewInfos = new ViewInfo { Data = master} };
            if (master is Model.ModbusMaster)
            {
                nodeIconIdx = IconIdx.Modbus;
                node.ViewInfos.PropertySheetTemplate = m_sheetModbusMaster;
            }
            else if (master is Model.QCommsMaster)
            {
                nodeIconIdx = IconIdx.Rtu;
                node.ViewInfos.PropertySheetTemplate = m_sheetQCommsMaster;
            }
            else if (master is Model.IPBMaster)
            {
                nodeIconIdx = IconIdx.Rtu;
                node.ViewInfos.PropertySheetTemplate = m_sheetIPBMaster;
            }
            else if (master is Model.PlaceHolderContainer)
            {
                node.ViewInfos.PropertySheetTemplate = m_extraIosOverview;
            }
            TreeNode masterNode = _parent.AddTreeNode(master.Name, GetTaskDisplayName(master.Name), node, (int)nodeIconIdx, root);
            masterNode.ToolTipText = GetToolTip(master.Name);

            // The child module nodes are added without expanding, and they inherit the icon chosen
            // for the master unless their own class overrides it.
            foreach (IOModule ioModule in master.IOModules)
            {
                TreeView_AddIOModule(masterNode, ioModule, nodeIconIdx);
            }
            return masterNode;
        }

        /// <summary>
        /// The node is keyed by the task's key string. Classes other than the two slave/server
        /// types get an empty ViewInfo and therefore no sheet.
        /// </summary>
        private TreeNode TreeView_AddBaseStationSlave(TreeNode parentNode, Model.Task slave)
        {
            string nodeKey = slave.GetKeyString();
            TreeViewNodeInfo node = new TreeViewNodeInfo();
            if (slave is Model.QCommsSlave)
            {
                node.ViewInfos.PropertySheetTemplate = m_sheetQCommsSlave;
                node.ViewInfos.Data = slave;
            }
            else if (slave is Model.QCommsServer)
            {
                node.ViewInfos.PropertySheetTemplate = m_sheetQCommsServer;
                node.ViewInfos.Data = slave;
            }
            TreeNode taskNode = _parent.AddTreeNode(nodeKey, GetTaskDisplayName(nodeKey), node, (int)IconIdx.Datran, parentNode);
            return taskNode;
        }

        /// <summary>
        /// Slave nodes have no context-menu action, so they can be neither extended nor removed
        /// from the tree.
        /// </summary>
        private TreeNode TreeView_AddSlave(TreeNode root, Slave slave, IconIdx nodeIconIdx)
        {
            TreeViewNodeInfo.Action action = TreeViewNodeInfo.Action.None;

            TreeViewNodeInfo node = new TreeViewNodeInfo() { Actions = action, ViewInfos = new ViewInfo() };
            if (slave is Model.ModbusSlave)
            {
                nodeIconIdx = IconIdx.Modbus;
                node.ViewInfos.PropertySheetTemplate = m_sheetModbusSlave;
                node.ViewInfos.Data = slave;
            }
            else if (slave is Model.QCommsSlave)
            {
                nodeIconIdx = IconIdx.Datran;
                node.ViewInfos.PropertySheetTemplate = m_sheetQCommsSlave;
                node.ViewInfos.Data = slave;
            }
            TreeNode slaveTaskNode = _parent.AddTreeNode(slave.Name, GetTaskDisplayName(slave.Name), node, (int)nodeIconIdx, root);
            return slaveTaskNode;
        }

        private TreeNode TreeView_AddServer(TreeNode root, Server server, IconIdx nodeIconIdx)
        {
            // QComms servers are fixed, while any other server node is marked removable through
            // the "Remove" menu entry.
            TreeViewNodeInfo.Action action = (server is Model.QCommsServer) ? TreeViewNodeInfo.Action.None : TreeViewNodeInfo.Action.CanBeDeleted;

            TreeViewNodeInfo node = new TreeViewNodeInfo() { Actions = action, ViewInfos = new ViewInfo() };

            if (server is Model.QCommsServer)
            {
                nodeIconIdx = IconIdx.Datran;
                node.ViewInfos.PropertySheetTemplate = m_sheetQCommsServer;
                node.ViewInfos.Data = server;
            }
            TreeNode serverTaskNode = _parent.AddTreeNode(server.Name, GetTaskDisplayName(server.Name), node, (int)nodeIconIdx, root);
            return serverTaskNode;
        }

        /// <summary>
        /// Client nodes allow adding sub-modules, so right-clicking a modbus client offers its
        /// supported module types.
        /// </summary>
        private TreeNode TreeView_AddClient(TreeNode root, Client client, IconIdx nodeIconIdx)
        {
            TreeViewNodeInfo node = new TreeViewNodeInfo() { Actions = TreeViewNodeInfo.Action.AddSubModules, ViewInfos = new ViewInfo { Data = client } };
            
            if (client is Model.ModbusClient)
            {
                nodeIconIdx = IconIdx.Modbus;
                node.ViewInfos.PropertySheetTemplate = m_sheetModbusClient;
            }
            TreeNode clientTaskNode = _parent.AddTreeNode(client.Name, GetTaskDisplayName(client.Name), node, (int)nodeIconIdx, root);
            // The tooltip key here is the constant "Master" rather than the client's name.
            clientTaskNode.ToolTipText = GetToolTip("Master");

            foreach (IOModule ioModule in client.IOModules)
            {
                TreeView_AddIOModule(clientTaskNode, ioModule, nodeIconIdx);
            }

            return clientTaskNode;
        }

        /// <summary>
        /// The checks run in the order Client, Server, Master, Slave, so a task of several of these
        /// types takes the first branch. Other task types add no node and return null.
        /// </summary>
        private TreeNode TreeView_AddTask(TreeNode root, Model.Task task, IconIdx nodeIconIdx)
        {
            if (task is Client)
            {
                return TreeView_AddClient(root, task as Client, nodeIconIdx);
            }
            else if (task is Server)
            {
                return TreeView_AddServer(root, task as Server, nodeIconIdx);
            }
            else if (task is Master)
            {
                return TreeView_AddMaster(root, task as Master, nodeIconIdx);
            }
            else if (task is Slave)
            {
                return TreeView_AddSlave(root, task as Slave, nodeIconIdx);
            }
            return null;
        }

        /// <summary>
        /// Only the first node with the module's key is relabelled. When none is found, nothing
        /// changes.
        /// </summary>
        private void TreeViewUpdateModuleName(IOModule taskOrModule, string newName)
        {
            string nodeKey = GetIOModuleKeyName(taskOrModule);
            // The search starts at the root, the parent of the tasks node, and descends into all
            // sub-nodes.
            TreeNode[] nodes = m_tasksNode.Parent.Nodes.Find(nodeKey, true);
            if (nodes.Length < 1)
            {
                return;
            }
            nodes[0].Text = GetIOModuleDisplayName(taskOrModule);
        }

        /// <summary>
        /// Returns null for a null node, for a node without TreeViewNodeInfo, and for data that is
        /// not an IOModule.
        /// </summary>
        private IOModule GetNodeModelObject(TreeNode node)
        {
            if (node == null)
            {
                return null;
            }
            TreeViewNodeInfo nodeInfo = node.Tag as TreeViewNodeInfo;
            if (nodeInfo == null)
            {
                return null;
            }
            return nodeInfo.ViewInfos.Data as IOModule;
        }

        /// <summary>
        /// Every blank page shares m_sheetBlank. Only the BlankPageInfo title and text differ
        /// between nodes.
        /// </summary>
        private TreeViewNodeInfo CreateBlankPageInfo(string title, string text)
        {
            return new TreeViewNodeInfo()
            { 
                ViewInfos = new ViewInfo() { PropertySheetTemplate = m_sheetBlank, Data = new BlankPageInfo() { Title = title, Text = text} } 
            };
        }

    }
}
