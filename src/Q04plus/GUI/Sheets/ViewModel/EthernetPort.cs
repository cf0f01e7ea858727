/*
 * Presents an RTU Ethernet port in the smart property grid as two groups of rows. The
 * Configuration rows read and write straight through Data, which is the inherited m_model cast to
 * Model.EthernetPort. The Current State rows are read-only in the grid and are stored in a
 * CNetworkInfo owned by this view model, so they never touch the model. The attributes on each
 * property set its category, display name, sort order, editor feel and, for four rows, a numeric
 * PropertyId. Data must hold a Model.EthernetPort before any Configuration row is read or written.
 */
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;
using Workbench.XL4;
using static Workbench.Q04plus.RtuState.SystemData;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class EthernetPort : ViewModel
    {
        public EthernetPort()
        {
        }

        #region Model

        [Browsable(false)]
        public Model.EthernetPort Data
        {
            // The `as` cast yields null when m_model is null or is another model type. In that
            // case every Configuration accessor below throws NullReferenceException.
            get { return m_model as Model.EthernetPort; }
            set { m_model = value; }
        }

        #region Configuration

        /// <summary>
        /// Each Id constant equals the SortedProperty value of its row and is also passed to
        /// PropertyId, so the same number identifies the row in both places.
        /// </summary>
        public const int C_ConfigUseDHCPId = 101;

        [SortedCategory("\tConfiguration", 1), Category("\tConfiguration"),
         Description(
             "Enables the DHCP client on the RTU. IP address will be provided by the network DHCP server."),
         DisplayName("DHCP"), PropertyFeel("checkbox"),
         PropertyLook(typeof (PropertyCheckboxLook)), SortedProperty(101), PropertyId(C_ConfigUseDHCPId)]
        public bool UseDHCP
        {
            // Values pass straight to the model with no checks here; the grid's feel and look
            // attributes shape how they are edited.
            get { return Data.UseDHCP; }
            set { Data.UseDHCP = value; }
        }

        public const int C_ConfigAddressId = 102;

        [SortedCategory("\tConfiguration", 1), Category("\tConfiguration"),
         Description("Assigns a static IP address for the RTU if DHCP is not enabled."),
         DisplayName("IP Address"), PropertyFeel("FeelIpAddress"), SortedProperty(102),
         PropertyId(C_ConfigAddressId)]
        public string Address
        {
            get { return Data.Address; }
            set { Data.Address = value; }
        }

        public const int C_ConfigNetmaskId = 103;

        [PropertyFeel("FeelIpAddress"), Category("\tConfiguration"),
         Description("Assigns a Subnet mask for the IP address class."), DisplayName("Netmask"),
         SortedCategory("\tConfiguration", 1), SortedProperty(103), PropertyId(C_ConfigNetmaskId)]
        public string Netmask
        {
            get { return Data.Netmask; }
            set { Data.Netmask = value; }
        }

        public const int C_ConfigGatewayId = 104;

        [SortedCategory("\tConfiguration", 1), Category("\tConfiguration"),
         Description("Assigns an IP address for the default gateway or router for external communications."),
         DisplayName("Gateway"), PropertyFeel("FeelIpAddress"), SortedProperty(104),
         PropertyId(C_ConfigGatewayId)]
        public string Gateway
        {
            get { return Data.Gateway; }
            set { Data.Gateway = value; }
        }

        /// <summary>
        /// Unlike the four rows above, Name has no PropertyId constant. It shows and edits the
        /// model's Hostname.
        /// </summary>
        [SortedProperty(105), Category("\tConfiguration"),
         Description(
             "Assigns a NetBios name for device discovery with link local address protocols and in the absence of a DHCP Server. The RTU will default to then name XL4-nnnn where nnnn is the 4 digit serial number (ESN) of the RTU."),
         DisplayName("Name"), PropertyFeel("maskededit"), SortedCategory("\tConfiguration", 1)]
        public string Name
        {
            get { return Data.Hostname; }
            set { Data.Hostname = value; }
        }

        #endregion

        #region Current State

        /// <summary>
        /// The setters let code fill the RTU-reported values even though ReadOnly(true) blocks
        /// edits in the grid.
        /// </summary>
        [Category("\tCurrent State"),
         Description(
             "The IP address reported by the RTU (usually DHCP assigned). Changes to the configuration are updated here when the RTU is rebooted."
             ), DisplayName("IP Address"), PropertyFeel("FeelIpAddress"),
         ReadOnly(true), SortedProperty(201)]
        public string CurrentAddress
        {
            get { return m_networkInfo.Address; }
            set { m_networkInfo.Address = value; }
        }

        [Category("\tCurrent State"),
         Description(
             "The subnet mask reported by the RTU (usually DHCP assigned). Changes to the configuration are updated here when the RTU is rebooted."
             ), DisplayName("Netmask"), PropertyFeel("FeelIpAddress"),
         ReadOnly(true), SortedProperty(202)]
        public string CurrentNetmask
        {
            get { return m_networkInfo.Netmask; }
            set { m_networkInfo.Netmask = value; }
        }

        [Category("\tCurrent State"),
         Description(
             "The gateway/router address reported by the RTU (usually DHCP assigned). Changes to the configuration are updated here when the RTU is rebooted."
             ), DisplayName("Gateway"), PropertyFeel("FeelIpAddress"),
         ReadOnly(true), SortedProperty(203)]
        public string CurrentGateway
        {
            get { return m_networkInfo.Gateway; }
            set { m_networkInfo.Gateway = value; }
        }

        [SortedProperty(203), Category("\tCurrent State"),
         Description(
             "The hostname reported by the RTU (usually DHCP assigned). Changes to the configuration are updated here when the RTU is rebooted."
             ), DisplayName("Name"), PropertyFeel("maskededit"),
         ReadOnly(true)]
        public string CurrentHostname
        {
            get { return m_networkInfo.Hostname; }
            set { m_networkInfo.Hostname = value; }
        }


        /// <summary>
        /// This object is created with the view model and is not tied to Data, so assigning a new
        /// model leaves these reported values as they were.
        /// </summary>
        private CNetworkInfo m_networkInfo = new CNetworkInfo();

        #endregion

        #endregion
    }
}
