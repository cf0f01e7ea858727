/*
 * Shows the analogue outputs of every IO module in a property grid and keeps them current. Each
 * SingleAOPoint wraps an AnalogOutputData that holds the real value read from the unit and an
 * editable telemetry value. Selecting the sheet fetches the points from the parent, applies the
 * view mode, hooks each point's change event and rebuilds the grid; while online, a timer then
 * polls both sets of outputs every 300 ms. Read replies store values by position without raising
 * change events, while setting a telemetry value through its property raises the event and writes
 * the whole telemetry array back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
    /// <summary>
    /// Parameterless notification, raised when a point's telemetry value is set through its
    /// property.
    /// </summary>
    public delegate void AODPropertyChangedDelegate();

    public class AnalogOutputData
    {
        /// <summary>
        /// Backing delegate for the custom event; the TelemetryState setter invokes it directly.
        /// </summary>
        private AODPropertyChangedDelegate _aodPropertyChanged; //the event

        // synchronized to remove any troubles with unsubscribe
        public event AODPropertyChangedDelegate AODPropertyChanged
        {
            // Synchronized accessors lock on the instance, so concurrent add and remove calls
            // cannot lose a handler from the combined delegate.
            [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _aodPropertyChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _aodPropertyChanged -= value; }
        }

        /// <summary>
        /// Value last read from the unit's real outputs; setting it raises no notification.
        /// </summary>
        private int _realState = 0;

        public int RealState
        {
            get
            {
                return _realState;
            }
            set
            {
                _realState = value;
            }
        }

        private int _telemetryState = 0;
        /// <summary>
        /// The display mode type comes from the analogue inputs sheet; this sheet copies its own
        /// mode into each point.
        /// </summary>
        private sheetAnalogInputs.ViewAnalogAs _viewAs = sheetAnalogInputs.ViewAnalogAs.Raw;
        private bool _isOutput = true;
        /// <summary>
        /// Only SingleAOPoint.SetMasterRange sets this, together with Range.
        /// </summary>
        private bool _isMasterRTU = false;
        private Comms.XL4.XL4PacketHandler.AnalogRange _range;

        public int TelemetryState
        {
            get
            {
                return _telemetryState;
            }
            set
            {
                _telemetryState = value;

                // Every set through this property, for example an edit in the grid, notifies the
                // subscribers; the null check covers points that have no subscriber yet.
                if (_aodPropertyChanged != null)
                {
                    _aodPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Stores a value from the unit without raising the event, so a poll reply does not trigger
        /// a write of the same values back.
        /// </summary>
        public void SetTelemetry(int value)
        {
            _telemetryState = value;
        }

        public sheetAnalogInputs.ViewAnalogAs ViewAs
        {
            get
            {
                return _viewAs;
            }
            set
            {
                _viewAs = value;
            }
        }

        public bool IsOutput
        {
            get
            {
                return _isOutput;
            }
            set
            {
                _isOutput = value;
            }
        }

        public bool IsMaster
        {
            get
            {
                return _isMasterRTU;
            }
            set
            {
                _isMasterRTU = value;
            }
        }

        public Comms.XL4.XL4PacketHandler.AnalogRange Range
        {
            get
            {
                return _range;
            }
            set
            {
                _range = value;
            }
        }
    }

    public class SingleAOPoint
    {
        private string _ioModule = "-";
        private int _id;

        AnalogOutputData _aoData;

        /// <summary>
        /// The type converter and editor attributes decide how the grid shows and edits each
        /// point's data.
        /// </summary>
        [TypeConverter(typeof(AnalogOutputsTypeConverter)), Editor(typeof(AnalogOutputsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public AnalogOutputData AOState
        {
            get { return _aoData; }
            set { _aoData = value; }
        }

        public SingleAOPoint(string ModuleName, int ModuleAddr)
        {
            // For example, module "X" at address 3 gives "X (Addr:3)"; BuildGrid starts a new
            // category whenever this text differs from the previous point's.
            _ioModule = ModuleName + " (Addr:" + ModuleAddr + ")";
            _aoData = new AnalogOutputData();
        }

        /// <summary>
        /// The IO Module populates this value so we know which module to 
        /// behave based upon when displaying analog outputs.
        /// </summary>
        public string IOModule()
        {
            return _ioModule;
        }

        public void SetRealState(int newState)
        {
            _aoData.RealState = newState;
        }

        public void SetTelemetryState(int newState)
        {
            _aoData.SetTelemetry(newState);
        }

        public void SetMasterRange(Comms.XL4.XL4PacketHandler.AnalogRange range)
        {
            // Marks the point as belonging to a master unit; no member here clears the flag again.
            _aoData.IsMaster = true;
            _aoData.Range = range;
        }

        public bool IsOutput
        {
            get
            {
                return _aoData.IsOutput;
            }
            set
            {
                _aoData.IsOutput = value;
            }
        }

        /// <summary>
        /// BuildGrid sets this to the grid row id of the point.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
    }
    /// <summary>
    /// Analogue outputs sheet: polls the real and telemetry outputs of every IO module while
    /// selected, shown metered, as a percentage or raw; editing a point writes all telemetry
    /// outputs to the unit.
    /// </summary>
    public class sheetAnalogOutputs : CustomSheetBase
    {
        private System.ComponentModel.IContainer components = null;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RadioButton rbMetered;
        private System.Windows.Forms.RadioButton rbPercentage;
        private System.Windows.Forms.RadioButton rbRaw;

        private guiXL4 _parent;
        private Comms.XL4.XL4PacketHandler _packetHandler;

        /// <summary>
        /// Replies and writes match entries to array slots by index, so entry i stands for output
        /// i.
        /// </summary>
        private SingleAOPoint[] _aoPoints;

        private Timer _tmrRefreshIO;

        private sheetAnalogInputs.ViewAnalogAs _viewAs;

        public sheetAnalogOutputs(guiXL4 Parent, Comms.XL4.XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _parent = Parent;
            _packetHandler = pktHandler;

            pgSettings.CommentsVisibility = false;
            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;

            rbMetered.Checked = true;

            _tmrRefreshIO = new Timer();
            // Poll period in milliseconds; the timer stays stopped until the sheet is selected
            // while online.
            _tmrRefreshIO.Interval = 300;
            _tmrRefreshIO.Tick += _tmrRefreshIO_Tick;
            _tmrRefreshIO.Stop();

            _packetHandler.PacketReadRAOReply += _packetHandler_PacketReadRAOReply;
            _packetHandler.PacketReadTAOReply += _packetHandler_PacketReadTAOReply;
        }

        override public void SheetSelected()
        {
            // Passed by ref, so the parent may replace the array; the loop below then works on
            // whatever array it leaves.
            _parent.UpdateAOInformation(ref _aoPoints);

            for (int i = 0; i < _aoPoints.GetLength(0); i++)
            {
                _aoPoints[i].AOState.ViewAs = _viewAs;
                // From here on, setting any point's telemetry value calls SendAnalogOutputs.
                _aoPoints[i].AOState.AODPropertyChanged += SendAnalogOutputs;
            }

            BuildGrid();

            // Polling starts only when online; each tick checks again because the connection can
            // drop while the timer runs.
            if (_parent.IsOnline)
            {
                _tmrRefreshIO.Start();
            }
        }

        override public void SheetDeselected()
        {
            _tmrRefreshIO.Stop();
        }

        private void BuildGrid()
        {
            // Categories and properties share one id sequence; two points in module A and one in B
            // give A=1, its points 2 and 3, B=4 and its point 5.
            int IDCount = 1;
            int itemID = 1;
            String module = "";
            VisualHint.SmartPropertyGrid.PropertyEnumerator g = null;
            int moduleNo = 1;

            pgSettings.Clear();

            for (int i = 0; i < _aoPoints.GetLength(0); i++)
            {
                // Grouping assumes that points of one module are adjacent; a module name that
                // recurs later would open a second category.
                if (_aoPoints[i].IOModule() != module)
                {
                    module = _aoPoints[i].IOModule();
                    g = pgSettings.AppendRootCategory(IDCount++, module);
                    moduleNo = 1;
                }

                _aoPoints[i].Id = IDCount;
                // itemID counts across all modules, while moduleNo restarts at 1 in each category.
                pgSettings.AppendProperty(g, IDCount++, String.Format("Analogue Output:{0} (module offset:{1})", itemID, moduleNo), _aoPoints[i], "AOState", "");
                moduleNo++;
                itemID++;
            }
        }

        private void _tmrRefreshIO_Tick(object sender, EventArgs e)
        {
            if (_parent.IsOnline)
            {
                // Both requests go out on every tick; the replies come back through the two
                // handlers subscribed in the constructor.
                _packetHandler.SendReadRAOs();
                _packetHandler.SendReadTAOs();
            }
        }

        private void ViewAsChanged(object sender, EventArgs e)
        {
            // This runs for every radio button change, including the one being unchecked, so the
            // mode is read from the checked states rather than from the sender.
            if (rbMetered.Checked)
            {
                _viewAs = sheetAnalogInputs.ViewAnalogAs.Metered;
            }
            else if (rbPercentage.Checked)
            {
                _viewAs = sheetAnalogInputs.ViewAnalogAs.Percentage;
            }
            else
            {
                _viewAs = sheetAnalogInputs.ViewAnalogAs.Raw;
            }

            // Before the first selection there are no points; the mode is kept and applied when
            // SheetSelected runs.
            if (_aoPoints != null)
            {
                for (int i = 0; i < _aoPoints.GetLength(0); i++)
                {
                    _aoPoints[i].AOState.ViewAs = _viewAs;
                }

                pgSettings.Refresh();
            }
        }

        public int LoadRTUData()
        {
            return (0);
        }

        public void LoadComplete()
        {
        }

        void _packetHandler_PacketReadRAOReply(UInt16[] aoPoints)
        {
            // Stops at the shorter of the reply and the point array, so surplus values or points
            // are ignored, and a null on either side skips the loop.
            for (int i = 0; aoPoints != null && _aoPoints != null && i < aoPoints.GetLength(0) && i < _aoPoints.GetLength(0); i++)
            {
                // Real values are stored without a redraw; the telemetry reply handler refreshes
                // the grid.
                _aoPoints[i].SetRealState(aoPoints[i]);
            }
        }

        void _packetHandler_PacketReadTAOReply(UInt16[] aoPoints)
        {
            for (int i = 0; aoPoints != null && _aoPoints != null && i < aoPoints.GetLength(0) && i < _aoPoints.GetLength(0); i++)
            {
                // Uses SetTelemetryState, so no change event fires and nothing is written back.
                _aoPoints[i].SetTelemetryState(aoPoints[i]);
            }

            pgSettings.Refresh();
        }

        /// <summary>
        /// Writes every telemetry output; slots past the last point go out as zero.
        /// </summary>
        private void SendAnalogOutputs()
        {
            // The array length is fixed by the packet handler's constant; points beyond it are not
            // sent.
            ushort[] aoPoints = new ushort[Comms.XL4.XL4PacketHandler.MAX_ANL_OUT];

            for (int i = 0; i < aoPoints.GetLength(0) && i < _aoPoints.GetLength(0); i++)
            {
                // In the default unchecked context, the cast keeps only the low 16 bits of the int
                // value.
                aoPoints[i] = (ushort)_aoPoints[i].AOState.TelemetryState;
            }

            _packetHandler.SendWriteTAOs(aoPoints);
            pgSettings.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.lblTitle = new System.Windows.Forms.Label();
            this.rbMetered = new System.Windows.Forms.RadioButton();
            this.rbPercentage = new System.Windows.Forms.RadioButton();
            this.rbRaw = new System.Windows.Forms.RadioButton();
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
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 363);
            this.pgSettings.TabIndex = 4;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(155, 16);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "View Analogue Outputs";
            // 
            // rbMetered
            // 
            this.rbMetered.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbMetered.AutoSize = true;
            this.rbMetered.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbMetered.Location = new System.Drawing.Point(242, 6);
            this.rbMetered.Name = "rbMetered";
            this.rbMetered.TabIndex = 1;
            this.rbMetered.Text = "Metered";
            this.rbMetered.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // rbPercentage
            // 
            this.rbPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbPercentage.AutoSize = true;
            this.rbPercentage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbPercentage.Location = new System.Drawing.Point(321, 6);
            this.rbPercentage.Name = "rbPercentage";
            this.rbPercentage.TabIndex = 2;
            this.rbPercentage.Text = "Percentage";
            this.rbPercentage.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // rbRaw
            // 
            this.rbRaw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbRaw.AutoSize = true;
            this.rbRaw.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbRaw.Location = new System.Drawing.Point(419, 6);
            this.rbRaw.Name = "rbRaw";
            this.rbRaw.TabIndex = 3;
            this.rbRaw.Text = "Raw";
            this.rbRaw.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // sheetAnalogOutputs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbRaw);
            this.Controls.Add(this.rbPercentage);
            this.Controls.Add(this.rbMetered);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetAnalogOutputs";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
