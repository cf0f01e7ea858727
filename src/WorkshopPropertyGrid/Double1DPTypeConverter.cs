using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace  WorkshopPropertyGrid
{
    /// <summary>
    /// Inherits TypeConverter class.
    /// </summary>
	public class Double1DPTypeConverter : TypeConverter
	{	
        // Overrides the CanConvertFrom method of TypeConverter.
        // The ITypeDescriptorContext interface provides the context for the
        // conversion. Typically, this interface is used at design time to 
        // provide information about the design-time container.
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
        // Overrides the CanConvertTo method of TypeConverter.
        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        // Overrides the ConvertFrom method of TypeConverter.
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Text that cannot be parsed turns into 0 without any error being shown. The parse
            // uses the current culture and ignores the culture argument.
            if (value.GetType() == typeof(string))
            {
                double d=0;
                double.TryParse(value.ToString(),out d);
                return d;
            }
            return base.ConvertFrom(context, culture, value);
        }
        // Overrides the ConvertTo method of TypeConverter.
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            // The value is always cast to double, whatever destinationType is asked for.
            double d = (double)value;
            return String.Format("{0:0.0}", d);
        }
	}
}
