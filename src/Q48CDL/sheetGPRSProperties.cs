/*
 * Holds the cellular data logger's connection and network login settings as plain values for a
 * property grid. The properties fall into two sorted categories, "Remote Connection" first and
 * "Network Authentication" second. Attributes alone control how each value is edited, displayed
 * and range-checked. The class holds no links to other objects and does no work of its own, so
 * whatever code fills or reads it must copy the values to and from the device.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Comms.Base;
using Comms.Q48CDL;
using Workbench.HandlerBase;
using WorkshopPropertyGrid;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;
using VisualHint.SmartFieldPackEditor;
using VisualHint.SmartFieldPackEditor.Duration;

namespace Workbench.Q48CDL
{
    public class sheetGPRSProperties
    {
        #region Remote Connection category

        /// <summary>
        /// The default address is shown in the grid until another value is assigned. The setter
        /// stores any string as given, because the IP address look and feel only shape how it is
        /// edited.
        /// </summary>
        private string _remoteIP = "0.0.0.0";
        [Description("The static IP address of the basestation that the cellular data logger will periodically connect to")]
        [DisplayName("Remote IP Address")]
        [SortedCategoryAttribute("Remote Connection", 1)]
        [SortedProperty(1)]
        [PropertyFeel("FeelIpAddress")]
        [PropertyLook(typeof(PropertyIpAddressLook))]
        public string RemoteIP
        {
            get { return _remoteIP; }
            set { _remoteIP = value; }
        }

        /// <summary>
        /// Starts at 0. The range 1 to 65000 is checked only by the grid's validator, not by the
        /// setter.
        /// </summary>
        private int _remotePort;
        [SortedProperty(2)]
        [DisplayName("TCP Port")]
        [Description("The TCP Port that the basestation is listening on")]
        [SortedCategoryAttribute("Remote Connection", 1)]
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 65000)]
        public Int32 RemotePort
        {
            get { return _remotePort; }
            set { _remotePort = value; }
        }

        /// <summary>
        /// Only the hours and minutes matter here: the look is given an "h:m" format and limits of
        /// 0:00 and 23:59, so a time of day such as 14:30 is held as a TimeSpan of 14 h 30 min.
        /// </summary>
        TimeSpan _connectTime = TimeSpan.Zero;

        [DisplayName("Connection Time")]
        [Description("Specifies the time of day for periodic connection to the " +
            "basestation. Specify has HH:MM.")]
        [SortedCategoryAttribute("Remote Connection", 1)]
        [SortedProperty(3)]
        [PropertyFeel("FeelTimeSpan")]
        [PropertyLook(typeof(PropertyTimeSpanLook),
                      TimeSpanEditor.TimeSpanEditorFormat.HoursMinutes, "h:m", "0:00", "23:59", "HH:MM")]
        public TimeSpan ConnectionTime
        {
            get { return _connectTime; }
            set { _connectTime = value; }
        }

        /// <summary>
        /// Defaults to enabled, and the grid shows it as "Yes" or "No" through a checkbox.
        /// </summary>
        bool _connectEnable = true;
        [Description("Connection will only be made if this feature is enabled.")]
        [DisplayName("Connection Enabled")]
        [SortedCategoryAttribute("Remote Connection", 1)]
        [SortedProperty(4)]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs("Yes", "No")]
        public bool ConnectionEnabled
        {
            get { return _connectEnable; }
            set { _connectEnable = value; }
        }

        /// <summary>
        /// Starts at 1, the lowest value the grid's 1 to 250 validator accepts.
        /// </summary>
        private int _deviceId = 1;
        [DisplayName("Device Id")]
        [SortedProperty(5)]
        [Description("When connection is made to the basestation the Device Id is used to distinguish between different " +
                "cellular data loggers (valid values: 1 to 250)")]
        [SortedCategoryAttribute("Remote Connection", 1)]
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 250)]
        public int DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        #endregion

        #region Network Authentication

        /// <summary>
        /// The default APN is filled in when the sheet is created and can be replaced with any
        /// access point name.
        /// </summary>
        private string _pdpAddress = "www.vodafone.net.nz";
        [SortedProperty(1)]
        [DisplayName("APN/PDP Address")]
        [Description("Specifies the access point name reguired in order to gain a data connection " +
            "to the network provided. E.g. www.vodafone.net.nz or internet.telecom.co.nz")]
        [SortedCategoryAttribute("Network Authentication", 2)]
        public string PDPAddress
        {
            get { return _pdpAddress; }
            set { _pdpAddress = value; }
        }

        /// <summary>
        /// Defaults to off, so the username and password below start empty and unused.
        /// </summary>
        private bool _pdpEnabled = false;
        [SortedProperty(2)]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("Authentication Enabled")]
        [Description("Set this if a password is required for connection to the specified APN")]
        [SortedCategoryAttribute("Network Authentication", 2)]
        [PropertyValueDisplayedAs("Yes", "No")]
        [PropertyFeel("checkbox")]
        public bool PDPEnabled
        {
            get { return _pdpEnabled; }
            set { _pdpEnabled = value; }
        }

        /// <summary>
        /// The setter stores the text as given.
        /// </summary>
        private string _pdpUsername = "";
        [DisplayName("PDP Username")]
        [SortedProperty(3)]
        [Description("Enter the username here if PDP authentication is required. Max 20 characters")]
        [SortedCategoryAttribute("Network Authentication", 2)]
        public string PDPUserName
        {
            get { return _pdpUsername; }
            set { _pdpUsername = value; }
        }

        /// <summary>
        /// Held and shown as an ordinary string property, like the username.
        /// </summary>
        private string _pdpPassword = "";
        [DisplayName("PDP Password")]
        [Description("Enter the password here if PDP authentication is required. Max 20 characters")]
        [SortedCategoryAttribute("Network Authentication", 2)]
        [SortedProperty(4)]
        public string PDPPassword
        {
            get { return _pdpPassword; }
            set { _pdpPassword = value; }
        }

        #endregion
    }

}
