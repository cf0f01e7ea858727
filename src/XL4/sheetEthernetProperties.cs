/*
 * A plain bag of Ethernet settings for an RTU: its own IP address, netmask, gateway and TCP port,
 * plus the IP address and port of a remote slave. Attributes place these settings in the property
 * grid under two categories, sorted 1 to 6, with IP-address editors on the address rows. Each
 * property just reads and writes a private field that starts with a default. The grid range
 * validators on the two ports are the only checks. PortFunction is hidden from the grid and starts
 * as "Not Configured".
 */
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;

namespace Workbench.XL4
{
    /// <summary>
    /// Class containing properties of a TCP connection
    /// </summary>
    public class sheetEthernetProperties
    {
        #region Visible properties

        /// <summary>
        /// The current IP Address of the RTU
        /// </summary>
        [Category("Onboard Ethernet"), DisplayName("IP Address"),
        Description("A static IP Address that this RTU will respond to."), SortedProperty(1),
        PropertyFeel("FeelIpAddress"), PropertyLook(typeof(PropertyIpAddressLook))]
        public string IPAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        /// <summary>
        /// The current Net Mask of the RTU
        /// </summary>
        [Category("Onboard Ethernet"),
        Description("An IPv4 mask used to divide an IP Address into subnets."), SortedProperty(2),
        PropertyFeel("FeelIpAddress"), PropertyLook(typeof(PropertyIpAddressLook))]
        public string NetMask
        {
            get { return _netMask; }
            set { _netMask = value; }
        }

        /// <summary>
        /// The current Gateway of the RTU
        /// </summary>
        [Category("Onboard Ethernet"),
        Description("The IP Address of the Gateway server for this network."), SortedProperty(3),
        PropertyFeel("FeelIpAddress"), PropertyLook(typeof(PropertyIpAddressLook))]
        public string Gateway
        {
            get { return _defaultGateway; }
            set { _defaultGateway = value; }
        }

        /// <summary>
        /// The current TCP port of the RTU
        /// </summary>
        [Category("Onboard Ethernet"), DisplayName("TCP Port"), SortedProperty(4),
        Description("The TCP Port that this RTU will respond to. Must be in the range 1 to 65000."),
        PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 65000)]
        public int TCPPort
        {
            // The 1 to 65000 validator limits grid edits only; the setter itself accepts any int.
            get { return _tcpPort; }
            set { _tcpPort = value; }
        }

        /// <summary>
        /// The IP Address of the remote slave
        /// </summary>
        [Category("Remote Ethernet"), DisplayName("Remote IP Address"),
        Description("If the RTU is operating as a Master then this property specifies the IP Address of the remote Slave."), SortedProperty(5),
        PropertyFeel("FeelIpAddress"), PropertyLook(typeof(PropertyIpAddressLook))]
        public string RemoteIP
        {
            // The remote pair sorts after the onboard rows, at positions 5 and 6, under its own
            // "Remote Ethernet" category.
            get { return _remoteIP; }
            set { _remoteIP = value; }
        }

        /// <summary>
        /// The TCP port of the remote slave
        /// </summary>
        [Category("Remote Ethernet"), DisplayName("Remote TCP Port"), SortedProperty(6),
        Description("If the RTU is operating as a Master then this property specifies the TCP Port that the remote slave is listening on."),
        PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 65000)]
        public int RemotePort
        {
            // The same 1 to 65000 grid validator as TCPPort applies here; code can still assign
            // any value.
            get { return _remotePort; }
            set { _remotePort = value; }
        }
        #endregion Visible properties

        #region IO

        /// <summary>
        /// Browsable(false) keeps this value out of the grid, so it can only be changed through
        /// code.
        /// </summary>
        [Browsable(false)]
        public string PortFunction
        {
            get { return _portFunction; }
            set { _portFunction = value; }
        }

        #endregion IO
  
        #region Private data

        /// <summary>
        /// These defaults show in the grid until code assigns new values through the setters.
        /// </summary>
        private string _ipAddress = "192.168.0.0";
        private string _netMask = "255.255.255.0";
        private string _defaultGateway = "192.168.0.1";
        private int _tcpPort = 20000;
        private string _remoteIP = "0.0.0.0";
        private int _remotePort = 502;

        /// <summary>
        /// Holds this text until PortFunction is assigned.
        /// </summary>
        private string _portFunction = "Not Configured";
        #endregion Private data

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public sheetEthernetProperties()
        {

        }

        #endregion Constructor/Destructor    

    }
}
