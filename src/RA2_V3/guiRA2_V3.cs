using System.Linq;
using System.Windows.Forms;

using VellaZa.Controls;
using Comms.HopeRFV3Base;

namespace Workbench.RA2_V3
{
  /// <summary>
  /// Device handler for the Radio Access Controller V3: owns one packet handler shared by all
  /// sheets and counts outstanding replies so a load or save completes only once every sheet's
  /// requests are answered.
  /// </summary>
  public class guiRA2_V3 : Workbench.Base.DeviceHandlerBase
  {
    /*
     * Constructor
     */
    public guiRA2_V3(frmMain parent)
    {
      _parent = parent;

      // The casts below assume this handler is both a PacketHandler_RA2V3 and a
      // HopeRF_V3_PacketHandler; the same instance serves every sheet.
      _packetHandler = new PacketHandler_RA2V3();
      _packetHandler.USBDisconnected += new Comms.Base.USBDisconnectedDelegate( _packetHandler_USBDisconnected );
      _packetHandler.PacketReplyFailure += new Comms.Base.PacketReplyFailureDelegate( _packetHandler_PacketReplyFailure );      
      
      _sheetOverview = new sheetOverview( this, (PacketHandler_RA2V3)_packetHandler );
      _sheetHopeRFV3 = new sheetHopeRF_V3( this, (HopeRF_V3_PacketHandler)_packetHandler, true );
      _sheetPrinting = new sheetPrinting( this );
      _sheetProgram = new Workbench.HandlerBase.sheetARMCortexProgram( this, _packetHandler, 12.0, FlashMagicARMCortexNET.Devices.LPC1769, new string[] { "71569451", "624955435" } );
    }

    /// <summary>
    /// A failed reply still counts against the outstanding total, so a failure cannot leave a load
    /// or save waiting forever.
    /// </summary>
    void _packetHandler_PacketReplyFailure( string Reason )
    {
      // Guarded so a failure arriving when nothing is pending does not trigger a second
      // completion.
      if ( _outstandingPacketReplies > 0 )
        PacketReceived();
    }

    void _packetHandler_USBDisconnected()
    {
      _parent.MakeOffline( true );
    }

    /// <summary>
    /// Gets the name of the Device as it appears on the cover sheets.
    /// </summary>
    public override string DeviceName
    {
      get { return "Radio Access Controller V3"; }
    }

    /// <summary>
    /// Returns the Short name for the device, for example the network ID field.
    /// </summary>
    public override string DeviceShortName
    {
      get { return "RA2V3"; }
    }

    /// <summary>
    /// Gets the name of the device as it appears in the menu.
    /// </summary>
    public override string DeviceMenuName
    {
      get { return "&Radio Access Controller V3"; }
    }

    /// <summary>
    /// Gets the type of the configuration used if the device supports more than 1.
    /// </summary>
    public override string ProductId
    {
      get { return "0x0021"; }
    }

    public override int GetDefaultOperatingMode()
    {
      return 5;
    }

    public override string FirmwareVersion
    {
      get { return _sheetOverview.FirmwareVersion; }
    }

    /// <summary>
    /// Called when at startup to initialse the options.
    /// </summary>
    public override void Initialise()
    {
      _parent.InitTreeView();
      TreeNode parentNode = _parent.AddTreeNode( "Categories", _sheetOverview, (int)frmMain.GuiImages.Svr );
      _parent.AddTreeNode( "Device", _sheetOverview, (int)frmMain.GuiImages.Tools, parentNode );
      _parent.AddTreeNode( "Wireless", _sheetHopeRFV3, (int)frmMain.GuiImages.Signals, parentNode );
      _parent.AddTreeNode( "Label Printing", _sheetPrinting, (int)frmMain.GuiImages.Print, parentNode );
      _parent.AddTreeNode( "Firmware Upgrade", _sheetProgram, (int)frmMain.GuiImages.Book3, parentNode );
      _parent.EndInitTreeView();
    }

    /// <summary>
    /// When the application connects to a device it calls this method so that the 
    /// device handlers can open their communications ports.
    /// </summary>
    public override bool ConnectToDevice( string port )
    {
      return _packetHandler.OpenPort(port );
    }

