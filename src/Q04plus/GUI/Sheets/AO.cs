/*
 * Analogue output sheet. The constructor points the shared data poller at analogue outputs, and
 * GetPointCount sizes the sheet from the module's output count. Edited values are checked as
 * 16-bit unsigned numbers, then packed and written through the controller. The written data type
 * comes from the same view-type mapping as GetDataType.
 */
using System;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;

namespace Workbench.Q04plus.GUI.Sheets
{
    using DataType = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.DataType;

    /// <summary>
    /// Analogue output sheet. The base IO sheet supplies the layout and polling, and this class
    /// selects the analogue output data and writes edited values to the unit.
    /// </summary>
    public class AO : IO
    {
        public AO(Q04plus parent)
            : base(parent)
        {
            PointLabel = "Analogue Output";
            SheetTitle = "Analogue Outputs";
            // The base sheet polls whatever type and direction are set here, so these two lines
            // decide what the sheet shows.
            m_dataPoller.ADataType = DataPoller.IOType.Analogue;
            m_dataPoller.ADirection = DataPoller.Direction.Output;
        }

        /// <summary>
        /// Number of analogue outputs on the module, which sets how many points the sheet shows.
        /// </summary>
        override protected int GetPointCount(IOModule ioModule)
        {
            return ioModule.AO;
        }

        protected override IOPoint GetPointValue(String value)
        {
            return new AIOPoint(this.GetAnaloguePointValue(value));
        }

        protected override DataType GetDataType(DataPoller.DataViewType type)
        {
            switch (type)
            {
                case DataPoller.DataViewType.Real:
                    return DataType.TYPE_RAO;
                case DataPoller.DataViewType.Telemetry:
                    return DataType.TYPE_TAO;
                case DataPoller.DataViewType.Notional:
                    return DataType.TYPE_NAO;
                default:
                    // Any unlisted view type falls back to telemetry, the same as Telemetry
                    // itself.
                    return DataType.TYPE_TAO;
            }
        }

        protected override bool Validate(string value)
        {
            ushort u;
            // Only text that parses as 0 to 65535 passes. For example, "70000" and "-1" are
            // rejected, so every accepted value fits the ushort write buffer.
            return ushort.TryParse(value, out u);
        }

        protected override bool SetIOValues(DataPoller.DataViewType type, int start, int quantity, IOPoint[] values)
        {
            try
            {
                // The first quantity points are packed in order. Passing fewer points throws, and
                // the catch below reports that as a failed write.
                ushort[] buffer = new ushort[quantity];
                for (int x = 0; x < quantity; x++)
                    buffer[x] = (ushort)values[x].GetValue();

                Result result = m_controller.WriteAnalogueIO(GetDataType(type), start, quantity, buffer, null);

                return (!result.IsError());
            }
            catch (Exception)
            {
                // Any exception during packing or writing is reported as a failed write instead of
                // being passed to the caller.
                return false;
            }
        }

        protected override bool CanEditIO()
        {
            return true;
        }
    }
}
