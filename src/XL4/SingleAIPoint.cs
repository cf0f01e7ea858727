using Workbench.HandlerBase;
using Comms.XL4;

namespace Workbench.XL4
{
    /// <summary>
    /// One analogue point showing its real and telemetry values in raw, percentage or metered form.
    /// </summary>
    public class SingleAIPoint
    {
        private string _ioModule = "-";
        private int _realState = 0;
        private int _telemetryState = 0;

        private sheetAnalogInputs.ViewAnalogAs _viewAs = sheetAnalogInputs.ViewAnalogAs.Raw;
        
        /// <summary>
        /// The range only matters once SetMasterRange has been called. Until then, metered view
        /// shows "N/A".
        /// </summary>
        private XL4PacketHandler.AnalogRange _range = XL4PacketHandler.AnalogRange.RangeOffline;
        private bool _isMasterRTU = false;
        private bool _isDifferential = false;
        private bool _isOutput = false;

        public SingleAIPoint(string ModuleName, int ModuleAddr)
        {
            _ioModule = string.Format("{0} (Addr:{1})", ModuleName, ModuleAddr);
        }

        /// <summary>
        /// Retrieves the name of the physical IO module that is mapped to this point. 
        /// </summary>
        /// <returns>Returns the name of the physical IO module that is mapped to this point.</returns>
        public string IOModule()
        {
            return _ioModule;
        }

        public bool IsOutput
        {
            get { return _isOutput; }
            set { _isOutput = value; }
        }

        public bool IsDifferential
        {
            get { return _isDifferential; }
            set { _isDifferential = value; }
        }

        /// <summary>
        /// Updates the real RAI value for this point.
        /// </summary>
        /// <param name="newState">The new real state for this point.</param>
        public void SetRealState(int newState)
        {
            _realState = newState;
        }

        /// <summary>
        /// Updates the telemetry RAI value for this point.
        /// </summary>
        /// <param name="newState">The new telemetry state for this point.</param>
        public void SetTelemetryState(int newState)
        {
            _telemetryState = newState;
        }

        public sheetAnalogInputs.ViewAnalogAs ViewAs
        {
            set { _viewAs = value; }
        }

        public void SetMasterRange(XL4PacketHandler.AnalogRange range)
        {
            _isMasterRTU = true;
            _range = range;
        }

        public string aiState
        {
            get
            {
                // Differential and output points are never formatted, whatever view is selected.
                if (_isDifferential || _isOutput)
                    return "N/A";

                switch (_viewAs)
                {
                    case sheetAnalogInputs.ViewAnalogAs.Metered:
                        if (!_isMasterRTU)
                            return "N/A";

                        // Current ranges are labelled mA and every other range is labelled V. The
                        // conversion itself is done by AnalogRawToMetered.
                        if (_range == XL4PacketHandler.AnalogRange.Range0to20mA || _range == XL4PacketHandler.AnalogRange.Range4to20mA)
                            return string.Format("{0:0.0}mA Real;    {1:0.0}mA Telemetry", CustomSheetBase.AnalogRawToMetered(_range, _realState), CustomSheetBase.AnalogRawToMetered(_range, _telemetryState));
                        return string.Format("{0:0.0}V Real;    {1:0.0}V Telemetry", CustomSheetBase.AnalogRawToMetered(_range, _realState), CustomSheetBase.AnalogRawToMetered(_range, _telemetryState));
                    case sheetAnalogInputs.ViewAnalogAs.Percentage:
                        return string.Format("{0:0.0}% Real;    {1:0.0}% Telemetry", CustomSheetBase.AnalogRawToPercentage(_realState), CustomSheetBase.AnalogRawToPercentage(_telemetryState));
                    default:
                        // The raw view prints the stored integers without scaling.
                        return string.Format("{0} Real;    {1} Telemetry", _realState, _telemetryState);
                }
            }
        }
    }
}
