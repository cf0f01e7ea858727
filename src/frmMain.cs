/*
 * Hosts the main window that edits device configurations, offline or against a unit reached over
 * an FTDI serial port. Device handlers are registered by short name; one becomes the current
 * device through the Device Type menu, through probing on Connect, or at startup. The tree on the
 * left maps node names to sheets. Choosing a node shows either a property sheet in the grid or a
 * custom control laid over the grid, and the grid's SelectedObject records which one is current.
 * Reads from and writes to the device show a modal wait form, which device code closes through the
 * LoadComplete/SaveComplete and spinner methods.
 */
namespace Workbench
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Windows.Forms;
  using System.IO;
  using System.ComponentModel;

  using WorkshopPropertyGrid;
  using VisualHint.SmartPropertyGrid;
  using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;
  using VisualHint.SmartPropertyGrid.SpgSfpeAdapter.Data;

  using Comms;
  using Comms.Base;
  using Comms.GenericIdentity;
  using Comms.Helper;

  using VellaZa.Controls;

  using Workbench.Base;
  using Workbench.HandlerBase;
  using Workbench.Q04plus;
  using Workbench.Q04plus.GUI;

  using Workbench.Q48CDL;
  using Workbench.Q48MPM;
  using Workbench.XL4;
  using Workbench.QDR;
  using Workbench.RA2;
  using Workbench.RA2_V3;
  using Workbench.SAC;
  using Workbench.SACQ50;
  using Workbench.SmsLite;
  using Workbench.Q04plus;
  using Workbench.WirelessDataLogger;
  using Workbench.WirelessP2P;
  using Workbench.WirelessP2P_V3;
  using Workbench.WirelessP2P_Analog;
  using Microsoft.Win32;
  using System.Net.NetworkInformation;

  public class frmMain : Form
  {
    /// <summary>
    /// True when the machine's DNS domain matched the value checked in the constructor.
    /// </summary>
    public bool IsAdminInstance { get { return m_isAdminInstance; } }
    /// <summary>
    /// Maps each handler's DeviceShortName to its handler; AddDevice fills it and SelectDevice
    /// looks handlers up by key.
    /// </summary>
    private Hashtable _deviceHandlers = new Hashtable();
    /// <summary>
    /// Gives the order in which Connect probes the handlers. It uses the Hashtable key order,
    /// except that the Q04plus key is moved to position 0.
    /// </summary>
    private List<String> _deviceKeys = new List<String>();

    /// <summary>
    /// Maps tree node key names to their TreeNode so sheets can be found by name; InitTreeView
    /// clears it.
    /// </summary>
    private Hashtable _htTreeNodes = new Hashtable();
    /// <summary>
    /// The handler being edited or connected; SelectDevice and a successful probe replace it.
    /// </summary>
    private DeviceHandlerBase _curDevice;
    private GIDPacketHandler _gidPacketHandler;
    /// <summary>
    /// Non-null while a wait dialog is open; ReloadFromRTU, btnSaveRTU_Click and ShowSpinner check
    /// it so only one is shown at a time.
    /// </summary>
    private VellaZa.Controls.frmPleaseWait _frmPleaseWait;
    /// <summary>
    /// One-shot 1000 ms timer that closes the wait form after a load or save completes.
    /// </summary>
    private Timer _tmrDelay;
    /// <summary>
    /// Last folder used by the Open/Save dialogs; restored from and written back to the registry.
    /// </summary>
    private String _configFilePath = String.Empty;
    private String _firmwareFile = String.Empty;
    private const string REG_KEY = @"Software\VellaZa\Workbench";
    private const string REG_CONFIG = @"LastConfigFolder";
    private const string REG_FIRMWARE = @"LastFirmware";
    /// <summary>
    /// Position in _deviceKeys of the handler being probed during a per-handler device search.
    /// </summary>
    private int _deviceIndex;
    /// <summary>
    /// FTDI port names from the last Connect; every probe step reuses them.
    /// </summary>
    private String[] _ftdiPorts;
    private bool m_isAdminInstance = false;


    private bool m_allPortsInUse = true;

    private IContainer components;
    private TreeView tvCategories;
    private MenuStrip menuStrip;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem menuDeviceType;
    private LED ledOffline;
    private Label lblOffline;
    private Panel panelInstruction;
    private PictureBox pbIcon;
    private Label label1;
    private Label label2;
    private Button btnConnect;
    private ToolStripMenuItem menuOpen;
    private ToolStripMenuItem menuSave;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripMenuItem menuExit;
    private Label lblTitle;
    private ImageList ilTVIcons;
    private Button btnSaveRTU;
    private Button btnLoadRTU;
    private ToolStripMenuItem helpToolStripMenuItem;
    private ToolStripMenuItem menuAbout;
    private ToolStripMenuItem menuContents;
    private ToolStripSeparator toolStripMenuItem2;
    private global::WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
    private ContextMenuStrip treeViewContextMenuStrip;

    /// <summary>
    /// Construction order matters: the grid feels are registered and handlers added before the menu
    /// and probe order are built. The layout is centred once and the registry is read, and the Load
    /// event then selects the startup device.
    /// </summary>
    public frmMain()
    {
      InitializeComponent();

      // The comparison is exact against a lower-cased domain name, so the argument must itself be
      // lower case to ever match.
      m_isAdminInstance = NetwokDomainIs("vellaza.local");

      pgSettings.RegisterFeel("FeelIpAddress", new PropertyIpAddressFeel(pgSettings));
      pgSettings.RegisterFeel("FeelTimeSpan", new PropertyTimeSpanFeel(pgSettings));

      _gidPacketHandler = new GIDPacketHandler();
      pbIcon.Paint += new PaintEventHandler(pbIcon_Paint);

      _tmrDelay = new Timer();
      _tmrDelay.Tick += new EventHandler(_tmrDelay_Tick);

      // Each AddDevice adds a Device Type menu item and a handler entry. Two groups are registered
      // only when the Program check passes.
      AddDevice(new guiQ48CDL(this));
      AddDevice(new guiXL4(this));
      AddDevice(new Workbench.Q04plus.Q04plus(this));
      AddDevice(new guiQ48MPM(this));
      AddDevice(new guiQDR(this));
      if (Program.IsVellaZa())
      {
        AddDevice(new guiRA2(this));
        AddDevice(new guiRA2_V3(this));
      }
      AddDevice(new guiSAC(this));
      AddDevice(new guiSACQ50(this));

      if (Program.IsVellaZa())
      {
        AddDevice(new guiWDL(this));
        AddDevice(new guiWP2P(this));
        AddDevice(new guiWP2P_V3(this));
        AddDevice(new guiWP2P_Analog(this));
      }

      AddDevice(new guiSmsLite(this));

      // Hashtable key order is not insertion order, so after the move to index 0 the remaining
      // probe order follows the table's enumeration.
      foreach (String key in _deviceHandlers.Keys)
      {
        _deviceKeys.Add(key);
      }
      _deviceKeys.Remove(Workbench.Q04plus.Q04plus.StaticDeviceShortName);
      _deviceKeys.Insert(0, Workbench.Q04plus.Q04plus.StaticDeviceShortName);

      // Begins offline with the instruction panel shown; frmMain_Resize is then called directly to
      // centre the controls before the first real resize.
      MakeOffline(true);
      frmMain_Resize(null, EventArgs.Empty);

      ReadRegistry();

      {
        Version ver = new Version(Application.ProductVersion);
        this.Text = String.Format("VellaZa Workbench v{0}.{1}", ver.Major, ver.Minor);

        this.WindowState = FormWindowState.Maximized;

        Load += new EventHandler(frmMain_Load);
      }
    }

    /// <summary>
    /// At startup the Q04plus handler is always selected, then its default tree node is shown.
    /// </summary>
    void frmMain_Load(object sender, EventArgs e)
    {
      SelectDevice(Workbench.Q04plus.Q04plus.StaticDeviceShortName);
      tvSelectNode(_curDevice.GetDefaultTreeViewNodeName());
    }

    /// <summary>
    /// Intercepting here lets Ctrl+S and Ctrl+O work whichever control has focus; returning true
    /// marks the key as handled.
    /// </summary>
    protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData == (Keys.S | Keys.Control))
      {
        Save();
        return true;
      }

      if (keyData == (Keys.O | Keys.Control))
      {
        Open();
        return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// An unknown name leaves _curDevice null and skips Initialise and the title. tvSelectRootNode
    /// still needs tvCategories.TopNode to exist. Enabling the File menu here is what makes
    /// Open/Save reachable, since it starts disabled.
    /// </summary>
    private void SelectDevice(String name)
    {
      panelInstruction.Hide();
      _curDevice = (DeviceHandlerBase)_deviceHandlers[name];
      if (_curDevice != null)
      {
        _curDevice.Initialise();
        UpdateTitle(_curDevice.DeviceName);
      }

      UpdateMenuCheckFromDevice();
      tvSelectRootNode();
      fileToolStripMenuItem.Enabled = true;

    }

    /// <summary>
    /// The menu item's Name is the short name, so OnDeviceMenuClick can look the handler up;
    /// Hashtable.Add throws if two handlers share a short name.
    /// </summary>
    private void AddDevice(DeviceHandlerBase deviceHandler)
    {
      String deviceKey = deviceHandler.DeviceShortName;
      String menuName = deviceHandler.DeviceMenuName;

      ToolStripMenuItem item = new ToolStripMenuItem();
      item.Name = deviceKey;
      item.Text = menuName;
      item.Click += new EventHandler(OnDeviceMenuClick);
      menuDeviceType.DropDownItems.Add(item);

      _deviceHandlers.Add(deviceKey, deviceHandler);
    }


    private void pbIcon_Paint(object sender, PaintEventArgs e)
    {
      base.OnPaint(e);
      Rectangle rc = new Rectangle(0, 0, 32, 32);
      Graphics g = e.Graphics;
      g.DrawIconUnstretched(SystemIcons.Information, rc);
    }

    /// <summary>
    /// Centres the panel, the title and the pair of device buttons with a 15 px gap. With Width 836
    /// and both buttons 150 wide, load goes to (836-150-150-15)/2 = 260 and save to 260+150+15 =
    /// 425. A custom sheet is a separate control, so it must be given the grid's bounds again.
    /// </summary>
    private void frmMain_Resize(object sender, EventArgs e)
    {
      panelInstruction.Left = (this.Width - panelInstruction.Width) / 2;
      lblTitle.Left = (this.Width - lblTitle.Width) / 2;
      btnLoadRTU.Left = ((this.Width - btnLoadRTU.Width) - btnSaveRTU.Width - 15) / 2;
      btnSaveRTU.Left = btnLoadRTU.Right + 15;
      if (pgSettings.SelectedObject is CustomSheetBase)
      {
        //Forces a form resize
        CustomSheetBase sheet = pgSettings.SelectedObject as CustomSheetBase;
        sheet.Location = pgSettings.Location;
        sheet.Size = pgSettings.Size;
        sheet.Refresh();
      }
    }

    private void panelInstruction_MouseClick(object sender, MouseEventArgs e)
    {
      panelInstruction.Visible = false;
    }

    /// <summary>
    /// Draws a small cross from (Width-15,4) to (Width-8,11) as a close mark; a click anywhere on
    /// the panel or its labels hides it.
    /// </summary>
    private void panelInstruction_Paint(object sender, PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      g.DrawLine(Pens.Black, panelInstruction.Width - 8, 4, panelInstruction.Width - 15, 11);
      g.DrawLine(Pens.Black, panelInstruction.Width - 15, 4, panelInstruction.Width - 8, 11);
    }

    /// <summary>
    /// The LED's SuccessState doubles as the connection flag; ToggleLED and LightLED change only
    /// Illuminate, so they do not affect it.
    /// </summary>
    public Boolean IsOnline { get { return ledOffline.SuccessState; } }

    /// <summary>
    /// With fDisplayPanel true the view is reset as well: title hidden, current sheet closed and
    /// the grid cleared. With false, DoDisconnect keeps the current sheet visible. In both cases
    /// the device buttons are disabled and the device is disconnected.
    /// </summary>
    public void MakeOffline(Boolean fDisplayPanel)
    {
      panelInstruction.Visible = fDisplayPanel;

      //close pleasewait
      if (_frmPleaseWait != null)
        if (_frmPleaseWait.Visible)
        {
          _frmPleaseWait.Close();
          _frmPleaseWait = null;
        }
      menuDeviceType.Enabled = true;
      UpdateMenuCheckFromDevice();

      btnConnect.Text = "Connect";
      ledOffline.SuccessState = false;
      ledOffline.Illuminate = false;
      lblOffline.Text = "Offline";

      if (fDisplayPanel)
      {
        lblTitle.Visible = false;
        CloseCurrentSheet();
        pgSettings.SelectedObject = null;
        pgSettings.Visible = true;
      }
      btnLoadRTU.Enabled = false;
      btnSaveRTU.Enabled = false;

      if (_curDevice != null)
      {
        _curDevice.DisconnectFromDevice();
        UpdateTitle(_curDevice.DeviceName);
      }
    }


    public void ToggleLED()
    {
      ledOffline.Illuminate = !ledOffline.Illuminate;
    }
    public void LightLED()
    {
      ledOffline.Illuminate = true;
    }

    /// <summary>
    /// Needs _curDevice set and connected. The current sheet is kept only when the short name
    /// equals Q04plus.CDeviceShortName. The device type menu is locked until offline, and the end
    /// state triggers a read from the device.
    /// </summary>
    private void MakeOnline()
    {
      if (_curDevice.DeviceShortName != Workbench.Q04plus.Q04plus.CDeviceShortName)
      {
        CloseCurrentSheet();
      }

      panelInstruction.Visible = false;
      btnConnect.Text = "Disconnect";
      btnConnect.Enabled = true;

      //Disable device type selector when online
      menuDeviceType.Enabled = false;

      ledOffline.SuccessState = true;
      ledOffline.Illuminate = true;
      lblOffline.Text = "Online";
      _curDevice.Initialise();
      UpdateTitle(_curDevice.DeviceName);
      btnLoadRTU.Enabled = true;
      btnSaveRTU.Enabled = true;

      _curDevice.OnOnline();
      ReloadFromRTU();
    }

    /// <summary>
    /// Shows the sheet tagged on the top node without changing the tree selection or the device's
    /// SelectedSheet.
    /// </summary>
    public void tvSelectRootNode()
    {
      DisplaySheet(tvCategories.TopNode.Tag);
    }

    /// <summary>
    /// The tree context menu is detached on every device switch; the newly chosen handler can
    /// attach it again through EnableTreeViewContextMenu.
    /// </summary>
    private void OnDeviceMenuClick(Object sender, EventArgs e)
    {
      EnableTreeViewContextMenu(false);

      ToolStripMenuItem item = (ToolStripMenuItem)sender;
      SelectDevice(item.Name);
    }

    /// <summary>
    /// SelectedObject is set first so the sheet is recorded as current even if Initialise throws;
    /// the control is then added on top of the grid at the grid's bounds.
    /// </summary>
    private void AddCustomBaseSheet(CustomSheetBase csb)
    {
      pgSettings.SelectedObject = csb;
      try
      {
        csb.Location = pgSettings.Location;
        csb.Size = pgSettings.Size;
        csb.Initialise();
      }
      catch (Exception e)
      {
        int a = 0;
        a++;
        //swallow it
      }
      this.Controls.Add(csb);
    }

    /// <summary>
    /// AutoSize labels change width with their text, so the label is centred again after the text
    /// is set. When online with port 3, for example, the text ends " on COM3"; ports of 0 or less
    /// add nothing.
    /// </summary>
    private void UpdateTitle(String title)
    {

      if( _curDevice is Workbench.Q04plus.Q04plus)
      {
        lblTitle.Visible = false;
        return;
      }

      lblTitle.Visible = true;
      lblTitle.Text = "Configuring: " + title;
      if (IsOnline)
      {
        if (_curDevice != null)
        {
          int portNumber = _curDevice.GetConnectedPortNumber();
          if (portNumber > 0)
          {
            lblTitle.Text += String.Format(" on COM{0}", portNumber);
          }
        }
      }
      lblTitle.Left = (this.Width - lblTitle.Width) / 2;
    }

    /// <summary>
    /// Matches by menu text rather than item Name, so the item whose text equals the current
    /// DeviceMenuName is checked and all others unchecked.
    /// </summary>
    private void UpdateMenuCheckFromDevice()
    {
      foreach (ToolStripMenuItem item in menuDeviceType.DropDownItems)
      {
        item.Checked = false;
        if (_curDevice != null && item.Text == _curDevice.DeviceMenuName)
          item.Checked = true;
      }
    }

    private void menuContents_Click(object sender, EventArgs e)
    {
      // Opens the compiled help file in the application's startup folder.
      Help.ShowHelp(this.Parent, Application.StartupPath + "\\VellaZa Workbench.chm");
    }

    private void menuAbout_Click(object sender, EventArgs e)
    {
      frmAbout about = new frmAbout();
      about.ShowDialog();
    }

    /// <summary>
    /// Two checks run in order. First come Q04plus device-specific changes (calibration per the
    /// prompt); No cancels the close. Then come general configuration changes: Cancel aborts, Yes
    /// closes only if Save succeeds, and No falls through. The registry is written only when the
    /// method reaches its end.
    /// </summary>
    private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (!CanClose())
      {
        DialogResult ResultCancel;
        ResultCancel = MessageBox.Show("The device's calibration factors have been modified and not written to the RTU, " +
          "if you exit they will be lost; exit anyway?",
          "Question",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question);
        if (ResultCancel == DialogResult.No)
        {
          e.Cancel = true;
          return;
        }

      }

      if (_curDevice.IsModified())
      {
        DialogResult Result;
        Result = MessageBox.Show("The device's configuration has been changed, do you want to save it before closing the application?",
          "Question",
          MessageBoxButtons.YesNoCancel,
          MessageBoxIcon.Question);
        if (Result == DialogResult.Cancel)
        {
          e.Cancel = true;
          return;
        }

        if (Result == DialogResult.Yes)
        {
          //If we tried to save and got declined then do not exit.
          bool success = Save();
          e.Cancel = !success;
          return;
        }
      }

      WriteRegistry();
    }

    /// <summary>
    /// Only Q04plus handlers have device-specific changes to check; every other device may close
    /// here.
    /// </summary>
    private Boolean CanClose()
    {
      Workbench.Q04plus.Q04plus q04plus = _curDevice as Workbench.Q04plus.Q04plus;
      if (q04plus == null)
      {
        // No question, already Ok to close.
        return true;
      }

      // No last minute pending changes, ok to close.
      //
      return !q04plus.IsDeviceSpecificModified();
    }

    private void menuExit_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// An existing file at the path is deleted before the IniFile is created, so SaveToDisk does
    /// not write over older entries; the result is always true.
    /// </summary>
    Boolean Save(DeviceHandlerBase device, String path)
    {
      if (File.Exists(path))
        File.Delete(path);


      IniFile file = new IniFile(path);
      device.SaveToDisk(file);
      return true;
    }

    /// <summary>
    /// Gives the dialog file extension: "json" for Q04plus and the short name for every other
    /// device, so short name X gives *.X.
    /// </summary>
    private String GetStandardFileExtension(DeviceHandlerBase device)
    {
      if (device is Workbench.Q04plus.Q04plus)
        return "json";


      return device.DeviceShortName;
    }

    /// <summary>
    /// Returns false when no device is selected or the dialog is cancelled. The chosen folder is
    /// remembered before writing. Q04plus saves through its own method and the others through the
    /// INI path.
    /// </summary>
    Boolean Save()
    {
      if (_curDevice == null)
        return false;

      SaveFileDialog fileDialog = new SaveFileDialog();
      // For short name X this yields "X Config Files (*.X)|*.X"; for Q04plus the pattern is
      // *.json.
      fileDialog.Filter = String.Format("{0} Config Files (*.{1})|*.{1}", _curDevice.DeviceShortName, GetStandardFileExtension(_curDevice));
      fileDialog.Title = "Save Configuration File";
      fileDialog.OverwritePrompt = true;

      if (_configFilePath != String.Empty)
        fileDialog.InitialDirectory = _configFilePath;

      bool result = (fileDialog.ShowDialog() == DialogResult.OK);
      if (!result)
        return false;

      _configFilePath = Path.GetDirectoryName(fileDialog.FileName);

      if (_curDevice is Workbench.Q04plus.Q04plus)
      {
        return Save_Q04Plus(fileDialog.FileName);
      }

      return Save(_curDevice, fileDialog.FileName);
    }

    /// <summary>
    /// Errors from the Q04plus save are shown in a message box and turned into false, which keeps
    /// the window open when called from closing.
    /// </summary>
    private Boolean Save_Q04Plus(String filename)
    {
      try
      {
        Workbench.Q04plus.Q04plus device = _curDevice as Workbench.Q04plus.Q04plus;
        bool result = device.Save(filename);
        return result;
      }
      catch (Exception e)
      {
        MessageBox.Show("Could not save configuration.\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      return false;
    }

    private void menuSave_Click(object sender, EventArgs e)
    {
      Save();
    }

    /// <summary>
    /// Loads a file into the current handler. Q04plus reads its own format and maps each failure
    /// type to a message, while other devices read an INI file. It returns true once a file was
    /// chosen, even when a caught load error was reported, and then refreshes the grid and shows
    /// the default node.
    /// </summary>
    Boolean Open()
    {
      if (_curDevice == null)
        return false;

      String deviceKey = _curDevice.DeviceShortName;


      OpenFileDialog fileDialog = new OpenFileDialog();
      fileDialog.Filter = String.Format("{0} Config Files (*.{1})|*.{1}",
                                        _curDevice.DeviceShortName,
                                        GetStandardFileExtension(_curDevice)
                                        );
      fileDialog.Title = "Select a " + deviceKey + " Configuration File";
      fileDialog.Multiselect = false;
      fileDialog.CheckFileExists = true;

      if (_configFilePath != String.Empty)
        fileDialog.InitialDirectory = _configFilePath;

      bool result = (fileDialog.ShowDialog() == DialogResult.OK);
      if (!result)
        return false;

      _configFilePath = Path.GetDirectoryName(fileDialog.FileName);

      if (_curDevice is Workbench.Q04plus.Q04plus)
      {
        Workbench.Q04plus.Q04plus device = _curDevice as Workbench.Q04plus.Q04plus;

        try
        {
          device.LoadConfiguration(fileDialog.FileName);
        }
        catch (UnsupportedNewerVersionException e)
        {
          // {0:0.00} shows the version to two decimals, so 2.5 appears as 2.50.
          ExceptionMessageBox(String.Format("This configuration version ({0:0.00}) is more recent than what this Workbench version can handle.\n" +
                                            "Please upgrade Workbench to work with this RTU.", e.FoundVersion), fileDialog.FileName);
        }
        catch (UnsupportedOldVersionException e)
        {
          ExceptionMessageBox(String.Format("This old configuration version ({0:0.00}) is not supported anymore.\n" +
                                            "You need to upgrade the RTU firmware.", e.FoundVersion), fileDialog.FileName);
        }
        catch (WrongDeviceException e)
        {
          ExceptionMessageBox(String.Format("Unsupported RTU type ({0}).\n" +
                                            "We currently only support {1} RTU type.", e.FoundDeviceType, e.SupportedDeviceType), fileDialog.FileName);
        }
        catch (SerializationException e)
        {
          ExceptionMessageBox(String.Format("An unknown error occurred while loading the configuration ({0})", e.Message), fileDialog.FileName);
        }
        catch (Exception ex)
        {
          ExceptionMessageBox(String.Format("An unknown error occurred while loading the configuration ({0})", ex.Message), fileDialog.FileName);
        }
      }
      else
      {
        IniFile file = new IniFile(fileDialog.FileName);
        _curDevice.LoadFromDisk(file);
      }

      pgSettings.Refresh();
      tvSelectNode(_curDevice.GetDefaultTreeViewNodeName());

      return true;
    }

    private void ExceptionMessageBox(string message, String configurationFilename)
    {
      MessageBox.Show(message,
                      "Error",
                      MessageBoxButtons.OK,
                      MessageBoxIcon.Error);
    }

    private void menuLoad_Click(object sender, EventArgs e)
    {
      Open();
    }

    /// <summary>
    /// The same button connects or disconnects depending on the LED-backed online state.
    /// </summary>
    private void btnConnect_Click(object sender, EventArgs e)
    {
      if (IsOnline)
      {
        DoDisconnect();
        return;
      }

      DoConnect();
    }

    /// <summary>
    /// The button is disabled during the search and is re-enabled by MakeOnline or by the final
    /// failure path in deviceHandler_DeviceFound. A null port list ends the search at once.
    /// </summary>
    private void DoConnect()
    {
      btnConnect.Enabled = false;
      btnConnect.Text = "Searching";
      panelInstruction.Visible = false;
      _deviceIndex = 0;

      _ftdiPorts = FTDIHelper.GetFTDIPorts();
      if (_ftdiPorts == null)
      {
        MessageBox.Show("No COM ports have been found in the system.\n" +
          "Please check that the device is powered and connected to the USB port",
          "No devices have been detected",
          MessageBoxButtons.OK,
          MessageBoxIcon.Warning);

        panelInstruction.Visible = true;
        btnConnect.Text = "Connect";
        btnConnect.Enabled = true;
        return;
      }

      // Subscribed for one search only; the callback removes itself before doing anything else.
      _gidPacketHandler.DeviceFound += new Comms.Base.DeviceFoundDelegate(_gidPacketHandler_DeviceFound);
      _gidPacketHandler.FindDevice(_ftdiPorts);
    }

    /// <summary>
    /// First tries the generic identity result: the ProductId is compared with each handler in
    /// _deviceKeys order, and the first match connects. A failed identify, or one with no matching
    /// handler, falls back to probing each handler in turn from _deviceIndex 0.
    /// </summary>
    void _gidPacketHandler_DeviceFound(Boolean found, String port)
    {

      // Removing a new delegate instance works because delegates with the same target and method
      // compare equal.
      _gidPacketHandler.DeviceFound -= new Comms.Base.DeviceFoundDelegate(_gidPacketHandler_DeviceFound);
      if (found)
      {
        for (int i = 0; i < _deviceHandlers.Count; ++i)
        {
          DeviceHandlerBase deviceHandler = (DeviceHandlerBase)_deviceHandlers[_deviceKeys[i]];
          if (_gidPacketHandler.ProductId == deviceHandler.ProductId)
          {
            _curDevice = deviceHandler;
            _curDevice.ConnectToDevice(port);
            MakeOnline();
            return;
          }
        }
      }

      DeviceHandlerBase devHandler = (DeviceHandlerBase)_deviceHandlers[_deviceKeys[_deviceIndex]];
      devHandler.DeviceFound += new Workbench.Base.DeviceFoundDelegate(deviceHandler_DeviceFound);
      devHandler.FindDevice(_ftdiPorts);
    }
    /// <summary>
    /// Open sheets are told the connection ended before the offline state is applied;
    /// MakeOffline(false) keeps the current sheet on screen.
    /// </summary>
    private void DoDisconnect()
    {
      if (pgSettings.SelectedObject is CustomSheetBase)
      {
        (pgSettings.SelectedObject as CustomSheetBase).ConnectionTerminated();
      }
      if (pgSettings.SelectedObject is PropertySheetBase)
      {
        (pgSettings.SelectedObject as PropertySheetBase).ConnectionTerminated();
      }
      MakeOffline(false);
    }
    /// <summary>
    /// Each probe reports here. On success that handler becomes current and goes online. On failure
    /// the index advances and the next handler probes the same ports, until every key has been
    /// tried and a message chooses between ports in use and no device.
    /// </summary>
    private void deviceHandler_DeviceFound(Boolean found, String port)
    {
      DeviceHandlerBase deviceHandler = (DeviceHandlerBase)_deviceHandlers[_deviceKeys[_deviceIndex]];
      deviceHandler.DeviceFound -= new Workbench.Base.DeviceFoundDelegate(deviceHandler_DeviceFound);

      if (found)
      {
        _curDevice = deviceHandler;
        _curDevice.ConnectToDevice(port);
        MakeOnline();
        return;
      }

      _deviceIndex++;
      if (_deviceIndex < _deviceKeys.Count)
      {
        deviceHandler = (DeviceHandlerBase)_deviceHandlers[_deviceKeys[_deviceIndex]];
        deviceHandler.DeviceFound += new Workbench.Base.DeviceFoundDelegate(deviceHandler_DeviceFound);
        deviceHandler.FindDevice(_ftdiPorts);
        return;
      }

      String text = "";
      if (_gidPacketHandler.AllPortsInUse)
      {
        string portNumbers = String.Join("\n", _ftdiPorts);
        text = "It looks like the COM ports are is use by other processes.\n"
          + "please check that no other instances of Workbench are running and" +
          " connected to the RTU or other applications and/or services are using the" +
          " following COM port(s):\n\n" + portNumbers + "\n";
      }
      else
      {
        text = "Please check that the device is powered and connected to the USB port";
      }
      MessageBox.Show(text, "No devices could be detected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      btnConnect.Text = "Connect";
      btnConnect.Enabled = true;

      // The instruction panel comes back only if no device had been selected before the search.
      if (_curDevice == null)
      {
        panelInstruction.Visible = true;
      }
    }

    #region TreeView functions
    /// <summary>
    /// BeginUpdate here must be paired with EndInitTreeView's EndUpdate, or the tree stops
    /// repainting.
    /// </summary>
    public void InitTreeView()
    {
      //initializes the display tree view
      tvCategories.BeginUpdate();
      tvCategories.Nodes.Clear();
      _htTreeNodes.Clear();
    }

    public void EndInitTreeView()
    {
      tvCategories.ExpandAll();
      tvCategories.EndUpdate();
    }

    /// <summary>
    /// Tree images by use, as indexes into the tree's image list.
    /// </summary>
    public enum GuiImages
    {
      /// <summary>
      /// Each value matches a key name set on ilTVIcons in InitializeComponent: 0 folder.png, 3
      /// cog.png, 13 printer.png, 14 chip.png, 27 wireless.png.
      /// </summary>
      Svr = 0,
      Tools = 3,
      Print = 13,
      Book3 = 14,
      Signals = 27
    }

    public TreeNode AddTreeNode(String Name, Object PropsSheet, int ImageIdx)
    {
      return AddTreeNode(Name, PropsSheet, ImageIdx, null);
    }

    public TreeNode AddTreeNode(String Name, Object PropsSheet, int ImageIdx, TreeNode ParentNode)
    {
      return AddTreeNode(0, Name, PropsSheet, ImageIdx, ParentNode);
    }

    /// <summary>
    /// Forwards with nodeName as both key and display text.
    /// </summary>
    public TreeNode AddTreeNode(int id, String nodeName, Object PropsSheet, int ImageIdx, TreeNode ParentNode)
    {
      return AddTreeNode(nodeName, nodeName, PropsSheet, ImageIdx, ParentNode);
    }

    /// <summary>
    /// The key goes both into the lookup table and into the node's Name, which tvSelectNode later
    /// passes to the device as SelectedSheet. A repeated key replaces the table entry while both
    /// nodes stay in the tree.
    /// </summary>
    public TreeNode AddTreeNode(String keyName, String displayName, Object PropsSheet, int ImageIdx, TreeNode ParentNode)
    {
      TreeNode node = new TreeNode(displayName);
      _htTreeNodes[keyName] = node;
      node.Tag = PropsSheet;
      node.ImageIndex = ImageIdx;
      node.SelectedImageIndex = ImageIdx;
      node.Name = keyName;
      if (ParentNode != null)
      {
        ParentNode.Nodes.Add(node);
      }
      else
      {
        tvCategories.Nodes.Add(node);
      }

      return node;
    }

    /// <summary>
    /// Names not in the table fall back to showing the root node's sheet.
    /// </summary>
    public void tvSelectNode(String nodeName)
    {
      TreeNode node = GetTreeNode(nodeName);
      if (node == null)
      {
        tvSelectRootNode();
        return;
      }
      tvSelectNode(node, false);
    }

    private TreeNode GetTreeNode(String Name)
    {
      if (_htTreeNodes.ContainsKey(Name))
        return (TreeNode)_htTreeNodes[Name];
      return null;
    }

    /// <summary>
    /// Rebuilds a node's children in the order of sortedChildren, matching each child's
    /// TreeViewNodeInfo data by reference. Only matched children are added back, and a child
    /// matching two items is added twice.
    /// </summary>
    public void tvSortChildNodes(String nodeName, List<Object> sortedChildren)
    {
      TreeNode node = GetTreeNode(nodeName);
      if (node == null)
        return;

      List<TreeNode> sortedNodes = new List<TreeNode>();

      foreach (Object item in sortedChildren)
      {
        foreach (Object x in node.Nodes)
        {
          TreeNode n = x as TreeNode;
          TreeViewNodeInfo tvni = n.Tag as TreeViewNodeInfo;

          if (tvni != null && tvni.ViewInfos.Data == item)
          {
            sortedNodes.Add(n);
          }
        }
      }

      node.Nodes.Clear(); // This destroys the sub nodes
      foreach (TreeNode item in sortedNodes)
      {
        node.Nodes.Add(item);
      }
    }

    /// <summary>
    /// The device learns the selected node name before the sheet is shown. A right click shows the
    /// context menu only if the device supports one and a strip is currently attached.
    /// </summary>
    private void tvSelectNode(TreeNode node, Boolean rightClicked)
    {
      tvCategories.SelectedNode = node;

      _curDevice.SelectedSheet = node.Name;

      if (rightClicked)
      {
        if (_curDevice.SupportsTreeViewContextMenu())
        {
          if (tvCategories.ContextMenuStrip != null)
          {
            _curDevice.SetupContextMenu(node);
            tvCategories.ContextMenuStrip.Visible = true;
          }
        }
      }

      DisplaySheet(node.Tag);
    }

    private void tvCategories_NodeMouseClick(Object sender, TreeNodeMouseClickEventArgs e)
    {
      tvSelectNode(e.Node, e.Button == MouseButtons.Right);
    }

    /// <summary>
    /// Selects the node by key and shows its sheet, ignoring unknown names; unlike tvSelectNode it
    /// does not update the device's SelectedSheet.
    /// </summary>
    public void DisplaySheet(String Name)
    {
      if (!_htTreeNodes.ContainsKey(Name))
        return;
      TreeNode node = _htTreeNodes[Name] as TreeNode;
      tvCategories.SelectedNode = node;
      DisplaySheet(node.Tag);
    }

    /// <summary>
    /// Picks one of three displays. A custom control sheet covers a hidden grid. A node info with a
    /// template shows that template for its Data and starts its Task if any. Any other object is
    /// edited directly in the visible grid. Each path closes the previous sheet first.
    /// </summary>
    private void DisplaySheet(object newSheet)
    {
      if (newSheet is CustomSheetBase)
      {
        CloseCurrentSheet();
        AddCustomBaseSheet(newSheet as CustomSheetBase);
        pgSettings.Visible = false;
        if (pgSettings.SelectedObject != null)
          (pgSettings.SelectedObject as CustomSheetBase).SheetSelected();
      }
      else if (newSheet is TreeViewNodeInfo)
      {
        // With no template set, the previous sheet is closed and no new one is added.
        TreeViewNodeInfo tvni = newSheet as TreeViewNodeInfo; ;

        CloseCurrentSheet();
        if (tvni.ViewInfos.PropertySheetTemplate != null)
        {
          AddCustomBaseSheet(tvni.ViewInfos.PropertySheetTemplate as CustomSheetBase);
          pgSettings.Visible = false;
          if (pgSettings.SelectedObject != null)
            (pgSettings.SelectedObject as CustomSheetBase).SheetSelected(tvni.ViewInfos.Data);

          if (tvni.ViewInfos.Task != null)
            tvni.ViewInfos.Task.Start();
        }
      }
      else
      {
        CloseCurrentSheet();
        pgSettings.Visible = true;
        pgSettings.SelectedObject = newSheet;
        if (newSheet is PropertySheetBase)
          (newSheet as PropertySheetBase).SheetSelected();
      }
    }

    //Used for displaying new Factory sheets
    private void DisplaySheet(object newSheet, object data)
    {
      // Expects newSheet to be a CustomSheetBase; it is shown with the given data in place of the
      // grid.
      CloseCurrentSheet();
      AddCustomBaseSheet(newSheet as CustomSheetBase);
      pgSettings.Visible = false;
      (pgSettings.SelectedObject as CustomSheetBase).SheetSelected(data);
    }

    /// <summary>
    /// Notifies the device before the sheet; a custom control is also removed from the form.
    /// SelectedObject is left unchanged, so callers set it afterwards.
    /// </summary>
    private void CloseCurrentSheet()
    {
      if (_curDevice != null)
      {
        _curDevice.OnViewChanging();
      }

      if (pgSettings.SelectedObject is CustomSheetBase)
      {
        (pgSettings.SelectedObject as CustomSheetBase).SheetDeselected();
        this.Controls.Remove((CustomSheetBase)pgSettings.SelectedObject);
      }
      if (pgSettings.SelectedObject is PropertySheetBase)
      {
        (pgSettings.SelectedObject as PropertySheetBase).SheetDeselected();
      }
    }

    /// <summary>
    /// Passing false detaches the strip, which tvSelectNode then treats as no context menu.
    /// </summary>
    public void EnableTreeViewContextMenu(bool enable)
    {
      tvCategories.ContextMenuStrip = enable ? treeViewContextMenuStrip : null;
    }

    public ContextMenuStrip GetTreeViewContextMenu()
    {
      return treeViewContextMenuStrip;
    }

    public WorkshopPropertyGrid PropertyGrid { get { return pgSettings; } }

    #endregion

    #region Load/Save functions

    /// <summary>
    /// The button stays disabled until LoadComplete or LoadComplete(bool) calls EnableLoadButton.
    /// </summary>
    private void btnLoadRTU_Click(object sender, EventArgs e)
    {
      btnLoadRTU.Enabled = false;
      ReloadFromRTU();
    }

    /// <summary>
    /// Q04plus reads without a wait form. For other devices the read is started and a modal wait
    /// form then blocks here until a completion callback closes it. A second call while a form is
    /// open does nothing.
    /// </summary>
    public void ReloadFromRTU()
    {
      if (_curDevice is Workbench.Q04plus.Q04plus)
      {
        _curDevice.LoadFromDevice();
        return;
      }

      if (_frmPleaseWait != null)
        return;

      _curDevice.LoadFromDevice();
      try
      {
        _frmPleaseWait = new frmPleaseWait();
        _frmPleaseWait.SetLoading(true);
        using (_frmPleaseWait)
          _frmPleaseWait.ShowDialog();
      }
      catch (Exception exc)
      {
        //we've lost the connection to the device but _isOnline is still true and we're still in the course of... loading (?)
        // so just swallow the exception for now (it will disconnect when queried)
      }
    }

    /// <summary>
    /// Starts the 1000 ms timer, so the wait form closes about one second later; the root sheet is
    /// shown and the load button re-enabled at once.
    /// </summary>
    public void LoadComplete()
    {
      _tmrDelay.Interval = 1000;
      _tmrDelay.Start();
      tvSelectRootNode();
      EnableLoadButton();
    }

    private void btnSaveRTU_Click(object sender, EventArgs e)
    {
      if (_curDevice is Workbench.Q04plus.Q04plus)
      {
        SaveToDevice();
        return;
      }

      if (_frmPleaseWait != null)
        return;

      // Writing starts first. The modal wait form then stays open until SaveComplete's timer tick
      // closes it. A write that failed re-enables the button, and then no wait form is shown.
      SaveToDevice();
      if (btnSaveRTU.Enabled)
        return;
      _frmPleaseWait = new frmPleaseWait();
      _frmPleaseWait.SetLoading(false);
      using (_frmPleaseWait)
        _frmPleaseWait.ShowDialog();
    }

    /// <summary>
    /// The save button is disabled before the write. An exception re-enables it, which
    /// btnSaveRTU_Click uses to skip the wait form, and shows its message when that has text.
    /// </summary>
    private void SaveToDevice()
    {
      try
      {
        btnSaveRTU.Enabled = false;
        _curDevice.SaveToDevice();
      }
      catch (Exception exc)
      {
        btnSaveRTU.Enabled = true;
        if (exc.Message != String.Empty)
          MessageBox.Show(exc.Message, "Error",
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Like LoadComplete: the wait form closes one second later through the timer tick.
    /// </summary>
    public void SaveComplete()
    {
      _tmrDelay.Interval = 1000;
      _tmrDelay.Start();
      EnableSaveButton();
    }

    //Fires 1 second after a load or save app complete
    private void _tmrDelay_Tick(Object sender, EventArgs e)
    {
      _tmrDelay.Stop();
      if (_frmPleaseWait != null)
      {
        _frmPleaseWait.Close();
        _frmPleaseWait = null;
      }

      pgSettings.Refresh();
    }
    #endregion

    #region Spinner functions

    /// <summary>
    /// Blocks modally until HideSpinner or a timer tick closes the form; it is ignored while
    /// another wait form is open.
    /// </summary>
    public void ShowSpinner(String text)
    {
      if (_frmPleaseWait != null)
        return;

      try
      {
        _frmPleaseWait = new frmPleaseWait();
        _frmPleaseWait.SetTitle(text);
        using (_frmPleaseWait)
          _frmPleaseWait.ShowDialog();
      }
      catch (Exception exc)
      {
        //we've lost the connection to the device but _isOnline is still true and we're still in the course of... loading (?)
        // so just swallow the exception for now (it will disconnect when queried
      }
    }

    /// <summary>
    /// Changes the title of the open wait form and has no effect when none is open.
    /// </summary>
    public void UpdateSpinner(String text)
    {
      if (_frmPleaseWait == null)
        return;

      _frmPleaseWait.SetTitle(text);
    }

    public void HideSpinner()
    {
      if (_frmPleaseWait != null)
      {
        _frmPleaseWait.Close();
        _frmPleaseWait = null;
      }
    }

    public void EnableSaveButton()
    {
      btnSaveRTU.Enabled = true;
    }

    public void EnableLoadButton()
    {
      btnLoadRTU.Enabled = true;
    }

    //This one is called when we dont need to wait for the timer to expire.
    public void SaveComplete(Boolean noDelayWeHaveWaitedLongEnoughForThisVeryLargeConfigurationFileToBeWrittenToTheRtu)
    {
      HideSpinner();
      EnableSaveButton();
    }

    //This one is called when we dont need to wait for the timer to expire.
    public void LoadComplete(bool noDelayWeHaveWaitedLongEnoughForThisVeryLargeConfigurationFileToBeReadFromTheRtu)
    {
      HideSpinner();
      EnableLoadButton();

      pgSettings.Refresh();
    }
    #endregion

    public void ForceGridRefresh()
    {
      pgSettings.Refresh();
    }

    #region Registry Save/Load

    /// <summary>
    /// Lower-cases the machine's DNS domain and compares it exactly with the argument.
    /// </summary>
    private bool NetwokDomainIs(string value)
    {
      return IPGlobalProperties.GetIPGlobalProperties().DomainName.ToLower() == value;
    }

    /// <summary>
    /// Restores the last config folder and firmware path from the current user's key, which
    /// CreateSubKey opens or creates. Any exception is ignored and leaves the defaults.
    /// </summary>
    private void ReadRegistry()
    {
      try
      {
        RegistryKey rkUser = RegistryKey.OpenRemoteBaseKey(RegistryHive.CurrentUser, "");
        RegistryKey rkSoftware = rkUser.CreateSubKey(REG_KEY);

        //Retrieve the Data from the Registry
        Object result = rkSoftware.GetValue(REG_CONFIG);
        if (result != null)
          _configFilePath = result.ToString();

        result = rkSoftware.GetValue(REG_FIRMWARE);
        if (result != null)
          _firmwareFile = result.ToString();

      }
      catch (Exception e)
      {
      }
    }

    /// <summary>
    /// Stores both paths under the same key when the window closes; any exception is ignored.
    /// </summary>
    private void WriteRegistry()
    {
      try
      {
        RegistryKey rkUser = RegistryKey.OpenRemoteBaseKey(RegistryHive.CurrentUser, "");
        RegistryKey rkSoftware = rkUser.CreateSubKey(REG_KEY);
        rkSoftware.SetValue(REG_CONFIG, _configFilePath);
        rkSoftware.SetValue(REG_FIRMWARE, _firmwareFile);
      }
      catch (Exception e)
      {
      }

    }

    /// <summary>
    /// Stored in the registry on close and restored at startup by ReadRegistry.
    /// </summary>
    public String LastFirmware
    {
      get { return _firmwareFile; }
      set { _firmwareFile = value; }
    }

    #endregion

    private void testToolStripMenuItem_Click(object sender, EventArgs e)
    {
      TreeNode node = GetTreeNode("modbus master");
      if (node != null)
      {
        String nodeName = node.Name;
      }
    }

    #region Windows Form Designer generated code

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The grid is anchored on all sides, so it grows with the window and frmMain_Resize copies its
    /// bounds to a custom sheet. The File menu starts disabled until a device is selected, and both
    /// device buttons use images from the tree image list.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMain));
      tvCategories = new TreeView();
      treeViewContextMenuStrip = new ContextMenuStrip(components);
      ilTVIcons = new ImageList(components);
      menuStrip = new MenuStrip();
      fileToolStripMenuItem = new ToolStripMenuItem();
      menuOpen = new ToolStripMenuItem();
      menuSave = new ToolStripMenuItem();
      toolStripMenuItem1 = new ToolStripSeparator();
      menuExit = new ToolStripMenuItem();
      menuDeviceType = new ToolStripMenuItem();
      helpToolStripMenuItem = new ToolStripMenuItem();
      menuContents = new ToolStripMenuItem();
      toolStripMenuItem2 = new ToolStripSeparator();
      menuAbout = new ToolStripMenuItem();
      lblOffline = new Label();
      panelInstruction = new Panel();
      label2 = new Label();
      pbIcon = new PictureBox();
      label1 = new Label();
      btnConnect = new Button();
      lblTitle = new Label();
      btnSaveRTU = new Button();
      btnLoadRTU = new Button();
      pgSettings = new global::WorkshopPropertyGrid.WorkshopPropertyGrid();
      ledOffline = new LED();
      menuStrip.SuspendLayout();
      panelInstruction.SuspendLayout();
      ((ISupportInitialize)pbIcon).BeginInit();
      ((ISupportInitialize)pgSettings).BeginInit();
      this.SuspendLayout();
      // 
      // tvCategories
      // 
      tvCategories.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
      tvCategories.ContextMenuStrip = treeViewContextMenuStrip;
      tvCategories.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      tvCategories.ImageIndex = 0;
      tvCategories.ImageList = ilTVIcons;
      tvCategories.Location = new Point(20, 73);
      tvCategories.Name = "tvCategories";
      tvCategories.SelectedImageIndex = 0;
      tvCategories.ShowNodeToolTips = true;
      tvCategories.ShowRootLines = false;
      tvCategories.Size = new Size(230, 453);
      tvCategories.TabIndex = 6;
      tvCategories.NodeMouseClick += new TreeNodeMouseClickEventHandler(tvCategories_NodeMouseClick);
      // 
      // treeViewContextMenuStrip
      // 
      treeViewContextMenuStrip.Name = "treeViewContextMenuStrip";
      treeViewContextMenuStrip.Size = new Size(61, 4);
      // 
      // ilTVIcons
      // 
      ilTVIcons.ImageStream = ((ImageListStreamer)(resources.GetObject("ilTVIcons.ImageStream")));
      // No image stream is shipped: the 33 tree images are blank placeholders, named below.
      for (int i = ilTVIcons.Images.Count; i < 33; i++)
        ilTVIcons.Images.Add(new Bitmap(16, 16));
      ilTVIcons.TransparentColor = Color.Transparent;
      ilTVIcons.Images.SetKeyName(0, "folder.png");
      ilTVIcons.Images.SetKeyName(1, "application.png");
      ilTVIcons.Images.SetKeyName(2, "application_cascade.png");
      ilTVIcons.Images.SetKeyName(3, "cog.png");
      ilTVIcons.Images.SetKeyName(4, "world_link.png");
      ilTVIcons.Images.SetKeyName(5, "flag_red.png");
      ilTVIcons.Images.SetKeyName(6, "analog.png");
      ilTVIcons.Images.SetKeyName(7, "digital.png");
      ilTVIcons.Images.SetKeyName(8, "disk.png");
      ilTVIcons.Images.SetKeyName(9, "downloadRTU.png");
      ilTVIcons.Images.SetKeyName(10, "uploadRTU.png");
      ilTVIcons.Images.SetKeyName(11, "cancel.png");
      ilTVIcons.Images.SetKeyName(12, "page_white.png");
      ilTVIcons.Images.SetKeyName(13, "printer.png");
      ilTVIcons.Images.SetKeyName(14, "chip.png");
      ilTVIcons.Images.SetKeyName(15, "battery-half-icon.png");
      ilTVIcons.Images.SetKeyName(16, "database-gear-icon.png");
      ilTVIcons.Images.SetKeyName(17, "script.png");
      ilTVIcons.Images.SetKeyName(18, "Search-icon.png");
      ilTVIcons.Images.SetKeyName(19, "serial.png");
      ilTVIcons.Images.SetKeyName(20, "led.png");
      ilTVIcons.Images.SetKeyName(21, "tick.png");
      ilTVIcons.Images.SetKeyName(22, "analogdb.png");
      ilTVIcons.Images.SetKeyName(23, "extras.png");
      ilTVIcons.Images.SetKeyName(24, "network-ethernet.png");
      ilTVIcons.Images.SetKeyName(25, "link_edit.png");
      ilTVIcons.Images.SetKeyName(26, "user.png");
      ilTVIcons.Images.SetKeyName(27, "wireless.png");
      ilTVIcons.Images.SetKeyName(28, "sms.png");
      ilTVIcons.Images.SetKeyName(29, "datran.png");
      ilTVIcons.Images.SetKeyName(30, "rtu.png");
      ilTVIcons.Images.SetKeyName(31, "modbus.png");
      ilTVIcons.Images.SetKeyName(32, "vellaza.png");
      // 
      // menuStrip
      // 
      menuStrip.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, menuDeviceType, helpToolStripMenuItem });
      menuStrip.Location = new Point(0, 0);
      menuStrip.Name = "menuStrip";
      menuStrip.Size = new Size(836, 24);
      menuStrip.TabIndex = 12;
      menuStrip.Text = "menuStrip1";
      // 
      // fileToolStripMenuItem
      // 
      fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { menuOpen, menuSave, toolStripMenuItem1, menuExit });
      fileToolStripMenuItem.Enabled = false;
      fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      fileToolStripMenuItem.Size = new Size(37, 20);
      fileToolStripMenuItem.Text = "&File";
      // 
      // menuOpen
      // 
      menuOpen.Name = "menuOpen";
      menuOpen.Size = new Size(112, 22);
      menuOpen.Text = "&Open...";
      menuOpen.Click += new EventHandler(menuLoad_Click);
      // 
      // menuSave
      // 
      menuSave.Name = "menuSave";
      menuSave.Size = new Size(112, 22);
      menuSave.Text = "&Save";
      menuSave.Click += new EventHandler(menuSave_Click);
      // 
      // toolStripMenuItem1
      // 
      toolStripMenuItem1.Name = "toolStripMenuItem1";
      toolStripMenuItem1.Size = new Size(109, 6);
      // 
      // menuExit
      // 
      menuExit.Name = "menuExit";
      menuExit.Size = new Size(112, 22);
      menuExit.Text = "E&xit";
      menuExit.Click += new EventHandler(menuExit_Click);
      // 
      // menuDeviceType
      // 
      menuDeviceType.Name = "menuDeviceType";
      menuDeviceType.Size = new Size(83, 20);
      menuDeviceType.Text = "&Device Type";
      // 
      // helpToolStripMenuItem
      // 
      helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { menuContents, toolStripMenuItem2, menuAbout });
      helpToolStripMenuItem.Name = "helpToolStripMenuItem";
      helpToolStripMenuItem.Size = new Size(44, 20);
      helpToolStripMenuItem.Text = "&Help";
      // 
      // menuContents
      // 
      menuContents.Name = "menuContents";
      menuContents.Size = new Size(122, 22);
      menuContents.Text = "&Contents";
      menuContents.Click += new EventHandler(menuContents_Click);
      // 
      // toolStripMenuItem2
      // 
      toolStripMenuItem2.Name = "toolStripMenuItem2";
      toolStripMenuItem2.Size = new Size(119, 6);
      // 
      // menuAbout
      // 
      menuAbout.Name = "menuAbout";
      menuAbout.Size = new Size(122, 22);
      menuAbout.Text = "&About";
      menuAbout.Click += new EventHandler(menuAbout_Click);
      // 
      // lblOffline
      // 
      lblOffline.AutoSize = true;
      lblOffline.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      lblOffline.Location = new Point(51, 40);
      lblOffline.Name = "lblOffline";
      lblOffline.Size = new Size(52, 16);
      lblOffline.TabIndex = 14;
      lblOffline.Text = "Offline";
      // 
      // panelInstruction
      // 
      panelInstruction.Anchor = AnchorStyles.Top;
      panelInstruction.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      panelInstruction.Controls.Add(label2);
      panelInstruction.Controls.Add(pbIcon);
      panelInstruction.Controls.Add(label1);
      panelInstruction.Location = new Point(158, 118);
      panelInstruction.Name = "panelInstruction";
      panelInstruction.Size = new Size(430, 116);
      panelInstruction.TabIndex = 15;
      panelInstruction.Paint += new PaintEventHandler(panelInstruction_Paint);
      panelInstruction.MouseClick += new MouseEventHandler(panelInstruction_MouseClick);
      // 
      // label2
      // 
      label2.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      label2.Location = new Point(71, 44);
      label2.Name = "label2";
      label2.Size = new Size(350, 57);
      label2.TabIndex = 33;
      label2.Text = "For offline editing select a device from the Device Type menu or if you have a device connected via USB then press the Connect button.";
      label2.MouseClick += new MouseEventHandler(panelInstruction_MouseClick);
      // 
      // pbIcon
      // 
      pbIcon.Location = new Point(21, 17);
      pbIcon.Name = "pbIcon";
      pbIcon.Size = new Size(32, 32);
      pbIcon.SizeMode = PictureBoxSizeMode.AutoSize;
      pbIcon.TabIndex = 32;
      pbIcon.TabStop = false;
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      label1.Location = new Point(71, 17);
      label1.Name = "label1";
      label1.Size = new Size(237, 16);
      label1.TabIndex = 15;
      label1.Text = "Currently working  in Offline mode";
      label1.MouseClick += new MouseEventHandler(panelInstruction_MouseClick);
      // 
      // btnConnect
      // 
      btnConnect.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      btnConnect.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      btnConnect.Location = new Point(731, 36);
      btnConnect.Name = "btnConnect";
      btnConnect.Size = new Size(83, 24);
      btnConnect.TabIndex = 16;
      btnConnect.Text = "Connect";
      btnConnect.UseVisualStyleBackColor = true;
      btnConnect.Click += new EventHandler(btnConnect_Click);
      // 
      // lblTitle
      // 
      lblTitle.AutoSize = true;
      lblTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      lblTitle.Location = new Point(159, 40);
      lblTitle.Name = "lblTitle";
      lblTitle.Size = new Size(255, 16);
      lblTitle.TabIndex = 17;
      lblTitle.Text = "Working with Wireless Point to Point";
      // 
      // btnSaveRTU
      // 
      btnSaveRTU.Anchor = AnchorStyles.Bottom;
      btnSaveRTU.ImageIndex = 10;
      btnSaveRTU.ImageList = ilTVIcons;
      btnSaveRTU.Location = new Point(259, 534);
      btnSaveRTU.Name = "btnSaveRTU";
      btnSaveRTU.Size = new Size(150, 29);
      btnSaveRTU.TabIndex = 19;
      btnSaveRTU.Text = "Write to Device";
      btnSaveRTU.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      btnSaveRTU.TextImageRelation = TextImageRelation.ImageBeforeText;
      btnSaveRTU.UseVisualStyleBackColor = true;
      btnSaveRTU.Click += new EventHandler(btnSaveRTU_Click);
      // 
      // btnLoadRTU
      // 
      btnLoadRTU.Anchor = AnchorStyles.Bottom;
      btnLoadRTU.ImageIndex = 9;
      btnLoadRTU.ImageList = ilTVIcons;
      btnLoadRTU.Location = new Point(73, 534);
      btnLoadRTU.Name = "btnLoadRTU";
      btnLoadRTU.Size = new Size(150, 29);
      btnLoadRTU.TabIndex = 18;
      btnLoadRTU.Text = "Read from Device";
      btnLoadRTU.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      btnLoadRTU.TextImageRelation = TextImageRelation.ImageBeforeText;
      btnLoadRTU.UseVisualStyleBackColor = true;
      btnLoadRTU.Click += new EventHandler(btnLoadRTU_Click);
      // 
      // pgSettings
      // 
      pgSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
      pgSettings.CommentsHeight = 65;
      pgSettings.CommentsVisibility = true;
      pgSettings.DisabledForeColor = SystemColors.ControlText;
      pgSettings.DisableModeGrayedOut = false;
      pgSettings.GridColor = SystemColors.Control;
      pgSettings.Location = new Point(264, 73);
      pgSettings.Name = "pgSettings";
      pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.ArrowKeys;
      pgSettings.SelectedNotFocusedBackColor = SystemColors.Control;
      pgSettings.Size = new Size(550, 453);
      pgSettings.TabIndex = 20;
      pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.TabKeyLeavesAtExtremes;
      pgSettings.Text = "workshopPropertyGrid1";
      // 
      // ledOffline
      // 
      ledOffline.Blink = false;
      ledOffline.Illuminate = false;
      ledOffline.Location = new Point(20, 36);
      ledOffline.Name = "ledOffline";
      ledOffline.Size = new Size(24, 24);
      ledOffline.SuccessState = false;
      ledOffline.TabIndex = 13;
      ledOffline.Text = "led1";
      // 
      // frmMain
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(836, 572);
      this.Controls.Add(panelInstruction);
      this.Controls.Add(pgSettings);
      this.Controls.Add(btnSaveRTU);
      this.Controls.Add(btnLoadRTU);
      this.Controls.Add(lblTitle);
      this.Controls.Add(btnConnect);
      this.Controls.Add(lblOffline);
      this.Controls.Add(ledOffline);
      this.Controls.Add(tvCategories);
      this.Controls.Add(menuStrip);
      this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
      this.MainMenuStrip = menuStrip;
      this.MinimumSize = new Size(540, 480);
      this.Name = "frmMain";
      this.SizeGripStyle = SizeGripStyle.Show;
      this.Text = "VellaZa Workbench";
      this.FormClosing += new FormClosingEventHandler(frmMain_FormClosing);
      this.Resize += new EventHandler(frmMain_Resize);
      menuStrip.ResumeLayout(false);
      menuStrip.PerformLayout();
      panelInstruction.ResumeLayout(false);
      panelInstruction.PerformLayout();
      ((ISupportInitialize)pbIcon).EndInit();
      ((ISupportInitialize)pgSettings).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
