/*
 * Holds the device's SMS settings as properties shown in a property grid. Attributes on each
 * property set its category, its order, its display name, its help text and its editor. The four
 * command flags can also be read and written together as one byte through SMSCommands, which is
 * hidden from the grid. Setters store values as given, and only the PIN has a range validator
 * attached.
 */
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.Edit;
using System.Windows.Forms;

namespace Workbench.Q48CDL
{
    /// <summary>
    /// Summary description for sheetSMSProperties.
    /// </summary>
    public class sheetSMSProperties
    {
        #region Private variables

        private string _serviceCentre = @"6421600600";
        private string _smsBalText = @"Bal";
        private string _smsBalNum = @"777";
        /// <summary>
        /// Not initialised, so it starts at the enum's zero value.
        /// </summary>
        private Comms.Q48CDL.Q48CDLPacketHandler.eNetwork _network;

        /// <summary>
        /// All four commands start enabled, so SMSCommands reads 0x0F until one is changed.
        /// </summary>
        private bool _cmdConnectNow = true;
        private bool _cmdConnectAt = true;
        private bool _cmdRequestBal = true;
        private bool _cmdRequestStatus = true;
        private int _cmdPIN = 1234;

        #endregion

        /// <summary>
        /// Bits 0 to 3 hold Connect Now, Connect At, Request Balance and Request Status. For
        /// example, Connect Now and Request Balance alone give 0x01 | 0x04 = 0x05.
        /// </summary>
        [Browsable(false)]
        public byte SMSCommands
        {
            get
            {
                byte cmdByte = 0;
                if (_cmdConnectNow) cmdByte |= 0x01;
                if (_cmdConnectAt) cmdByte |= 0x02;
                if (_cmdRequestBal) cmdByte |= 0x04;
                if (_cmdRequestStatus) cmdByte |= 0x08;
                return cmdByte;
            }
            // Only the low four bits are read and bits 4 to 7 are ignored, so 0xF5 sets the same
            // flags as 0x05. Setting a value and reading it back returns value & 0x0F.
            set
            {
                _cmdConnectNow = (value & 0x01) == 0 ? false : true;
                _cmdConnectAt = (value & 0x02) == 0 ? false : true;
                _cmdRequestBal = (value & 0x04) == 0 ? false : true;
                _cmdRequestStatus = (value & 0x08) == 0 ? false : true;
            }
        }

        /// <summary>
        /// The SortedCategory numbers put "Network Provider" before "SMS Commands", and
        /// SortedProperty sets the order of entries within each category.
        /// </summary>
        [
            SortedCategory("Network Provider", 1),
            SortedProperty(1),
            TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter)),
            DisplayName("Provider"),
            Description("Specifies the name of the network provider that the SIM card is registered to"),
        ]
        public Comms.Q48CDL.Q48CDLPacketHandler.eNetwork Network
        {
            get { return _network; }
            set { _network = value; }
        }

        /// <summary>
        /// The string properties are stored without any check on their digits or length.
        /// </summary>
        [
            SortedCategory("Network Provider", 1),
            SortedProperty(2),

            DisplayName("Service Centre Number"),
            Description("The SMS Service Centre numbers for NZ Telcos are as follows: Vodafone 6421600600, 2-Degrees 64220227672, Telecom 64277439010"),
        ]
        public string ServiceCentre
        {
            get { return _serviceCentre; }
            set { _serviceCentre = value; }
        }

        [
            SortedCategory("Network Provider", 1),
            SortedProperty(3),

            DisplayName("Balance Text"),
            Description("This is the content of the SMS message that is sent to the network provider in order to retrieve the Prepay balance. Normally 'Bal'"),
        ]
        public string SMSBalanceText
        {
            get { return _smsBalText; }
            set { _smsBalText = value; }
        }

        [
            SortedCategory("Network Provider", 1),
            SortedProperty(4),

            DisplayName("Balance Number"),
            Description("The phone number to send the balance request SMS to. Prepay only. Vodafone 777, Telecom 333, 2-Degrees not supported"),
        ]
        public string SMSBalanceNumber
        {
            get { return _smsBalNum; }
            set { _smsBalNum = value; }
        }

        /// <summary>
        /// The checkbox look and feel edit this flag as a checkbox shown as "Enabled" or
        /// "Disabled". The other three command flags use the same setup.
        /// </summary>
        [
            SortedCategory("SMS Commands", 2),
            SortedProperty(1),
            PropertyLook(typeof(PropertyCheckboxLook)),
            PropertyFeel("checkbox"),
            PropertyValueDisplayedAs("Enabled", "Disabled"),

            DisplayName("Connect Now"),
            Description("The 'Connect now' command allows the user to force a GPRS connection"),
        ]
        public bool CMDConnectNow
        {
            get { return _cmdConnectNow; }
            set { _cmdConnectNow = value; }
        }

        [
            SortedCategory("SMS Commands", 2),
            SortedProperty(2),
            PropertyLook(typeof(PropertyCheckboxLook)),
            PropertyFeel("checkbox"),
            PropertyValueDisplayedAs("Enabled", "Disabled"),

            DisplayName("Connect At"),
            Description("The 'Connect at' command allows the user to specify the time when a daily GPRS connection is made"),
        ]
        public bool CMDConnectAt
        {
            get { return _cmdConnectAt; }
            set { _cmdConnectAt = value; }
        }

        [
            SortedCategory("SMS Commands", 2),
            SortedProperty(3),
            PropertyLook(typeof(PropertyCheckboxLook)),
            PropertyFeel("checkbox"),
            PropertyValueDisplayedAs("Enabled", "Disabled"),

            DisplayName("Request Balance"),
            Description("The 'Request Balance' command allows the user to retrieve the prepay balance of from the SIM card"),
        ]
        public bool CMDRequestBal
        {
            get { return _cmdRequestBal; }
            set { _cmdRequestBal = value; }
        }

        [
            SortedCategory("SMS Commands", 2),
            SortedProperty(4),
            PropertyLook(typeof(PropertyCheckboxLook)),
            PropertyFeel("checkbox"),
            PropertyValueDisplayedAs("Enabled", "Disabled"),

            DisplayName("Request Status"),
            Description("The 'Request Status' command allows the user request information about the state of the data logger"),
        ]
        public bool CMDRequestStatus
        {
            get { return _cmdRequestStatus; }
            set { _cmdRequestStatus = value; }
        }

        /// <summary>
        /// The grid validator is given the bounds 0 and 9999, but the setter itself accepts any
        /// int. Because the PIN is an int, one entered as 0123 is stored as 123 and loses its
        /// leading zero.
        /// </summary>
        [
            SortedCategory("SMS Commands", 2),
            SortedProperty(5),
            PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 0, 9999),

            DisplayName("PIN number"),
            Description("The 4 digit PIN number to be used for instruction commands"),
        ]
        public int SMSPIN
        {
            get { return _cmdPIN; }
            set { _cmdPIN = value; }
        }
    }
}
