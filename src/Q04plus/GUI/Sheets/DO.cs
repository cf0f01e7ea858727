/*
 * Configures an IO sheet for digital outputs. The constructor sets the labels and points the
 * shared poller at digital output data. The overrides accept only "0" or "1", report no raw
 * values, take the point count from the module's DO field and allow editing. To write a point,
 * SetIOValues widens the request to whole bytes and fills a bool buffer from the cached read
 * values of the chosen data type. It then overwrites the one target bit and sends the buffer
 * through the controller, so neighbouring outputs are resent unchanged.
 */
using System;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets
{
	using RtuIO = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;
	using Request = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.Request;

	public class DO : IO
	{
        public DO(Q04plus parent) : base(parent)
		{
            PointLabel = "Digital Output";
            
            SheetTitle = "Digital Outputs";

            // These two poller settings select which kind of point the base sheet polls, so they
            // must match the data types that GetDataType returns.
            m_dataPoller.ADataType = DataPoller.IOType.Digital;
            m_dataPoller.ADirection = DataPoller.Direction.Output;
		}


        /// <summary>
        /// Accepts only the exact strings "0" and "1"; " 1", "true" and "" are all rejected.
        /// </summary>
        protected override bool Validate(string value)
        {
            // Check for valid
            if (value == "0" || value == "1")
                return true;

            return false;
        }


        protected override bool HasRawValues()
        {
            return false;
        }

        protected override int GetPointCount(IOModule ioModule)
        {
            return ioModule.DO;
        }

        protected override IOPoint GetPointValue(string value)
        {
            var point = new DIOPoint((byte)GetDigitalPointValue(value));

            return point;
        }


        /// <summary>
        /// Maps the view type to the output data type used both as the cache key and in the write
        /// request; any type not listed falls back to telemetry.
        /// </summary>
        protected override RtuIO.DataType GetDataType(DataPoller.DataViewType type)
        {
            switch (type)
            {
                case DataPoller.DataViewType.Real:
                    return RtuIO.DataType.TYPE_RDO;
                case DataPoller.DataViewType.Telemetry:
                    return RtuIO.DataType.TYPE_TDO;
                case DataPoller.DataViewType.Notional:
                    return RtuIO.DataType.TYPE_NDO;
                default:
                    return RtuIO.DataType.TYPE_TDO;
            }
        }

        /// <summary>
        /// Returns false on a controller error and also on any exception, such as a cache that
        /// lacks the data type or has too few entries for the widened range.
        /// </summary>
        protected override bool SetIOValues(DataPoller.DataViewType type, int start, int quantity, IOPoint[] values)
        {
            try
            {
                // The range is widened to byte boundaries; with a factor of 8, start 10 and
                // quantity 1 give actualStart 8, an end of 16 and actualQuantity 8.
                var actualStart = RoundDownToNextMultiple((ushort)start, Request.NumOfDigitalsPerByte);
                var roundedEndPos = RoundUpToNextMultiple((ushort)(start + quantity), Request.NumOfDigitalsPerByte);

                ushort actualQuantity = (ushort)(roundedEndPos - actualStart);

                // Offset into the cached read values, which start at m_cacheStart; the other bits
                // in the byte are resent with their last read values of the written data type, so
                // only the target point changes.
                var cacheStart = (int)actualStart - m_cacheStart;

                bool[] buffer = new bool[actualQuantity];
                for (int x = 0; x < actualQuantity; x++)
                    buffer[x] = (m_readValues[GetDataType(type)][cacheStart + x].GetValue() == 0) ? false : true;

                // Only values[0] is written, at the target's offset inside the widened range (10 -
                // 8 = 2 in the example above), after the other bits were filled from the cache.
                buffer[start - actualStart] = (values[0].GetValue() == 0) ? false : true;
     
                RtuIO.DataType dataType = GetDataType(type);

                Result result = m_controller.WriteDigitalIO(dataType, actualStart, actualQuantity, buffer, null);

                return (!result.IsError());
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override bool CanEditIO()
        { 
            return true; 
        }


        /// <summary>
        /// Truncating integer division rounds down: 13 with factor 8 gives 8, and 16 stays 16. A
        /// factor of 0 is treated as 1 so the division cannot fail.
        /// </summary>
        private ushort RoundDownToNextMultiple(ushort value, ushort factor)
        {
            if (factor == 0)
                factor = 1;

            int newValue = (((int)(value / factor)) * factor);

            return (ushort)newValue;
        }


        /// <summary>
        /// Ceiling of the real quotient rounds up: 13 with factor 8 gives 16, and 16 stays 16. A
        /// result above 65535 wraps when it is cast back to ushort.
        /// </summary>
        private ushort RoundUpToNextMultiple(ushort value, ushort factor)
        {
            if (factor == 0)
                factor = 1;

            int newValue = ((int)(Math.Ceiling((double)value / (double)factor)) * factor);

            return (ushort)newValue;
        }


    }
}
