/*
 * Analogue-input sheet built on the IO sheet. It sets its labels and points its data poller at
 * analogue inputs. It takes the point count from the module's AI field, wraps parsed values in
 * AIOPoint, and maps the chosen data view to an analogue-input data type.
 */
using System;
using Workbench.Q04plus.Model;
using VellaZa.Controls;
using Workbench.Q04plus.GUI.Sheets;
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class AI : IO
    {
        public AI(Q04plus parent)
            : base(parent)
        {
            PointLabel = "Analogue Input";
            SheetTitle = "Analogue Inputs";
            m_dataPoller.ADataType = DataPoller.IOType.Analogue;
            m_dataPoller.ADirection = DataPoller.Direction.Input;

        }

        override protected int GetPointCount(IOModule ioModule)
        {
            return ioModule.AI;
        }

        protected override IOPoint GetPointValue(String value)
        {
            return new AIOPoint(this.GetAnaloguePointValue(value));
        }

        protected override DataType GetDataType(DataPoller.DataViewType type)
        {
            // The real, telemetry, notional and ADC views each pick their own type, and any other
            // view falls back to the telemetry type.
            switch (type)
            {
                case DataPoller.DataViewType.Real:
                    return DataType.TYPE_RAI;
                 case DataPoller.DataViewType.Telemetry:
                    return DataType.TYPE_TAI;
                case DataPoller.DataViewType.Notional:
                    return DataType.TYPE_NAI;
                case DataPoller.DataViewType.Adc:
                    return DataType.TYPE_ADC;
                default:
                    return DataType.TYPE_TAI;
            }
        }
     }
}
