using System;
using System.ComponentModel;

namespace Workbench.XL4
{
    public delegate void AODPropertyChangedDelegate();

    public class AnalogOutputData
    {
        /// <summary>
        /// Raised only by the TelemetryState setter. RealState, SetTelemetry and the other setters
        /// change values silently.
        /// </summary>
        private AODPropertyChangedDelegate _aodPropertyChanged; //the event

        // synchronized to remove any troubles with unsubscribe
        public event AODPropertyChangedDelegate AODPropertyChanged
        {
            // Synchronized locks the instance, so add and remove cannot interleave from different
            // threads. Invoking the event elsewhere is not locked.
            [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _aodPropertyChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(
             System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _aodPropertyChanged -= value; }
        }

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
        private sheetAnalogInputs.ViewAnalogAs _viewAs = sheetAnalogInputs.ViewAnalogAs.Raw;
        private bool _isOutput = true;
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

                // The field is checked before the call so that setting the value with no
                // subscribers does nothing.
                if (_aodPropertyChanged != null)
                {
                    _aodPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Sets the telemetry value without raising AODPropertyChanged. This is used for updates
        /// that come from the device, so that handlers only fire on property-set edits.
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
        /// The grid uses these converter and editor types to display and edit the nested data in
        /// place.
        /// </summary>
        [TypeConverter(typeof(AnalogOutputsTypeConverter)), Editor(typeof(AnalogOutputsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public AnalogOutputData AOState
        {
            get { return _aoData; }
            set { _aoData = value; }
        }

        public SingleAOPoint(string ModuleName, int ModuleAddr)
        {
            // Fixed text for display, for example "IO8 (Addr:3)". It cannot be changed after
            // construction.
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
            // Setting a range always marks the point as master as well. There is no call here that
            // clears IsMaster.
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
}