    /// <summary>
    /// Called when the application wishes to read the data from the device.
    /// </summary>
    public override void LoadFromDevice()
    {
      // The flag decides whether PacketReceived reports load or save completion once the count
      // reaches zero.
      _fLoading = true;
      // Reset before adding, since each LoadRTUData returns the number of replies it expects;
      // replies arriving before the add finishes would find a lower count.
      _outstandingPacketReplies = 0;
      _outstandingPacketReplies += _sheetOverview.LoadRTUData();
      _outstandingPacketReplies += _sheetHopeRFV3.LoadRTUData();
    }

    /// <summary>
    /// Called when the application wishes to save the information to the device.
    /// </summary>
    public override void SaveToDevice()
    {
      // Same counting scheme as LoadFromDevice, but completion reports a save.
      _fLoading = false;
      _outstandingPacketReplies = 0;
      _outstandingPacketReplies += _sheetOverview.SaveRTUData();
      // Replies from the refresh below are not added to the count, so they can arrive after
      // SaveComplete and are ignored once the count is zero.
      _outstandingPacketReplies += _sheetHopeRFV3.SaveRTUData();
      // Refresh of HopeRFV3 registers is required because after it has been saved the channel number
      // can be changed by the Remote Frequency Selection mode settings. It can also change.
      _sheetHopeRFV3.LoadRTUData();
    }

    /// <summary>
    /// Called when the application wishes to disconnect from the device.
    /// </summary>
    public override void DisconnectFromDevice()
    {
      // Base disconnect runs first, then the MAC address is cleared so labels and keys built from
      // it are not left holding values from the device just removed.
      base.DisconnectFromDevice();
      if (_sheetOverview != null)
      {
        _sheetOverview.ClearMACAddress();
        ForceGridRefresh();
      }
      if (_sheetPrinting != null)
        _sheetPrinting.Initialise();
    }

    /// <summary>
    /// Called with a packet reply from the device.
    /// </summary>
    public override void PacketReceived()
    {
      // Ignore if the packet stream is empty.
      if ( _outstandingPacketReplies == 0 )
        return;
      // Decrement only past the zero guard, so the count never goes negative from late or extra
      // replies.
      --_outstandingPacketReplies;
      if ( _outstandingPacketReplies == 0 )
      {
        // Printing is initialised before the overview and parent are notified, so label data
        // reflects the newly read values.
        if ( _fLoading )
        {
          _sheetPrinting.Initialise();
          _sheetOverview.LoadComplete();
          _parent.LoadComplete();
        }
        else
          _parent.SaveComplete();
      }
    }

    /*
     * Public methods that the product handlers use.
     */
    public string GetMacAddress()
    {
      // Each getter returns an empty string when its sheet is missing rather than null.
      string result = string.Empty;
      if ( _sheetOverview != null )
        result = _sheetOverview.MACAddress;
      return result;
    }

    public string GetRadioCode()
    {
      string result = string.Empty;
      if ( _sheetHopeRFV3 != null )
        result = _sheetHopeRFV3.RadioCode;
      return result;
    }

    public string GetRadioKey()
    {
      string result = string.Empty;
      // Key format is "campus:card", for example a campus code of 12 and card code of 345 gives
      // "12:345".
      if ( _sheetOverview != null )
        result = string.Format( "{0}:{1}", _sheetOverview.CampusCode, _sheetOverview.CardCode );
      return result;
    }

    public string GetRadioChannel()
    {
      string result = string.Empty;
      // Channel is prefixed with '#', so channel 7 reads "#7".
      if ( _sheetHopeRFV3 != null )
        result = "#" + _sheetHopeRFV3.RadioChannel.ToString();
      return result;
    }

    /// <summary>
    /// Called when the application is asked to save to a disk file.
    /// </summary>
    public override void SaveToDisk( IniFile saveFile )
    {
      // Wireless settings are written before the overview and read back in the same order.
      _sheetHopeRFV3.SaveToDisk( saveFile );
      _sheetOverview.SaveToDisk( saveFile );
    }

    /// <summary>
    /// Called when the application is asked to load from a disk file.
    /// </summary>
    public override void LoadFromDisk( IniFile loadFile )
    {
      _sheetHopeRFV3.LoadFromDisk( loadFile );
      _sheetOverview.LoadFromDisk( loadFile );
    }

    private sheetOverview _sheetOverview;
    private sheetHopeRF_V3 _sheetHopeRFV3;
    private sheetPrinting _sheetPrinting;
    private HandlerBase.sheetARMCortexProgram _sheetProgram;

    private int _outstandingPacketReplies;
    private bool _fLoading;
  } // class guiRA2_V3
} // namespace Workbench.RA2_V3
