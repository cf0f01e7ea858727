/*
 * Runs the ESN sheet, which edits a device's serial number, runtime hours and eight installable
 * options, and turns them into an eight-letter option code. The grid edits one sheetESNProperties
 * object, and every handler reads and writes that same object. Reading sends a firmware-revision
 * request whose reply fills the serial, issue number and option flags and then regenerates the
 * code. Writing regenerates the code, sends runtime hours and the code, then reads back. Option
 * flags use inverted bits: a cleared bit means the option is enabled, both when packing and when
 * unpacking. Other sheets can ask IsOptionSupported, which only consults the flags while the
 * parent is online.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using WorkshopPropertyGrid;
using Comms.XL4;
using VisualHint.SmartPropertyGrid;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
    public class sheetESN : CustomSheetBase
    {
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private sheetESNProperties _esnProperties;

        /// <summary>
        /// These numbers are only switch keys for IsOptionSupported; they are not the bit masks
        /// used in CheckBoxToValue (DF1 is 0 here but mask 0x02 there).
        /// </summary>
        public enum ESNOptions
        {
            DF1 = 0,                    //  DF1 PLC support
            SMS = 1,                    //  SMS modem messaging
            ModbusSlave = 2,            //  Modbus (RTU as a Slave)
            OperatorLists = 3,          //  Operator Lists for Q03/XL4
            SrcDestAddr = 4,            //  Source Destination Addressing
            TimestampCOS = 5,           //  Timestamp change of state events
            SlaveRadio = 6,             //  Support for a slave radio
            ModbusMaster = 7            //  Modbus (RTU as a Master)
        }

        public sheetESN(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();
            _esnProperties = new sheetESNProperties();

            this._parent = Parent;
            this._packetHandler = pktHandler;

            pgSettings.DisabledForeColor = SystemColors.ControlText;
            // The grid edits _esnProperties in place, so values typed by the user are what
            // MakeOptionCode and the write button use.
            pgSettings.SelectedObject = _esnProperties;
            pgSettings.CommentsVisibility = false;
            pgSettings.InPlaceCtrlVisible += new VisualHint.SmartPropertyGrid.PropertyGrid.InPlaceCtrlVisibleEventHandler(pgSettings_InPlaceCtrlVisible);
            pgSettings.PropertyButtonClicked += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyButtonClickedEventHandler(pgSettings_PropertyButtonClicked);
            _packetHandler.PacketReadFirmwareRevisionReply += new PacketReadFirmwareRevisionReplyDelegate(_packetHandler_PacketReadFirmwareRevisionReply);
            _packetHandler.PacketReadRuntimeHoursReply += new PacketReadRuntimeHoursReplyDelegate(_packetHandler_PacketReadRuntimeHoursReply);
        }

        #region Private
        /// <summary>
        /// The "Copy" button on the OptionCode row puts its displayed text on the clipboard; an
        /// empty code is skipped, and any exception from the clipboard is ignored.
        /// </summary>
        void pgSettings_PropertyButtonClicked(object sender, PropertyButtonClickedEventArgs e)
        {
            if (e.PropertyEnum.Property.Name == "OptionCode")
            {
                try
                {
                    if (e.PropertyEnum.Property.Value.DisplayString.Length > 0)
                    {
                        Clipboard.SetText(e.PropertyEnum.Property.Value.DisplayString);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        void pgSettings_InPlaceCtrlVisible(object sender, InPlaceCtrlVisibleEventArgs e)
        {
            // OptionCode is the only property with an edit button, so this relabels its button.
            if (e.InPlaceCtrl is PropInPlaceButton)
            {
                (e.InPlaceCtrl as PropInPlaceButton).ButtonText = "Copy";
            }
        }

        public bool IsOptionSupported(ESNOptions reqdOpt)
        {
            // While offline, every option reports as supported; only online does the answer come
            // from the flags last read from the device.
            if (!_parent.IsOnline) return true;

            switch (reqdOpt)
            {
                case ESNOptions.DF1:
                    return _esnProperties.OptDF1;
                case ESNOptions.SMS:
                    return _esnProperties.OptSMS;
                case ESNOptions.ModbusSlave:
                    return _esnProperties.OptModbusSlave;
                case ESNOptions.OperatorLists:
                    return _esnProperties.OptOperatorList;
                case ESNOptions.SrcDestAddr:
                    return _esnProperties.OptSourceDest;
                case ESNOptions.TimestampCOS:
                    return _esnProperties.OptCOSTimestamp;
                case ESNOptions.SlaveRadio:
                    return _esnProperties.OptSlaveRadio;
                case ESNOptions.ModbusMaster:
                    return _esnProperties.OptModbusMaster;
                // Any value outside the eight named options yields false.
                default:
                    return false;
            }
        }
        #endregion

        #region CustomSheet Methods

        public override void SheetSelected()
        {
            // Read and write buttons work only online; runtime hours are requested on every
            // selection and arrive via _packetHandler_PacketReadRuntimeHoursReply.
            btnWriteESN.Enabled = _parent.IsOnline;
            btnReadESN.Enabled = _parent.IsOnline;
            _packetHandler.SendReadRuntimeHours();
        }
        #endregion

        /// <summary>
        /// Builds eight 4-bit slots from 32 input bits, 16 from the serial digits and 16 from the
        /// option value, then turns each slot into one letter.
        /// </summary>
        private string MakeOptionCode()
        {
            // Clamping to 0..9999 with four-digit formatting guarantees exactly four characters,
            // so the indexes 0 to 3 below always exist; the grid's 1000 to 9999 range does not
            // cover serials assigned from a device reply.
            string newserial = NormaliseNumber(_esnProperties.SerialNo);
            byte[] buff = new byte[4];
            // Each byte is an ASCII digit '0' to '9' (0x30 to 0x39), and only its low nibble is
            // tested, which equals the digit value.
            buff[0] = (byte)newserial[0];
            buff[1] = (byte)newserial[1];
            buff[2] = (byte)newserial[2];
            buff[3] = (byte)newserial[3];

            long value = CheckBoxToValue();

            byte[] calc = new byte[8];
            Array.Clear(calc, 0, 8);

            // Each of the 32 tested bits adds one of 1, 2, 4 or 8 to one slot, and each slot
            // receives each of those weights exactly once, so every slot ends in 0 to 15 and no
            // two bits overlap.
            if ((buff[0] & (byte)0x01) != (byte)0x00) calc[3] += (byte)2;
            if ((buff[0] & (byte)0x02) != (byte)0x00) calc[7] += (byte)2;
            if ((buff[0] & (byte)0x04) != (byte)0x00) calc[0] += (byte)8;
            if ((buff[0] & (byte)0x08) != (byte)0x00) calc[5] += (byte)2;

            if ((buff[1] & (byte)0x01) != (byte)0x00) calc[6] += (byte)2;
            if ((buff[1] & (byte)0x02) != (byte)0x00) calc[1] += (byte)4;
            if ((buff[1] & (byte)0x04) != (byte)0x00) calc[4] += (byte)2;
            if ((buff[1] & (byte)0x08) != (byte)0x00) calc[2] += (byte)4;

            if ((buff[2] & (byte)0x01) != (byte)0x00) calc[1] += (byte)2;
            if ((buff[2] & (byte)0x02) != (byte)0x00) calc[6]++;
            if ((buff[2] & (byte)0x04) != (byte)0x00) calc[3]++;
            if ((buff[2] & (byte)0x08) != (byte)0x00) calc[0]++;

            if ((buff[3] & (byte)0x01) != (byte)0x00) calc[5] += (byte)4;
            if ((buff[3] & (byte)0x02) != (byte)0x00) calc[4] += (byte)8;
            if ((buff[3] & (byte)0x04) != (byte)0x00) calc[7] += (byte)4;
            if ((buff[3] & (byte)0x08) != (byte)0x00) calc[2]++;

            // value comes from a UInt16, so these 16 masks cover every bit it can hold.
            if ((value & 0x01L) != 00L) calc[4]++;
            if ((value & 0x02L) != 00L) calc[2] += (byte)2;
            if ((value & 0x04L) != 00L) calc[7] += (byte)8;
            if ((value & 0x08L) != 00L) calc[4] += (byte)4;
            if ((value & 0x10L) != 00L) calc[6] += (byte)4;
            if ((value & 0x20L) != 00L) calc[0] += (byte)2;
            if ((value & 0x40L) != 00L) calc[1] += (byte)8;
            if ((value & 0x80L) != 00L) calc[1]++;
            if ((value & 0x100L) != 00L) calc[7]++;
            if ((value & 0x200L) != 00L) calc[3] += (byte)8;
            if ((value & 0x400L) != 00L) calc[5] += (byte)8;
            if ((value & 0x800L) != 00L) calc[0] += (byte)4;
            if ((value & 0x1000L) != 00L) calc[6] += (byte)8;
            if ((value & 0x2000L) != 00L) calc[5]++;
            if ((value & 0x4000L) != 00L) calc[2] += (byte)8;
            if ((value & 0x8000L) != 00L) calc[3] += (byte)4;

            // Letter = 'B' + slot + position; for example slot 0 at 15 gives 'Q', and slot 7 at 15
            // gives 'B' + 15 + 7 = 'X', so every character is between 'B' and 'X'.
            string retVal = "";
            for (int cnt = 0; cnt < 8; cnt++)
            {
                retVal += (char)('B' + calc[cnt] + cnt);
            }

            return retVal;
        }

        /// <summary>
        /// Example: 42 becomes "0042", and 12345 is clamped to "9999".
        /// </summary>
        string NormaliseNumber(int number)
        {
            if (number > 9999) number = 9999;
            if (number < 0) number = 0;

            return String.Format("{0:0000}", number);
        }

        private UInt16 CheckBoxToValue()
        {
            // Starts with all bits set and clears the bit of each enabled option; with only DF1
            // enabled the result is 0xFFFD, and with none enabled it is 0xFFFF.
            int result = ~0;
            if (_esnProperties.OptDF1) result &= ~0x02;
            if (_esnProperties.OptSMS) result &= ~0x08;
            if (_esnProperties.OptModbusSlave) result &= ~0x20;
            if (_esnProperties.OptOperatorList) result &= ~0x40;
            if (_esnProperties.OptSourceDest) result &= ~0x80;
            if (_esnProperties.OptCOSTimestamp) result &= ~0x100;
            if (_esnProperties.OptSlaveRadio) result &= ~0x400;
            if (_esnProperties.OptModbusMaster) result &= ~0x800;

            // Only the low 16 bits survive, so bits 0x01, 0x04, 0x10, 0x200, 0x1000, 0x2000,
            // 0x4000 and 0x8000 are always set in the result.
            return (UInt16)result;
        }

        /// <summary>
        /// Inverse of CheckBoxToValue: a cleared bit turns the option on, so optFlags 0xFFFD
        /// enables only DF1.
        /// </summary>
        private void ValueToCheckBox(UInt16 value)
        {
            _esnProperties.OptDF1 = ((value & 0x02) == 0);
            _esnProperties.OptSMS = ((value & 0x08) == 0);
            _esnProperties.OptModbusSlave = ((value & 0x20) == 0);
            _esnProperties.OptOperatorList = ((value & 0x40) == 0);
            _esnProperties.OptSourceDest = ((value & 0x80) == 0);
            _esnProperties.OptCOSTimestamp = ((value & 0x100) == 0);
            _esnProperties.OptSlaveRadio = ((value & 0x400) == 0);
            _esnProperties.OptModbusMaster = ((value & 0x800) == 0);
        }

        void _packetHandler_PacketReadFirmwareRevisionReply(string modType, string serialNo, string macAddr, UInt16 optFlags, byte curAddress, string bootRev, string issueRev, string issueNum, string issueDate)
        {
            int num = 0;
            // If a field fails to parse, the previous value is kept; num is reused for both
            // parses.
            if (int.TryParse(issueNum, out num))
            {
                _esnProperties.IssueNo = num;    // IssueNo
            }

            if (int.TryParse(serialNo, out num))
            {
                _esnProperties.SerialNo = num;    // SerialNo
            }

            // Flags must be applied before the code is regenerated, because MakeOptionCode reads
            // them through CheckBoxToValue.
            ValueToCheckBox(optFlags);
            btnMakeESN_Click(null, EventArgs.Empty);
        }

        void _packetHandler_PacketReadRuntimeHoursReply(TimeSpan runtimeHours)
        {
            _esnProperties.RuntimeHours = runtimeHours;
            // Refresh is needed because the value was set on the object, not through the grid.
            pgSettings.Refresh();
        }

        private void btnReadESN_Click(object sender, EventArgs e)
        {
            _packetHandler.SendReadFirmwareRevision();
        }

        private void btnWriteESN_Click(object sender, EventArgs e)
        {
            // Regenerates the code from the current grid values so the code written always matches
            // what is displayed.
            btnMakeESN_Click(null, EventArgs.Empty);
            _packetHandler.SendWriteRuntimeHours(_esnProperties.RuntimeHours);
            _packetHandler.SendWriteOptionCode(_esnProperties.OptionCode);
            // The reply reloads serial, issue and flags from the device and regenerates the code,
            // showing what the device accepted.
            _packetHandler.SendReadFirmwareRevision();
        }

        private void btnMakeESN_Click(object sender, EventArgs e)
        {
            // Selects the property with id 1 before the refresh, then selects and focuses the
            // property with id 3 afterwards.
            pgSettings.SelectProperty(pgSettings.FindProperty(1));

            string strConversion = MakeOptionCode();
            _esnProperties.OptionCode = strConversion;
            pgSettings.Refresh();

            pgSettings.SelectAndFocusProperty(pgSettings.FindProperty(3), true);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnWriteESN;
        private System.Windows.Forms.Label lblTitle;
        private Workbench.Controls.FeedbackButton btnReadESN;
        private Workbench.Controls.FeedbackButton btnMakeESN;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The constructor runs after this method and overrides CommentsVisibility and
        /// DisabledForeColor set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.btnWriteESN = new Workbench.Controls.FeedbackButton();
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnReadESN = new Workbench.Controls.FeedbackButton();
            this.btnMakeESN = new Workbench.Controls.FeedbackButton();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsHeight = 65;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 32);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.ArrowKeys;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 1;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.TabKeyWithAutoFocus;
            // 
            // btnWriteESN
            // 
            this.btnWriteESN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnWriteESN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnWriteESN.Location = new System.Drawing.Point(361, 351);
            this.btnWriteESN.Name = "btnWriteESN";
            this.btnWriteESN.Size = new System.Drawing.Size(98, 24);
            this.btnWriteESN.TabIndex = 4;
            this.btnWriteESN.Text = "Update RTU";
            this.btnWriteESN.UseVisualStyleBackColor = true;
            this.btnWriteESN.Click += new System.EventHandler(this.btnWriteESN_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(86, 16);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "ESN Options";
            // 
            // btnReadESN
            // 
            this.btnReadESN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReadESN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReadESN.Location = new System.Drawing.Point(257, 351);
            this.btnReadESN.Name = "btnReadESN";
            this.btnReadESN.Size = new System.Drawing.Size(98, 24);
            this.btnReadESN.TabIndex = 3;
            this.btnReadESN.Text = "Read ESN";
            this.btnReadESN.UseVisualStyleBackColor = true;
            this.btnReadESN.Click += new System.EventHandler(this.btnReadESN_Click);
            // 
            // btnMakeESN
            // 
            this.btnMakeESN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnMakeESN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnMakeESN.Location = new System.Drawing.Point(10, 351);
            this.btnMakeESN.Name = "btnMakeESN";
            this.btnMakeESN.Size = new System.Drawing.Size(98, 24);
            this.btnMakeESN.TabIndex = 2;
            this.btnMakeESN.Text = "Make ESN";
            this.btnMakeESN.UseVisualStyleBackColor = true;
            this.btnMakeESN.Click += new System.EventHandler(this.btnMakeESN_Click);
            // 
            // sheetESN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnMakeESN);
            this.Controls.Add(this.btnReadESN);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnWriteESN);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetESN";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    /// <summary>
    /// Plain data object shown in the grid; the attributes control category, label, order and
    /// editor, and no member talks to the device.
    /// </summary>
    public class sheetESNProperties
    {
        /// <summary>
        /// The range is enforced only by the grid; the firmware reply handler assigns parsed
        /// serials directly.
        /// </summary>
        [Category("Firmware Details")]
        [PropertyValidator(typeof(PropertyValidatorRange), 1000, 9999)]
        [DisplayName("Serial Number")]
        [SortedProperty(1)]
        public int SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }

        private int _serialNo = 1001;

        /// <summary>
        /// Read-only in the grid and filled only from the firmware reply.
        /// </summary>
        [Category("Firmware Details")]
        [DisplayName("Firmware Issue Number (342 = IN342)")]
        [SortedProperty(2)]
        [ReadOnly(true)]
        public int IssueNo
        {
            get { return _issueNo; }
            set { _issueNo = value; }
        }
        int _issueNo = 0;

        /// <summary>
        /// The "editbutton" feel provides the button that the sheet relabels "Copy".
        /// </summary>
        [Category("Firmware Details")]
        [DisplayName("Option Code")]
        [PropertyFeel("editbutton")]
        [SortedProperty(4)]
        public string OptionCode
        {
            get { return _optionCode; }
            set { _optionCode = value; }

        }
        string _optionCode = "";

        /// <summary>
        /// Edited and displayed through the custom editor and converter; it is sent to the device
        /// only by the write button.
        /// </summary>
        [Category("Firmware Details")]
        [Editor(typeof(RuntimeHoursEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(RuntimeHoursTypeConverter))]
        [SortedProperty(5)]
        [Description("The length of time that the device has actually been powered up")]
        [DisplayName("Runtime Hours")]
        public TimeSpan RuntimeHours
        {
            get { return _runtimeHours; }
            set { _runtimeHours = value; }
        }
        TimeSpan _runtimeHours = TimeSpan.Zero;

        /// <summary>
        /// Each option is shown as "Enabled" when true, which corresponds to its bit being cleared
        /// in the device flags.
        /// </summary>
        [Category("Options Installed")]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("DF1 PLC Support")]
        public bool OptDF1
        {
            get { return _optDF1; }
            set { _optDF1 = value; }
        }

        [Category("Options Installed")]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("SMS Modem Messaging")]
        public bool OptSMS
        {
            get { return _optSMS; }
            set { _optSMS = value; }
        }

        [Category("Options Installed")]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("Modbus (RTU as Slave)")]
        public bool OptModbusSlave
        {
            get { return _optModbusSlave; }
            set { _optModbusSlave = value; }
        }

        [Category("Options Installed")]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("Modbus (RTU as Master)")]
        public bool OptModbusMaster
        {
            get { return _optModbusMaster; }
            set { _optModbusMaster = value; }
        }

        [Category("Options Installed")]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("Q03/XL4 Operator Lists")]
        public bool OptOperatorList
        {
            get { return _optOperatorList; }
            set { _optOperatorList = value; }
        }

        [Category("Options Installed")]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("Source Destination Addressing")]
        public bool OptSourceDest
        {
            get { return _optSourceDest; }
            set { _optSourceDest = value; }
        }

        [Category("Options Installed")]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("Timestamp Change of State")]
        public bool OptCOSTimestamp
        {
            get { return _optCOSTimestamp; }
            set { _optCOSTimestamp = value; }
        }

        [Category("Options Installed")]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Enabled", "Disabled" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [DisplayName("Slave Radio Support")]
        public bool OptSlaveRadio
        {
            get { return _optSlaveRadio; }
            set { _optSlaveRadio = value; }
        }

        /// <summary>
        /// All options start disabled, so CheckBoxToValue gives 0xFFFF until flags are read or
        /// checkboxes are ticked.
        /// </summary>
        bool _optDF1 = false;
        bool _optSMS = false;
        bool _optModbusSlave = false;
        bool _optOperatorList = false;
        bool _optSourceDest = false;
        bool _optCOSTimestamp = false;
        bool _optSlaveRadio = false;
        bool _optModbusMaster = false;

    }
}
