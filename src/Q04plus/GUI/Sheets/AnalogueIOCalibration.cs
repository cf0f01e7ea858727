/*
 * Builds the analogue calibration sheet on top of IOCalibration. It fills the grid with the RTU
 * model's analogue input and output calibration lists, and it answers the base class's point
 * lookups from the input list.
 */
using System.Collections.Generic;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using RtuSpecificModel = Workbench.Q04plus.Model.RtuSpecific;
using AIOPointCalibrationModel = Workbench.Q04plus.Model.AIOPointCalibration;
using IOPointConfigurationModel = Workbench.Q04plus.Model.IOPointConfiguration;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class AnalogueIOCalibration : IOCalibration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Workbench.Q04plus.GUI.Sheets.AnalogueIOCalibration"/> class.
        /// </summary>
        public AnalogueIOCalibration(Q04plus parent, Model.Schema.Schema schema, int pollingInterval)
            : base(parent, schema, pollingInterval)
        {
            // The ADC is read as an input for both lists, as on the AI and AO calibration sheets.
            m_poller.ADirection = DataPoller.Direction.Input;
        }

        protected override string GetSheetTitle()
        {
            return "Analogue IO Calibration";
        }

        /// <summary>
        /// The viewMode argument is not used: both lists are drawn in View mode, so their reading
        /// rows don't get the "editbutton" feel that AppendIOPoint gives in Calibrate mode.
        /// </summary>
        protected override void PopulateView(RtuSpecificModel configuration, ViewMode viewMode)
        {
            pgSettings.Clear();
            DrawIOList(configuration.RAICalibration, "Analogue Inputs", "Analogue Input", ViewMode.View);
            DrawIOList(configuration.RAOCalibration, "Analogue Outputs", "Analogue Output", ViewMode.View);
        }

        /// <summary>
        /// The index comes from the base class's decoding of grid property ids. It is looked up in
        /// RAICalibration, and the "as" cast yields null for an entry that is not an
        /// AIOPointCalibration.
        /// </summary>
        protected override AIOPointCalibrationModel GetPointReference(int idx)
        {
            RtuSpecificModel data = ef.Model as RtuSpecificModel;
            AIOPointCalibrationModel value = data.RAICalibration[idx] as AIOPointCalibrationModel;
            return value;
        }

        /// <summary>
        /// OnCalibration_Click uses this same input list to take its backup value.
        /// </summary>
        protected override List<IOPointConfigurationModel> GetPointsCollection()
        {
            RtuSpecificModel data = ef.Model as RtuSpecificModel;
            return data.RAICalibration;
        }
    }
}
