using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// Base functionality for a point calibration
    /// </summary>
    public abstract class IOPointCalibration : IOPointConfiguration
    {
        #region Constructor(s)

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="schema"></param>
        public IOPointCalibration(Settings.Settings settings, Schema.Schema schema)
            :base(settings, schema)
        {        
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Fallback description for calibrations that do not supply their own.
        /// </summary>
        public override string GetDescription()
        {
            return("(Abstract) IO Point Calibration");
        }

        /// <summary>
        /// Determines whether the point calibration is valid
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            return (true);
        }
        #endregion
    }
}
