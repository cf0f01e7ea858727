/*
 * Turns an AnalogOutputData into the one line of text the property grid shows for an analogue
 * channel, using the sheet's chosen view. Channels that are not outputs show "N/A". In metered
 * view, non-master channels also show "N/A", and the others give milliamps for the two current
 * ranges or volts for any other range. The percentage and raw views show both the real and the
 * telemetry value.
 */
using System;
using System.ComponentModel;
using Comms.XL4;
using Workbench;
using Workbench.HandlerBase;
using VisualHint.SmartPropertyGrid;

namespace Workbench.XL4
{
    /// <summary>
    /// Class for all custom conversions for XL4 RTU
    /// </summary>
    public class AnalogOutputsTypeConverter : TypeConverter
    {
        public override
        object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            // Any value that is not an AnalogOutputData throws InvalidCastException. The culture
            // and the destination type are not used, and a string is always returned.
            AnalogOutputData aitem = (AnalogOutputData)value;

            if (!aitem.IsOutput) // element is of type analog input ie do not support outputs
            {
                return "N/A";
            }

            switch (aitem.ViewAs)
            {
                case sheetAnalogInputs.ViewAnalogAs.Metered:
                    // Metered text needs the master's range, so only master channels are
                    // converted.
                    if (!aitem.IsMaster)
                    {
                        return "N/A";
                    }
                    else if (aitem.Range == XL4PacketHandler.AnalogRange.Range0to20mA ||
                             aitem.Range == XL4PacketHandler.AnalogRange.Range4to20mA)
                    {
                        // Both the real and the telemetry states pass through the same range
                        // conversion and are shown with one decimal place.
                        return 
                            String.Format("{0:0.0}mA Real;    {1:0.0}mA Telemetry",
                                          CustomSheetBase.AnalogRawToMetered(aitem.Range, aitem.RealState),
                                          CustomSheetBase.AnalogRawToMetered(aitem.Range, aitem.TelemetryState));
                    }
                    else
                    {
                        return
                            String.Format("{0:0.0}V Real;    {1:0.0}V Telemetry",
                                          CustomSheetBase.AnalogRawToMetered(aitem.Range, aitem.RealState),
                                          CustomSheetBase.AnalogRawToMetered(aitem.Range, aitem.TelemetryState));
                    }
                // This view ignores the range and the master flag, and converts each state with
                // one decimal place.
                case sheetAnalogInputs.ViewAnalogAs.Percentage:
                    return
                        String.Format("{0:0.0}% Real;    {1:0.0}% Telemetry",
                                      CustomSheetBase.AnalogRawToPercentage(aitem.RealState),
                                      CustomSheetBase.AnalogRawToPercentage(aitem.TelemetryState));
                default:
                    // Any other view shows the raw real and telemetry states without conversion.
                    return String.Format("{0} Real;    {1} Telemetry", aitem.RealState, aitem.TelemetryState);
            };
        }
    }
}
