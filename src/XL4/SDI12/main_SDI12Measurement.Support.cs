/*
 * Lets a property grid expand a Measurement and show a one-line summary for it: sensor 3,
 * measurement 1 and interval 60 give "3:1 sampled every 60 second(s)". Any other conversion is
 * left to the base converter.
 */
using System;
using System.ComponentModel;

namespace Workbench.XL4.SDI12
{
	public class MeasurementConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(Measurement))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is Measurement)
			{
				Measurement mv = (Measurement)value;
				return string.Format("{0}:{1} sampled every {2} second(s)", mv.SensorNumber, mv.MeasurementNumber, mv.SamplingInterval);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
