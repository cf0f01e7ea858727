/*
 * Runs a step-by-step calibration for six analogue channels and the supply voltage of an XL4 RTU,
 * and shows the results in a property grid. Calibration tables arrive through the packet handler's
 * calibration reply and hardware configuration reply, and each of these refreshes the grid through
 * populateGrid. Selecting a grid row sets the channel, and Calibrate picks a starting state. Each
 * OK then either requests a raw ADC reading, whose reply runs RunStateMachine, or, for outputs,
 * advances the state and runs it at once using the meter reading the user typed. Results stay in
 * the local tables until Update RTU sends them, except for outputs, whose tables are written to
 * the device during the procedure.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Comms.XL4;
using Workbench.HandlerBase;
using Workbench.Controls;

namespace Workbench.XL4
{
    /// <summary>
    /// Values are copied into _sheetCalib for display only; nothing in this class reads them back,
    /// so the private tables below are the working copy.
    /// </summary>
    public class sheetAnalogCalibration : CustomSheetBase
    {
        private IContainer components;
        private VisualHint.SmartPropertyGrid.PropertyGrid pgSettings;
        private FeedbackButton btnCalibrate;
        private Label label1;
        private Label lblInstructions;
        private Label label2;
        /// <summary>
        /// Slides over the grid to show each calibration step; the constructor passes this sheet to
        /// it through Initialise.
        /// </summary>
        private SlidePanel pnlInstruction;
        private Label lblInstr;
        private Button btnInstrOK;
        private Label lblInstrTitle;
        private Button btnInstrCancel;
        private Button btnUpdate;
        /// <summary>
        /// Holds the meter reading typed during output calibration; it is hidden for input and
        /// supply steps.
        /// </summary>
        private TextBox txtMeter;
        private Label lblMeter;

        /// <summary>
        /// Provides the online check that gates Calibrate, and is told through PacketReceived when
        /// the calibration read reply arrives.
        /// </summary>
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private sheetCalibrationProperties _sheetCalib;

        /// <summary>
        /// The members form three runs, one per procedure, and btnInstrOK_Click advances by
        /// incrementing the value. Each run must therefore stay contiguous and in step order, and
        /// inserting a member would change which step an OK leads to.
        /// </summary>
        private enum AnalogCalibState
        {
            Zero,                       // Step 1
            TenPC,
            NinetyPC,
            End,
            Bat12V,                     // Step 1
            Bat24V,
            BatEnd,
            OutputLow,                  // Step 1
            OutputHigh,
            OutputEnd
        }

        /// <summary>
        /// Holds the current step. Calibrate sets it, OK advances it, and a failed check rewinds it
        /// so that the next OK repeats the capture.
        /// </summary>
        private AnalogCalibState _acState;
        /// <summary>
        /// When set, channel 1 reads and writes the differential tables and channel 2 is shown as
        /// unavailable; _a3Diff does the same for channels 3 and 4.
        /// </summary>
        private bool _a1Diff;
        private bool _a3Diff;
        /// <summary>
        /// When false, channel 5 (index 4) is treated as an output and uses slot 0 of the output
        /// tables; _a6Input does the same for channel 6 and slot 1.
        /// </summary>
        private bool _a5Input;
        private bool _a6Input;

        /// <summary>
        /// Holds the last raw ADC value returned by the device. It is stored before RunStateMachine
        /// runs, so each state handles the reading that its preceding OK requested.
        /// </summary>
        private int _channelsRawADC;
        /// <summary>
        /// Holds the zero reading until End, where it is cast to byte; the check in TenPC keeps it
        /// at 255 or below.
        /// </summary>
        private int _rawZero;
        private int _rawTenPC;
        private int _rawNinetyPC;
        private int _raw12V;
        private int _raw24V;
        /// <summary>
        /// Hold the meter readings, in volts or milliamps, typed for the low and high output
        /// levels.
        /// </summary>
        private double _userLowOutput;
        private double _userHighOutput;
        /// <summary>
        /// Hold the output gain and offset as they were before OutputLow overwrote them with
        /// 0xFFFF; Cancel writes them back.
        /// </summary>
        private UInt16 _savedOutOffset;
        private UInt16 _savedOutGain;

        /// <summary>
        /// Input tables are indexed by channel (0–6) and by the range column from rangeToIndex. Row
        /// 6 is the supply, which uses only column 0. The calibration reply replaces these arrays
        /// with the ones it receives.
        /// </summary>
        private byte[,] _anlInZero = new byte[7, 3];
        private byte[,] _anlInOffset = new byte[7, 3];
        private UInt16[,] _anlInGain = new UInt16[7, 3];
        /// <summary>
        /// Output slot 0 belongs to channel index 4 and slot 1 to index 5, so every access
        /// subtracts 4 from the channel.
        /// </summary>
        private UInt16[] _anlOutOffset = new UInt16[2];
        private UInt16[] _anlOutGain = new UInt16[2];
        /// <summary>
        /// Differential tables use row 0 for channel 1 and row 1 for channel 3, with the same range
        /// columns as the input tables.
        /// </summary>
        private byte[,] _anlDiffInZero = new byte[2, 3];
        private byte[,] _anlDiffInOffset = new byte[2, 3];
        private UInt16[,] _anlDiffInGain = new UInt16[2, 3];
        /// <summary>
        /// Holds the range of each of the six channels, set by the hardware configuration reply;
        /// until that reply arrives every entry holds the enum's default value.
        /// </summary>
        private XL4PacketHandler.AnalogRange[] _axRange = new XL4PacketHandler.AnalogRange[6];

        /// <summary>
        /// Zero-based channel index: the grid property Id minus one, giving 0–5 for the analogue
        /// rows and 6 for the supply. It is -1 until a row is selected.
        /// </summary>
        private int _channelBeingCalibrated = -1;
        /// <summary>
        /// Holds the selected row's display name, which every step title and error title uses.
        /// </summary>
        private string _channelName = "";

        /// <summary>
        /// Disposes the designer container before the base sheet.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the designer layout. The grid fills the middle, the instruction panel overlaps
        /// the grid and starts hidden, and the meter box accepts at most five characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.pgSettings = new VisualHint.SmartPropertyGrid.PropertyGrid();
            this.btnCalibrate = new Workbench.Controls.FeedbackButton();
            this.label1 = new System.Windows.Forms.Label();
            this.lblInstructions = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlInstruction = new Workbench.Controls.SlidePanel();
            this.btnInstrCancel = new System.Windows.Forms.Button();
            this.lblInstr = new System.Windows.Forms.Label();
            this.btnInstrOK = new System.Windows.Forms.Button();
            this.lblInstrTitle = new System.Windows.Forms.Label();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.lblMeter = new System.Windows.Forms.Label();
            this.txtMeter = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.pnlInstruction.SuspendLayout();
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
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 97);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.ArrowMode;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(494, 236);
            this.pgSettings.TabIndex = 2;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.Disabled;
            // 
            // btnCalibrate
            // 
            this.btnCalibrate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCalibrate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCalibrate.Location = new System.Drawing.Point(280, 354);
            this.btnCalibrate.Name = "btnCalibrate";
            this.btnCalibrate.Size = new System.Drawing.Size(98, 24);
            this.btnCalibrate.TabIndex = 4;
            this.btnCalibrate.Text = "Calibrate";
            this.btnCalibrate.UseVisualStyleBackColor = true;
            this.btnCalibrate.Click += new System.EventHandler(this.btnCalibrate_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(143, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Analogue Calibration";
            // 
            // lblInstructions
            // 
            this.lblInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInstructions.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstructions.Location = new System.Drawing.Point(4, 34);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(487, 60);
            this.lblInstructions.TabIndex = 1;
            this.lblInstructions.Text = "Note: For successful calibration both the hardware jumper settings and the config" +
        "uration on  Hardware Configuration screen must match.";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(71, 358);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(203, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Select the desired item and press";
            // 
            // pnlInstruction
            // 
            this.pnlInstruction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlInstruction.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlInstruction.Controls.Add(this.txtMeter);
            this.pnlInstruction.Controls.Add(this.lblMeter);
            this.pnlInstruction.Controls.Add(this.btnInstrCancel);
            this.pnlInstruction.Controls.Add(this.lblInstr);
            this.pnlInstruction.Controls.Add(this.btnInstrOK);
            this.pnlInstruction.Controls.Add(this.lblInstrTitle);
            this.pnlInstruction.Location = new System.Drawing.Point(7, 112);
            this.pnlInstruction.Name = "pnlInstruction";
            this.pnlInstruction.Size = new System.Drawing.Size(475, 106);
            this.pnlInstruction.TabIndex = 6;
            // 
            // btnInstrCancel
            // 
            this.btnInstrCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInstrCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnInstrCancel.Location = new System.Drawing.Point(389, 68);
            this.btnInstrCancel.Name = "btnInstrCancel";
            this.btnInstrCancel.Size = new System.Drawing.Size(72, 24);
            this.btnInstrCancel.TabIndex = 3;
            this.btnInstrCancel.Text = "Cancel";
            this.btnInstrCancel.UseVisualStyleBackColor = true;
            this.btnInstrCancel.Click += new System.EventHandler(this.btnInstrCancel_Click);
            // 
            // lblInstr
            // 
            this.lblInstr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInstr.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstr.Location = new System.Drawing.Point(9, 32);
            this.lblInstr.Name = "lblInstr";
            this.lblInstr.Size = new System.Drawing.Size(452, 33);
            this.lblInstr.TabIndex = 1;
            this.lblInstr.Text = "Instructions go here.";
            // 
            // btnInstrOK
            // 
            this.btnInstrOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInstrOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnInstrOK.Location = new System.Drawing.Point(307, 68);
            this.btnInstrOK.Name = "btnInstrOK";
            this.btnInstrOK.Size = new System.Drawing.Size(72, 24);
            this.btnInstrOK.TabIndex = 2;
            this.btnInstrOK.Text = "OK";
            this.btnInstrOK.UseVisualStyleBackColor = true;
            this.btnInstrOK.Click += new System.EventHandler(this.btnInstrOK_Click);
            // 
            // lblInstrTitle
            // 
            this.lblInstrTitle.AutoSize = true;
            this.lblInstrTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstrTitle.Location = new System.Drawing.Point(9, 10);
            this.lblInstrTitle.Name = "lblInstrTitle";
            this.lblInstrTitle.Size = new System.Drawing.Size(48, 16);
            this.lblInstrTitle.TabIndex = 0;
            this.lblInstrTitle.Text = "Step 1";
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new System.Drawing.Point(384, 354);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(98, 24);
            this.btnUpdate.TabIndex = 5;
            this.btnUpdate.Text = "Update RTU";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblMeter
            // 
            this.lblMeter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMeter.AutoSize = true;
            this.lblMeter.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMeter.Location = new System.Drawing.Point(9, 72);
            this.lblMeter.Name = "lblMeter";
            this.lblMeter.Size = new System.Drawing.Size(96, 16);
            this.lblMeter.TabIndex = 4;
            this.lblMeter.Text = "Metered Value:";
            // 
            // txtMeter
            // 
            this.txtMeter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtMeter.Location = new System.Drawing.Point(111, 71);
            this.txtMeter.MaxLength = 5;
            this.txtMeter.Name = "txtMeter";
            this.txtMeter.Size = new System.Drawing.Size(64, 20);
            this.txtMeter.TabIndex = 5;
            // 
            // sheetAnalogCalibration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlInstruction);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblInstructions);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCalibrate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetAnalogCalibration";
            this.Size = new System.Drawing.Size(494, 391);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.pnlInstruction.ResumeLayout(false);
            this.pnlInstruction.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Binds the grid to the display object and subscribes to three packet handler replies.
        /// Both buttons stay disabled until a row is selected while online.
        /// </summary>
        public sheetAnalogCalibration(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _sheetCalib = new sheetCalibrationProperties();

            _parent = Parent;
            _packetHandler = pktHandler;

            pgSettings.SelectedObject = _sheetCalib;
            pgSettings.CommentsVisibility = false;
            pgSettings.PropertySelected += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertySelectedEventHandler(pgSettings_PropertySelected);

            btnCalibrate.Enabled = false;
            btnUpdate.Enabled = false;
            pnlInstruction.Visible = false;
            pnlInstruction.Initialise(this);
            
            // These subscriptions are the only way device data reaches this sheet: calibration
            // tables, raw readings that drive the step machine, and channel ranges.
            _packetHandler.PacketReadAnalogCalibrationReply += new PacketReadAnalogCalibrationReplyDelegate(_packetHandler_PacketReadAnalogCalibrationReply);
            _packetHandler.PacketReadRawADCChannelReply += new PacketReadRawADCChannelReplyDelegate(_packetHandler_PacketReadRawADCChannelReply);
            _packetHandler.PacketReadHardwareConfigReply += new PacketReadHardwareConfigReplyDelegate(_packetHandler_PacketReadHardwareConfigReply);
        }

        /// <summary>
        /// Only hides the panel; the current step value is not reset here.
        /// </summary>
        public override void SheetDeselected()
        {
            pnlInstruction.Visible = false;
        }

        /// <summary>
        /// Only the buttons are disabled; the tables and any step in progress are kept.
        /// </summary>
        public override void ConnectionTerminated()
        {
            btnCalibrate.Enabled = false;
            btnUpdate.Enabled = false;
        }

        /// <summary>
        /// Calibrate is allowed only on a leaf row, while the parent reports online, and on a row
        /// not renamed "Unavailable" by populateGrid. The channel and name are recorded even when
        /// the button stays disabled.
        /// </summary>
        private void pgSettings_PropertySelected(object sender, VisualHint.SmartPropertyGrid.PropertySelectedEventArgs e)
        {
            btnCalibrate.Enabled = (e.PropertyEnum.Children.Count == 0) && _parent.IsOnline && (e.PropertyEnum.Property.DisplayName != "Unavailable");
            // Id 1 maps to channel 0, matching the FindProperty(1..6) lookups in populateGrid.
            _channelBeingCalibrated = e.PropertyEnum.Property.Id - 1;
            _channelName = e.PropertyEnum.Property.DisplayName;
        }

        /// <summary>
        /// Copies the current range column of each table into _sheetCalib and renames rows 1–6 to
        /// show mode and range. It runs after each reply and after each completed calibration, so
        /// the grid shows newly computed values.
        /// </summary>
        private void populateGrid()
        {
            VisualHint.SmartPropertyGrid.PropertyEnumerator propEnum = null;
            int propIndex = 0;

            // update properties displayed in the Settings grid from the class variables
            propIndex = rangeToIndex(_axRange[0]);
            // Each row shows the calibration for the channel's current range column. populateGrid
            // runs after both the calibration reply and the hardware reply, so it reads whatever
            // ranges are set at that time. Channels 1 and 3 in differential mode show the
            // differential tables.
            _sheetCalib.A1Zero = _a1Diff ? _anlDiffInZero[0, propIndex] : _anlInZero[0, propIndex];
            _sheetCalib.A1Offset = _a1Diff ? _anlDiffInOffset[0, propIndex] : _anlInOffset[0, propIndex];
            _sheetCalib.A1Gain = _a1Diff ? _anlDiffInGain[0, propIndex] : _anlInGain[0, propIndex];

            // update the name of analog channel 1 so it shows if it's a differential or single input, and the range
            propEnum = pgSettings.FindProperty(1);
            // The row name carries the mode word followed by the text EnumDescription gives for
            // the range.
            propEnum.Property.DisplayName = string.Format("Analogue 1 ({0} {1})", (_a1Diff ? "Differential" : "Input"), EnumDescription(_axRange[0]));

            //           ******

            propIndex = rangeToIndex(_axRange[1]);
            _sheetCalib.A2Zero = _anlInZero[1, propIndex];
            _sheetCalib.A2Offset = _anlInOffset[1, propIndex];
            _sheetCalib.A2Gain = _anlInGain[1, propIndex];

            // update the name of analog channel 2 according to whether a differential has been setup and the range
            propEnum = pgSettings.FindProperty(2);
            // In differential mode channel 1 takes over channel 2. Row 2 is renamed "Unavailable",
            // and pgSettings_PropertySelected checks that name to keep Calibrate disabled; its
            // values are still copied above.
            if (_a1Diff)
            {
                propEnum.Property.DisplayName = "Unavailable";
                propEnum.Property.DisabledForeColor = SystemColors.ControlDark;
            }
            else
            {
                propEnum.Property.DisplayName = string.Format("Analogue 2 (Input {0})", EnumDescription(_axRange[1]));
                propEnum.Property.DisabledForeColor = SystemColors.ControlText;
            }

            //           ******

            propIndex = rangeToIndex(_axRange[2]);
            // Channel 3 in differential mode reads differential row 1, not input row 2.
            _sheetCalib.A3Zero = _a3Diff ? _anlDiffInZero[1, propIndex] : _anlInZero[2, propIndex];
            _sheetCalib.A3Offset = _a3Diff ? _anlDiffInOffset[1, propIndex] : _anlInOffset[2, propIndex];
            _sheetCalib.A3Gain = _a3Diff ? _anlDiffInGain[1, propIndex] : _anlInGain[2, propIndex];

            // update the name of analog channel 3 so it shows if it's a differential or single input, and the range
            propEnum = pgSettings.FindProperty(3);
            propEnum.Property.DisplayName = string.Format("Analogue 3 ({0} {1})", (_a3Diff ? "Differential" : "Input"), EnumDescription(_axRange[2]));

            //           ******

            propIndex = rangeToIndex(_axRange[3]);
            _sheetCalib.A4Zero = _anlInZero[3, propIndex];
            _sheetCalib.A4Offset = _anlInOffset[3, propIndex];
            _sheetCalib.A4Gain = _anlInGain[3, propIndex];

            // update the name of analog channel 4 according to whether a differential has been setup and the range
            propEnum = pgSettings.FindProperty(4);
            // Row 4 follows channel 3's differential flag, as row 2 follows channel 1's.
            if (_a3Diff)
            {
                propEnum.Property.DisplayName = "Unavailable";
                propEnum.Property.DisabledForeColor = SystemColors.ControlDark;
            }
            else
            {
                propEnum.Property.DisplayName = string.Format("Analogue 4 (Input {0})", EnumDescription(_axRange[3]));
                propEnum.Property.DisabledForeColor = SystemColors.ControlText;
            }

            //           ******

            propIndex = rangeToIndex(_axRange[4]);

            // As an input, channel 5 uses its range column; as an output it shows zero 0 and the
            // output offset and gain, which have no range column.
            if (_a5Input)
            {
                _sheetCalib.A5Zero = _anlInZero[4, propIndex];
                _sheetCalib.A5Offset = _anlInOffset[4, propIndex];
                _sheetCalib.A5Gain = _anlInGain[4, propIndex];

                // update the name of analog channel 5 according to the range
                propEnum = pgSettings.FindProperty(5);
                propEnum.Property.DisplayName = string.Format("Analogue 5 (Input {0})", EnumDescription(_axRange[4]));
            }
            else
            {
                _sheetCalib.A5Zero = 0;
                _sheetCalib.A5Offset = _anlOutOffset[0];
                _sheetCalib.A5Gain = _anlOutGain[0];

                // update the name of analog output 5 according to the range
                propEnum = pgSettings.FindProperty(5);
                propEnum.Property.DisplayName = string.Format("Analogue 5 (Output {0})", EnumDescription(_axRange[4]));
            }

            //           ******

            propIndex = rangeToIndex(_axRange[5]);

            // Channel 6 follows the same input or output split, using output slot 1.
            if (_a6Input)
            {
                _sheetCalib.A6Zero = _anlInZero[5, propIndex];
                _sheetCalib.A6Offset = _anlInOffset[5, propIndex];
                _sheetCalib.A6Gain = _anlInGain[5, propIndex];

                // update the name of analog channel 6 according to the range
                propEnum = pgSettings.FindProperty(6);
                propEnum.Property.DisplayName = string.Format("Analogue 6 (Input {0})", EnumDescription(_axRange[5]));
            }
            else
            {
                _sheetCalib.A6Zero = 0;
                _sheetCalib.A6Offset = _anlOutOffset[1];
                _sheetCalib.A6Gain = _anlOutGain[1];

                // update the name of analog output 6 according to the range
                propEnum = pgSettings.FindProperty(6);
                propEnum.Property.DisplayName = string.Format("Analogue 6 (Output {0})", EnumDescription(_axRange[5]));
            }

            //           ******

            _sheetCalib.BatOffset = _anlInOffset[6, 0];
            // The supply row always reads column 0 of row 6, which is where BatEnd stores its
            // result.
            _sheetCalib.BatGain = _anlInGain[6, 0];
        }

        /// <summary>
        /// Maps a range to a table column: 0–5 V gives 0, 0–10 V gives 1, and every other range
        /// shares column 2.
        /// </summary>
        private int rangeToIndex(XL4PacketHandler.AnalogRange range)
        {
            switch (range)
            {
                case XL4PacketHandler.AnalogRange.Range0to5V:
                    return 0;

                case XL4PacketHandler.AnalogRange.Range0to10V:
                    return 1;

                default:
                    return 2;
            }
        }

        /// <summary>
        /// Returns 1 because one reply is expected here, and that reply calls
        /// _parent.PacketReceived. The hardware configuration is not requested by this method.
        /// </summary>
        public int LoadRTUData()
        {
            // Start the process of loading data from the RTU and return
            // the number of sections of data to load to the calling page
            _packetHandler.SendReadAnalogCalibration();
            return 1;
        }

        /// <summary>
        /// Nothing is done here; the reply handlers already fill the grid.
        /// </summary>
        public void LoadComplete()
        {

        }

        /// <summary>
        /// Replaces all eight table references with the received arrays, refreshes the grid using
        /// whatever ranges are current, then reports the expected packet to the parent.
        /// </summary>
        private void _packetHandler_PacketReadAnalogCalibrationReply(byte[,] anlInZero, byte[,] anlInOffset, UInt16[,] anlInGain,
            UInt16[] anlOutOffset, UInt16[] anlOutGain, byte[,] anlDiffInZero, byte[,] anlDiffInOffset, UInt16[,] anlDiffInGain)
        {
            _anlInZero = anlInZero;
            _anlInOffset = anlInOffset;
            _anlInGain = anlInGain;
            _anlOutOffset = anlOutOffset;
            _anlOutGain = anlOutGain;
            _anlDiffInZero = anlDiffInZero;
            _anlDiffInOffset = anlDiffInOffset;
            _anlDiffInGain = anlDiffInGain;

            populateGrid();
            _parent.PacketReceived();
        }

        /// <summary>
        /// Sends all eight tables together, so each write also carries any pending change to other
        /// channels, including writes made during output calibration.
        /// </summary>
        private void SendWriteAnalogCalibration()
        {
            _packetHandler.SendWriteAnalogCalibration(_anlInZero, _anlInOffset, _anlInGain, _anlOutOffset, _anlOutGain,
                _anlDiffInZero, _anlDiffInOffset, _anlDiffInGain);
        }

        /// <summary>
        /// Builds a 128-entry output array that is zero except at the given slot, and sends it.
        /// Callers pass slot 0 or 1 for the two outputs.
        /// </summary>
        private void SendWriteAnalogOutput(int channel, UInt16 value)
        {
            UInt16[] tao = new UInt16[128];

            tao[channel] = value;
            _packetHandler.SendWriteTAOs(tao);
        }

        /// <summary>
        /// Stores the reading and runs one step. btnInstrOK_Click advances the state right after
        /// sending the request, so the next step handles this reading.
        /// </summary>
        private void _packetHandler_PacketReadRawADCChannelReply(UInt16 rawADC)
        {
            _channelsRawADC = rawADC;
            RunStateMachine();
        }

        /// <summary>
        /// Stores the ranges and mode flags for all six channels and refreshes the grid. It does
        /// not touch the buttons or a step in progress.
        /// </summary>
        private void _packetHandler_PacketReadHardwareConfigReply(XL4PacketHandler.AnalogRange a1Range, bool a1Diff,
            XL4PacketHandler.AnalogRange a2Range, XL4PacketHandler.AnalogRange a3Range, bool a3Diff, XL4PacketHandler.AnalogRange a4Range, 
            XL4PacketHandler.AnalogRange a5Range, bool a5Input, XL4PacketHandler.AnalogRange a6Range, bool a6Input)
        {
            _axRange[0] = a1Range;
            _axRange[1] = a2Range;
            _axRange[2] = a3Range;
            _axRange[3] = a4Range;
            _axRange[4] = a5Range;
            _axRange[5] = a6Range;

            _a1Diff = a1Diff;
            _a3Diff = a3Diff;
            _a5Input = a5Input;
            _a6Input = a6Input;

            populateGrid();
        }

        /// <summary>
        /// Locks the grid so the channel cannot change mid-procedure; the lock is released when a
        /// procedure completes or is cancelled. Index 6 is the supply, outputs start at OutputLow,
        /// and inputs start at Zero. No reading is taken here because the first state only shows
        /// instructions.
        /// </summary>
        private void btnCalibrate_Click(object sender, EventArgs e)
        {
            pgSettings.Enabled = false;

            if (_channelBeingCalibrated == 6)
            {
                _acState = AnalogCalibState.Bat12V;
            }
            else if (IsChannelAnOutput(_channelBeingCalibrated))
            {
                _acState = AnalogCalibState.OutputLow;
            }
            else
            {
                _acState = AnalogCalibState.Zero;
            }

            RunStateMachine();
        }

        /// <summary>
        /// Only indexes 4 and 5 can be outputs, and only when their input flag is false; the supply
        /// index 6 never counts as an output.
        /// </summary>
        private bool IsChannelAnOutput(int channelNo)
        {
            if ((channelNo == 4 && !_a5Input) || (channelNo == 5 && !_a6Input))
                return true;
            else
                return false;
        }

        private void btnInstrCancel_Click(object sender, EventArgs e)
        {
            // Cancel leaves the state as it is. The next Calibrate click always restarts from the
            // first step for the selected channel. An output gets back the gain and offset it had
            // before its first step, and is driven back to zero.
            if (IsChannelAnOutput(_channelBeingCalibrated))
            {
                // Subtracting 4 selects the output slot. The restored pair is sent with the full
                // table set, and the output is then driven to zero.
                _anlOutGain[_channelBeingCalibrated - 4] = _savedOutGain;
                _anlOutOffset[_channelBeingCalibrated - 4] = _savedOutOffset;
                SendWriteAnalogCalibration();
                SendWriteAnalogOutput(_channelBeingCalibrated - 4, 0x0000);
            }
            pgSettings.Enabled = true;
            pnlInstruction.HidePanel();
        }

        /// <summary>
        /// Sends the locally held tables; the button is enabled again only when another calibration
        /// completes.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            btnUpdate.Enabled = false;
            SendWriteAnalogCalibration();
        }

        /// <summary>
        /// Handles one step per call. Each state uses the reading taken for it (raw ADC or the
        /// meter box) and shows the next instruction. On a failed check it shows an error and
        /// rewinds the state, so the next OK repeats the capture. The last state of each run stores
        /// the result, refreshes the grid, hides the panel and enables Update.
        /// </summary>
        private void RunStateMachine()
        {
            int gain;
            int offset;
            int tmpGain;
            int tmpOffsetA;
            int tmpOffsetB;
            int propIndex;
            string lowOutString;
            string highOutString;
            UInt16 lowOutTAO;
            UInt16 highOutTAO;
            double outTmpGain;
            double outTmpOffset;
            double outGain;
            double outOffset;

            switch (_acState)
            {
                // Analogue inputs
                case AnalogCalibState.Zero:
                    // This step only shows instructions; inputs use raw ADC readings, so the meter
                    // box is hidden.
                    lblInstrTitle.Text = string.Format("{0} - Step 1", _channelName);
                    lblInstr.Text = "Accurately apply Zero input to the required channel\nPress OK when ready.";

                    ShowPanelMeterEntry(false);
                    pnlInstruction.ShowPanel();
                    break;

                case AnalogCalibState.TenPC:
                    // The zero reading must fit in a byte because End stores it with a byte cast.
                    // On failure the state returns to Zero, so the next OK reads the zero input
                    // again.
                    if (_channelsRawADC > 255)
                    {
                        lblInstrTitle.Text = string.Format("{0} - Calibration Error", _channelName);
                        lblInstr.Text = "Zero value too high\nPress OK to try again";
                        pnlInstruction.ShowPanel();
                        _acState = AnalogCalibState.Zero;
                    }
                    else
                    {
                        _rawZero = _channelsRawADC;

                        lblInstrTitle.Text = string.Format("{0} - Step 2", _channelName);
                        lblInstr.Text = "Accurately apply 10% input to the required channel\nPress OK when ready.";

                        pnlInstruction.ShowPanel();
                    }
                    break;

                case AnalogCalibState.NinetyPC:
                    _rawTenPC = _channelsRawADC;

                    lblInstrTitle.Text = string.Format("{0} - Step 3", _channelName);
                    lblInstr.Text = "Accurately apply 90% input to the required channel\nPress OK when ready.";

                    pnlInstruction.ShowPanel();
                    break;

                case AnalogCalibState.End:
                    _rawNinetyPC = _channelsRawADC;

                    // Gain is a multiplier scaled by 10000, chosen so the 10%-to-90% span becomes
                    // 818 counts. For raw readings 100 and 900 the span is 800, giving 8180000 /
                    // 800 = 10225, a factor of 1.0225. A span of zero or less falls back to 10000.
                    gain = _rawNinetyPC - _rawTenPC;

                    if (gain > 0)
                    {
                        gain = 8180000 / gain;
                    }
                    else
                    {
                        gain = 10000;
                    }

                    // The 10% reading is scaled and compared with 102 counts; raw 100 with gain
                    // 10225 gives (int)102.25 = 102.
                    offset = (int)(_rawTenPC * (gain / 10000.0));

                    // A scaled reading more than 127 counts from 102 is rejected. The state
                    // returns to TenPC, so the next OK reads the 10% input again, and the one
                    // after reads the 90% input.
                    if (Math.Abs(offset - 102) > 127)
                    {
                        lblInstrTitle.Text = string.Format("{0} - Calibration Error", _channelName);
                        lblInstr.Text = "10% offset value too high\nPress OK to try again";
                        pnlInstruction.ShowPanel();
                        _acState = AnalogCalibState.TenPC;
                        break;
                    }
                    else
                    {
                        // The result is encoded in one byte. At or below the target it stores the
                        // shortfall (0–127); above the target it stores 128 plus the excess
                        // (129–255). In the example 102 stores 0.
                        if (offset <= 102)
                        {
                            offset = 102 - offset;
                        }
                        else
                        {
                            offset = offset - 102 + 128;
                        }
                    }

                    // The 90% reading is scaled and encoded the same way against 921: raw 900
                    // gives (int)920.25 = 920, which is stored as 1.
                    tmpOffsetA = (int)(_rawNinetyPC * (gain / 10000.0));

                    if (Math.Abs(tmpOffsetA - 921) > 127)
                    {
                        lblInstrTitle.Text = string.Format("{0} - Calibration Error", _channelName);
                        lblInstr.Text = "90% offset value too high\nPress OK to try again";
                        pnlInstruction.ShowPanel();
                        _acState = AnalogCalibState.TenPC;
                        break;
                    }
                    else
                    {
                        if (tmpOffsetA <= 921)
                        {
                            tmpOffsetA = 921 - tmpOffsetA;
                        }
                        else
                        {
                            tmpOffsetA = tmpOffsetA - 921 + 128;
                        }
                    }

                    // Two encodings on the same side of their targets are averaged, so (0 + 1) / 2
                    // = 0 in the example. Because both lie below 128 or both above 127, the
                    // average keeps the same side. Encodings on opposite sides give 0.
                    if (((offset > 127) && (tmpOffsetA > 127)) || ((offset < 128) && (tmpOffsetA < 128)))
                    {
                        offset = (offset + tmpOffsetA) / 2;
                    }
                    else
                    {
                        offset = 0;
                    }

                    // The result goes into the column of the channel's current range, so other
                    // range columns are left unchanged. Channels 1 and 3 in differential mode
                    // write the differential rows instead.
                    propIndex = rangeToIndex(_axRange[_channelBeingCalibrated]);

                    if (_channelBeingCalibrated == 0 && _a1Diff)
                    {
                        _anlDiffInZero[0, propIndex] = (byte)_rawZero;
                        _anlDiffInOffset[0, propIndex] = (byte)offset;
                        _anlDiffInGain[0, propIndex] = (UInt16)gain;
                    }
                    else if (_channelBeingCalibrated == 2 && _a3Diff)
                    {
                        _anlDiffInZero[1, propIndex] = (byte)_rawZero;
                        _anlDiffInOffset[1, propIndex] = (byte)offset;
                        _anlDiffInGain[1, propIndex] = (UInt16)gain;
                    }
                    else
                    {
                        _anlInZero[_channelBeingCalibrated, propIndex] = (byte)_rawZero;
                        _anlInOffset[_channelBeingCalibrated, propIndex] = (byte)offset;
                        _anlInGain[_channelBeingCalibrated, propIndex] = (UInt16)gain;
                    }

                    // These results stay local until Update RTU sends them.
                    populateGrid();

                    pnlInstruction.HidePanel();
                    pgSettings.Enabled = true;
                    btnUpdate.Enabled = true;
                    break;

                // Supply voltage
                case AnalogCalibState.Bat12V:
                    // Supply calibration uses two applied supply voltages and needs no meter
                    // entry.
                    lblInstrTitle.Text = string.Format("{0} - Step 1", _channelName);
                    lblInstr.Text = "Accurately apply 12.00 volts to the module's power supply terminals\nPress OK when ready.";

                    ShowPanelMeterEntry(false);
                    pnlInstruction.ShowPanel();
                    break;

                case AnalogCalibState.Bat24V:
                    _raw12V = _channelsRawADC;

                    lblInstrTitle.Text = string.Format("{0} - Step 2", _channelName);
                    lblInstr.Text = "Accurately apply 24.00 volts to the module's power supply terminals\nPress OK when ready.";

                    ShowPanelMeterEntry(false);
                    pnlInstruction.ShowPanel();
                    break;

                case AnalogCalibState.BatEnd:
                    _raw24V = _channelsRawADC;

                    // Uses the same scheme as the inputs with an 443-count target span. For raw
                    // readings 440 and 880 the span is 440, giving 4430000 / 440 = 10068, a factor
                    // of 1.0068.
                    tmpGain = _raw24V - _raw12V;

                    if (tmpGain > 0)
                    {
                        tmpGain = 4430000 / tmpGain;
                    }
                    else
                    {
                        tmpGain = 10000;
                    }

                    // The 12 V reading is scaled against 443: (int)(440 × 1.0068) = 442, which is
                    // stored as 1.
                    tmpOffsetA = (int)(_raw12V * (tmpGain / 10000.0));

                    if (Math.Abs(tmpOffsetA - 443) > 127)
                    {
                        lblInstrTitle.Text = string.Format("{0} - Calibration Error", _channelName);
                        lblInstr.Text = "12V offset value too high\nPress OK to try again";
                        pnlInstruction.ShowPanel();
                        // The state rewinds to Bat12V, so the next OK moves to Bat24V and
                        // recaptures the 12V input, then the 24V input, as a failed 10% or 90%
                        // check recaptures the 10% input above.
                        _acState = AnalogCalibState.Bat12V;
                        break;
                    }
                    else
                    {
                        if (tmpOffsetA <= 443)
                        {
                            tmpOffsetA = 443 - tmpOffsetA;
                        }
                        else
                        {
                            tmpOffsetA = tmpOffsetA - 443 + 128;
                        }
                    }

                    // The 24 V reading is scaled against 885: (int)(880 × 1.0068) = 885, which is
                    // stored as 0. The same-side average below then gives (1 + 0) / 2 = 0.
                    tmpOffsetB = (int)(_raw24V * (tmpGain / 10000.0));

                    if (Math.Abs(tmpOffsetB - 885) > 127)
                    {
                        lblInstrTitle.Text = string.Format("{0} - Calibration Error", _channelName);
                        lblInstr.Text = "24V offset value too high\nPress OK to try again";
                        pnlInstruction.ShowPanel();
                        _acState = AnalogCalibState.Bat12V;
                        break;
                    }
                    else
                    {
                        if (tmpOffsetB <= 885)
                        {
                            tmpOffsetB = 885 - tmpOffsetB;
                        }
                        else
                        {
                            tmpOffsetB = tmpOffsetB - 885 + 128;
                        }
                    }

                    if (((tmpOffsetA > 127) && (tmpOffsetB > 127)) || ((tmpOffsetA < 128) && (tmpOffsetB < 128)))
                    {
                        tmpOffsetA = (tmpOffsetA + tmpOffsetB) / 2;
                    }
                    else
                    {
                        tmpOffsetA = 0;
                    }

                    // The supply has no zero and a single range, so the result goes into row 6,
                    // column 0, with zero 0, which is the cell populateGrid reads back.
                    _anlInZero[_channelBeingCalibrated, 0] = (byte)0;
                    _anlInOffset[_channelBeingCalibrated, 0] = (byte)tmpOffsetA;
                    _anlInGain[_channelBeingCalibrated, 0] = (UInt16)tmpGain;

                    populateGrid();

                    pnlInstruction.HidePanel();
                    pgSettings.Enabled = true;
                    btnUpdate.Enabled = true;
                    break;

                // Analogue outputs
                case AnalogCalibState.OutputLow:
                    // Picks the low drive level and its label for the range; the default branch
                    // covers any other range.
                    switch (_axRange[_channelBeingCalibrated])
                    {
                        case XL4PacketHandler.AnalogRange.Range0to5V:
                            lowOutString = "1V";
                            lowOutTAO = 0x3333;     // 1V
                            break;

                        case XL4PacketHandler.AnalogRange.Range0to10V:
                            lowOutString = "2V";
                            lowOutTAO = 0x3333;     // 2V
                            break;

                        case XL4PacketHandler.AnalogRange.Range0to20mA:
                            lowOutString = "4mA";
                            lowOutTAO = 0x3333;     // 4mA
                            break;

                        default:
                            lowOutString = "4mA";
                            lowOutTAO = 0x0000;     // 4mA
                            break;
                    }

                    lblInstrTitle.Text = string.Format("{0} - Step 1", _channelName);
                    lblInstr.Text = "Outputting " + lowOutString + ", please enter meter reading and press OK when ready.";

                    // Shows and clears the meter box for the first reading.
                    ShowPanelMeterEntry(true);
                    txtMeter.Text = "";
                    pnlInstruction.ShowPanel();
                    txtMeter.Focus();

                    // Before the low level is driven, gain and offset for this output are set to
                    // 0xFFFF and the whole calibration set is sent. The meter readings are
                    // therefore taken with those values in place on the device. Cancel puts the
                    // saved values back.
                    _savedOutGain = _anlOutGain[_channelBeingCalibrated - 4];
                    _savedOutOffset = _anlOutOffset[_channelBeingCalibrated - 4];
                    _anlOutGain[_channelBeingCalibrated - 4] = (UInt16)0xFFFF;
                    _anlOutOffset[_channelBeingCalibrated - 4] = (UInt16)0xFFFF;
                    SendWriteAnalogCalibration();

                    SendWriteAnalogOutput(_channelBeingCalibrated - 4, lowOutTAO);
                    break;

                case AnalogCalibState.OutputHigh:
                    // Text that is not a number is refused, and the next OK reads the box again.
                    if (!double.TryParse(txtMeter.Text, out _userLowOutput))
                    {
                        lblInstrTitle.Text = string.Format("{0} - Calibration Error", _channelName);
                        lblInstr.Text = "Meter reading is not a number\nEnter the reading and press OK";
                        pnlInstruction.ShowPanel();
                        _acState = AnalogCalibState.OutputLow;
                        break;
                    }

                    // These range-to-level pairs are repeated in OutputEnd. They must match what
                    // was driven here, because the gain calculation uses them.
                    switch (_axRange[_channelBeingCalibrated])
                    {
                        case XL4PacketHandler.AnalogRange.Range0to5V:
                            highOutString = "4.5V";
                            highOutTAO = 0xE665;   // 4.5V
                            break;

                        case XL4PacketHandler.AnalogRange.Range0to10V:
                            highOutString = "8V";
                            highOutTAO = 0xCCCC;   // 8V
                            break;

                        case XL4PacketHandler.AnalogRange.Range0to20mA:
                            highOutString = "17mA";
                            highOutTAO = 0xD99A;   // 17mA
                            break;

                        default:
                            highOutString = "17mA";
                            highOutTAO = 0xD000;   // 17mA
                            break;
                    }

                    lblInstrTitle.Text = string.Format("{0} - Step 2", _channelName);
                    lblInstr.Text = "Outputting " + highOutString + ", please enter meter reading and press OK when ready.";

                    // Clears the box for the high reading; the low reading is already parsed.
                    txtMeter.Text = "";
                    pnlInstruction.ShowPanel();
                    txtMeter.Focus();

                    SendWriteAnalogOutput(_channelBeingCalibrated - 4, highOutTAO);
                    break;

                case AnalogCalibState.OutputEnd:
                    // On a bad high reading the state returns to OutputHigh, so the next OK comes
                    // straight back here and parses the box again while the high level is still
                    // driven.
                    if (!double.TryParse(txtMeter.Text, out _userHighOutput))
                    {
                        lblInstrTitle.Text = string.Format("{0} - Calibration Error", _channelName);
                        lblInstr.Text = "Meter reading is not a number\nEnter the reading and press OK";
                        pnlInstruction.ShowPanel();
                        _acState = AnalogCalibState.OutputHigh;
                        break;
                    }

                    // Converts the readings to output counts, with 65535 counts per range span: 5
                    // V, 10 V, 20 mA, or 16 mA above 4 mA for the default branch. outTmpGain is
                    // the measured count span and outTmpOffset is the measured low count.
                    switch (_axRange[_channelBeingCalibrated])
                    {
                        case XL4PacketHandler.AnalogRange.Range0to5V:
                            lowOutTAO = 0x3333;     // 1V
                            highOutTAO = 0xE665;    // 4.5V
                            outTmpGain = (_userHighOutput * 65535.0 / 5.0) - (_userLowOutput * 65535.0 / 5.0);
                            outTmpOffset = _userLowOutput * 65535.0 / 5.0;
                            break;

                        case XL4PacketHandler.AnalogRange.Range0to10V:
                            lowOutTAO = 0x3333;     // 2V
                            highOutTAO = 0xCCCC;   // 8V
                            outTmpGain = (_userHighOutput * 65535.0 / 10.0) - (_userLowOutput * 65535.0 / 10.0);
                            outTmpOffset = _userLowOutput * 65535.0 / 10.0;
                            break;

                        case XL4PacketHandler.AnalogRange.Range0to20mA:
                            lowOutTAO = 0x3333;     // 4mA
                            highOutTAO = 0xD99A;   // 17mA
                            outTmpGain = (_userHighOutput * 65535.0 / 20.0) - (_userLowOutput * 65535.0 / 20.0);
                            outTmpOffset = _userLowOutput * 65535.0 / 20.0;
                            break;

                        default:
                            lowOutTAO = 0x0000;     // 4mA
                            highOutTAO = 0xD000;   // 17mA 
                            outTmpGain = (_userHighOutput - 4.0) * 65535.0 / 16.0 - ((_userLowOutput - 4.0) * 65535.0 / 16.0);
                            outTmpOffset = ((_userLowOutput - 4.0) * 65535.0) / 16.0;
                            break;
                    }

                    // For 0–10 V with readings 2.0 and 8.0, the measured span is 52428 − 13107 =
                    // 39321. The drive span 0xCCCC − 0x3333 is also 39321, so the ratio is 1.0 and
                    // the offset is 13107 − 13107 = 0. Offsets beyond ±32767 are rejected.
                    if (Math.Abs(((outTmpGain / (highOutTAO - lowOutTAO)) * lowOutTAO) - outTmpOffset) > 32767)
                    {
                        lblInstrTitle.Text = string.Format("{0} - Calibration Error", _channelName);
                        lblInstr.Text = "Calculated offset value too large\nPress OK to try again";
                        pnlInstruction.ShowPanel();
                        // The state rewinds to OutputLow and the low reading goes back in the meter
                        // box, so the next OK moves to OutputHigh, keeps the low reading and
                        // repeats the high measurement.
                        _acState = AnalogCalibState.OutputLow;
                        txtMeter.Text = _userLowOutput.ToString();
                        break;
                    }

                    // Gain is the ratio of measured span to drive span, scaled by 10000, which
                    // gives 10000 in the example. Offset is the measured low count subtracted from
                    // the drive low scaled by that ratio.
                    outGain = (outTmpGain / (highOutTAO - lowOutTAO)) * 10000.0;
                    outOffset = ((outTmpGain / (highOutTAO - lowOutTAO)) * lowOutTAO) - outTmpOffset;

                    // A negative offset has 65535 added, so −10 is stored as 65525 in the unsigned
                    // field.
                    if (outOffset < 0)
                    {
                        outOffset = outOffset + 65535.0;
                    }

                    // Replaces the 0xFFFF values set in OutputLow, then writes all tables and
                    // returns the output to zero.
                    _anlOutGain[_channelBeingCalibrated - 4] = (UInt16)outGain;
                    _anlOutOffset[_channelBeingCalibrated - 4] = (UInt16)outOffset;

                    SendWriteAnalogCalibration();
                    SendWriteAnalogOutput(_channelBeingCalibrated - 4, 0x0000);

                    populateGrid();

                    pnlInstruction.HidePanel();
                    pgSettings.Enabled = true;
                    btnUpdate.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// For inputs, OK requests a raw reading for the channel and advances the state, and the
        /// reply runs the step. Outputs take their reading from the meter box, so the next step
        /// runs at once. Each press moves one enum member forward.
        /// </summary>
        private void btnInstrOK_Click(object sender, EventArgs e)
        {
            if (!IsChannelAnOutput(_channelBeingCalibrated))
            {
                // The supply uses channel number 6 in this request.
                _packetHandler.SendReadRawADCChannel((byte)_channelBeingCalibrated);
                _acState++;
            }
            else
            {
                _acState++;
                RunStateMachine();
            }
        }

        /// <summary>
        /// Shows or hides the meter label and box together; only output steps show them.
        /// </summary>
        private void ShowPanelMeterEntry(bool isDisplayed)
        {
            lblMeter.Visible = isDisplayed;
            txtMeter.Visible = isDisplayed;
        }
    }
}
