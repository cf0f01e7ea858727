
namespace Workbench.XL4
{
    /// <summary>
    /// Used on the DigitalOutput Tab, for the command column.
    /// </summary>
    public class SingleDOPoint
    {

        #region Members

        string _ioModule = "-";
        int _realState;
        int _telemetryState;
        int _id;

        #endregion

        #region Construction

        /// <summary>
        /// Creates a point for the given module.
        /// </summary>
        /// <param name="ModuleName"></param>
        /// <param name="ModuleAddr"></param>
        public SingleDOPoint(string ModuleName, int ModuleAddr)
        {
            // e.g. name "Q26" and address 3 give "Q26 (Addr:3)".
            this._ioModule = string.Format("{0} (Addr:{1})", ModuleName, ModuleAddr);
        }

        #endregion
        public string doState
        {
            // Assignments are ignored. The text is built from both states, e.g. real 1 and
            // telemetry 0 give "1 Real;    0 Telemetry".
            set { }
            get
            {
                return string.Format("{0} Real;    {1} Telemetry",
                    this._realState, this._telemetryState);
            }
        }
        /// <summary>
        /// Telemetry state of the output.
        /// </summary>
        public int TelemetryState
        {
            // Read-only here; SetTelemetryState is the only writer.
            get { return _telemetryState; }
        }


        /// <summary>
        /// Module name and address.
        /// </summary>
        /// <returns></returns>
        public string IOModule()
        {
            return this._ioModule;
        }

        /// <summary>
        /// Sets the real state.
        /// </summary>
        /// <param name="newState"></param>
        public void SetRealState(int newState)
        {
            this._realState = newState;
        }

        /// <summary>
        /// Sets the telemetry state.
        /// </summary>
        /// <param name="newState"></param>
        public void SetTelemetryState(int newState)
        {
            this._telemetryState = newState;
        }

        /// <summary>
        /// Command index.
        /// </summary>
        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }
    }
}
