/*
 * Holds the onboard Ethernet settings that are edited in the property grid: the IP address, net
 * mask and gateway as strings, and the TCP port as an int. The three address properties use the
 * grid's IP-address look and feel. SortedProperty numbers 1 to 4 fix the row order within the
 * "Onboard Ethernet" category. Each setter stores its value as given, and any checking comes only
 * from the grid attributes.
 */
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;
using WorkshopPropertyGrid;
using System.ComponentModel;

namespace Workbench.Q48CDL
{
    public class sheetLoggingProperties
    {
        private string _ipAddress = "192.168.0.0";
        private string _netMask = "255.255.255.0";
        private string _defaultGateway = "192.168.0.1";
        /// <summary>
        /// The default of 20000 lies inside the 1 to 65000 range that the validator below applies.
        /// </summary>
        private int _tcpPort = 20000;

        [SortedProperty(1)]
        [Category("Onboard Ethernet")]
        [Description("A static IP Address that this RTU will respond to.")]
        [DisplayName("IP Address")]
        [PropertyFeel("FeelIpAddress")]
        [PropertyLook(typeof(PropertyIpAddressLook))]
        public string IPAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        [SortedProperty(2)]
        [Category("Onboard Ethernet")]
        [Description("An IPv4 mask used to divide an IP Address into subnets.")]
        [PropertyFeel("FeelIpAddress")]
        [PropertyLook(typeof(PropertyIpAddressLook))]
        public string NetMask
        {
            get { return _netMask; }
            set { _netMask = value; }
        }

        [SortedProperty(3)]
        [Category("Onboard Ethernet")]
        [Description("The IP Address of the Gateway server for this network.")]
        [PropertyFeel("FeelIpAddress")]
        [PropertyLook(typeof(PropertyIpAddressLook))]
        public string Gateway
        {
            get { return _defaultGateway; }
            set { _defaultGateway = value; }
        }

        /// <summary>
        /// The range check applies only to edits made in the grid; a value assigned in code, such
        /// as 0 or 70000, is stored without a check.
        /// </summary>
        [SortedProperty(4)]
        [Category("Onboard Ethernet")]
        [Description("The TCP Port that this RTU will respond to. Must be in the range 1 to 65000.")]
        [DisplayName("TCP Port")]
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 65000)]
        public int TCPPort
        {
            get { return _tcpPort; }
            set { _tcpPort = value; }
        }

    }
}
