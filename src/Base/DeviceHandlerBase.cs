/*
 * Links a main form to a packet handler for one kind of device. Derived handlers override the
 * virtual hooks for connecting, loading and saving to the device or to an IniFile, and the
 * defaults here do nothing or return placeholders. The non-virtual helpers pass online state,
 * reloads and grid refreshes on to the parent form, and do nothing while no parent is set. Device
 * discovery goes through FindDevice, which hooks the packet handler's DeviceFound event for a
 * single search and re-raises the result on this class's own DeviceFound event.
 */
using Comms.Base;
using System.Windows.Forms;
using VellaZa.Controls;

namespace Workbench.Base
{
    public class DeviceHandlerBase
    {
        /// <summary>
        /// Placeholder product id. FindDevice only starts a port search while ProductId still
        /// equals this value.
        /// </summary>
        protected const string DEF_PRODID = "N/A";
        protected const string DEF_FIRMVER = "v?.??";

        /// <summary>
        /// Owning form. LastFirmware, IsOnline, MakeOffline, ReloadRTUData and ForceGridRefresh
        /// read it only after checking that it is not null.
        /// </summary>
        protected frmMain _parent;
        protected PacketHandlerBase _packetHandler;

        protected string _productId = DEF_PRODID;
        protected string _firmwareVer = DEF_FIRMVER;

        protected string m_selectedSheet = "";

        public virtual void Finalise()
        {

        }
        public virtual void OnViewChanging()
        {

        }

        /// <summary>
        /// Builds the device's tree of sheets in the parent form.
        /// </summary>
        public virtual void Initialise()
        {

        }

        /// <summary>
        /// Opens the port the device was found on. The result is false when the port fails to open.
        /// </summary>
        public virtual bool ConnectToDevice(string port)
        {
            // Short-circuits, so OpenPort is never called without a handler, and the result is
            // then false.
            return _packetHandler != null && _packetHandler.OpenPort(port);
        }

        /// <summary>
        /// Reads every setting from the connected device.
        /// </summary>
        public virtual void LoadFromDevice()
        {

        }

        /// <summary>
        /// Writes every setting to the connected device.
        /// </summary>
        public virtual void SaveToDevice()
        {

        }

        /// <summary>
        /// Writes the configuration to the sections of a configuration file.
        /// </summary>
        public virtual void SaveToDisk(IniFile file)
        {

        }

        /// <summary>
        /// Reads the configuration from the sections of a configuration file.
        /// </summary>
        public virtual void LoadFromDisk(IniFile file)
        {

        }

        public event DeviceFoundDelegate DeviceFound;

        public string SelectedSheet
        { 
            get { return m_selectedSheet;  } 
            set { m_selectedSheet = value; }
        }


        public virtual bool IsModified() { return false; }

        public virtual string GetDefaultTreeViewNodeName()
        {
            return "";
        }
        public string LastFirmware
        {
            // The firmware string is kept on the parent form, not in this handler. Without a
            // parent, reads return an empty string and writes are dropped.
            get { return _parent != null ? _parent.LastFirmware : string.Empty; }
            set { if (_parent != null) _parent.LastFirmware = value; }

        }


        public virtual string DeviceName
        {
            get { return "Unknown Device Name"; }
        }

        public virtual string DeviceShortName
        {
            get { return "UDSN"; }
        }
        public virtual string DeviceMenuName
        {
            get { return "Unknown Device Menu Name"; }
        }
        public virtual string ProductId
        {
            get { return _productId; }
        }
        public virtual string FirmwareVersion
        {
            get { return _firmwareVer; }
        }
        public virtual void OnOnline()
        {

        }

        public virtual int GetConnectedPortNumber()
        {
            // Returns 0 when there is no handler or its serial port is closed, so 0 stands for
            // "not connected".
            if (_packetHandler != null && _packetHandler.IsSerialPortOpen())
                return _packetHandler.GetPortNumber();
            else return 0;
        }
        public virtual void PacketReceived()
        {

        }

        public virtual int GetDefaultOperatingMode() { return 1; }

        public virtual void DisconnectFromDevice()
        {
            _packetHandler.CloseSerialPort();
        }
        public bool IsOnline
        {
            get { return _parent != null && _parent.IsOnline; }
        }

        public void MakeOffline()
        {
            if (_parent != null)
                _parent.MakeOffline(false);
        }

        public void ReloadRTUData()
        {
            if (_parent != null)
                _parent.ReloadFromRTU();
        }

        public void ForceGridRefresh()
        {
            if (_parent != null)
                _parent.ForceGridRefresh();
        }

        public void FindDevice(string[] portList)
        {
            // Searches only when a handler exists and no product id has been read yet. Otherwise
            // listeners at once get (false, "") as the result.
            if (_packetHandler != null && ProductId == DEF_PRODID)
            {
                // Subscribes before starting the search, so a result raised during FindDevice
                // itself is not missed.
                _packetHandler.DeviceFound += PacketHandler_DeviceFound;
                _packetHandler.FindDevice(portList);
            }
            else if (DeviceFound != null)
            {
                DeviceFound(false,"");
            }
        }

        private void PacketHandler_DeviceFound(bool found, string port)
        {
            // Unsubscribes first, so each search forwards one result and repeated FindDevice calls
            // do not stack handlers.
            _packetHandler.DeviceFound -= PacketHandler_DeviceFound;
            if (DeviceFound != null)
                DeviceFound(found, port);
        }

        public virtual bool SupportsTreeViewContextMenu()
        {
            return false;
        }

        public virtual void SetupContextMenu(TreeNode node)
        {
            
        }
    }
}
