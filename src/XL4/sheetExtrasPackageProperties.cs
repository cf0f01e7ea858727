/*
 * Holds a set of RTU option switches and an option code so they can be edited in a property grid;
 * there is no logic beyond plain get and set. Every switch is a bool shown as a checkbox in the
 * "Options" category with the texts Enabled and Disabled, while OptionCode sits alone in an
 * "Option Code" category. Nothing here checks the code against the switches or reads or writes
 * them elsewhere. The code's description asks the user to tick the wanted options before entering
 * it.
 */
using System.Linq;
using VisualHint.SmartPropertyGrid;
using System.ComponentModel;

namespace Workbench.XL4
{
    /// <summary>
    /// Each property pairs a private field with a pass-through getter and setter, so the grid edits
    /// the fields directly and any reader sees the last value set.
    /// </summary>
    public class sheetExtrasPackageProperties
    {

        private string _optionCode = "";
        private bool _optDF1;
        private bool _optSMS;
        private bool _optOperatorList;
        private bool _optSourceDest;
        private bool _optCOSTimestamp;
        private bool _optSlaveRadio;
        private bool _optModbusMaster;
        private bool _optModbusSlave;

        /// <summary>
        /// Carries the same attributes as the other switches, here written as one combined list
        /// instead of one per line.
        /// </summary>
        [Description("Allows support for connecting to a DF1 PLC"), DisplayName("DF1 PLC Support")]
        [Category("Options"),
        PropertyFeel("checkbox"),
        PropertyLook(typeof(PropertyCheckboxLook)),
        PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        public bool OptDF1
        {
            get { return _optDF1; }
            set { _optDF1 = value; }
        }

        [Description("Allows support for connecting to an SMS Modem"), DisplayName("SMS Modem Messaging")]
        [Category("Options")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        public bool OptSMS
        {
            get { return _optSMS; }
            set { _optSMS = value; }
        }

        /// <summary>
        /// Named for the RTU's own role: as slave it connects to a Modbus master device.
        /// OptModbusMaster is the reverse, with the RTU as master connecting to a slave.
        /// </summary>
        [Description("Allows support for connecting to a Modbus master device."), DisplayName("Modbus (RTU as Slave)")]
        [Category("Options")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        public bool OptModbusSlave
        {
            get { return _optModbusSlave; }
            set { _optModbusSlave = value; }
        }

        [Description("Allows support for connecting to a Modbus slave device"), DisplayName("Modbus (RTU as Master)")]
        [Category("Options")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        public bool OptModbusMaster
        {
            get { return _optModbusMaster; }
            set { _optModbusMaster = value; }
        }

        [Description("Allows support for the RTU to manage operator lists and access codes for gate controllers etc."), DisplayName("Q03/XL4 Operator Lists")]
        [Category("Options")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        public bool OptOperatorList
        {
            get { return _optOperatorList; }
            set { _optOperatorList = value; }
        }

        [Description("Allows support for routing messages using a source/destination addressing protocol."), DisplayName("Source Destination Addressing")]
        [Category("Options")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        public bool OptSourceDest
        {
            get { return _optSourceDest; }
            set { _optSourceDest = value; }
        }

        [Description("If set any change of state packets will also contain the timestamp of the change."), DisplayName("Timestamp Change of State")]
        [Category("Options")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        public bool OptCOSTimestamp
        {
            get { return _optCOSTimestamp; }
            set { _optCOSTimestamp = value; }
        }

        [Description("Allows support for Store and Forward of messages to and from Slave Radio devices."), DisplayName("Slave Radio Support")]
        [Category("Options")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        public bool OptSlaveRadio
        {
            get { return _optSlaveRadio; }
            set { _optSlaveRadio = value; }
        }

        /// <summary>
        /// SortedProperty(20) sets this row's sort position in the grid. Its category keeps it
        /// apart from the checkbox switches.
        /// </summary>
        [Category("Option Code")]
        [Description("Ensure the appropriate boxes above are selected and then enter the upgrade code as supplied by VellaZa."), DisplayName("Option Code")]
        [SortedProperty(20)]
        public string OptionCode
        {
            get { return _optionCode; }
            set { _optionCode = value; }
        }
    }
}
