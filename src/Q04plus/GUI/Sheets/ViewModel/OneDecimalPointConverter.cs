using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    /// <summary>
    /// Max 1 digit after the decimal point.
    /// </summary>
    internal class OneDecimalPointConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of a float type.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context. </param>
        /// <param name="sourceType">A Type that represents the type you want to convert from.</param>
        /// <returns>true, if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only float sources are accepted; other source types fall back to the base
            // converter's answer.
            return sourceType == typeof(float);
        }

        /// <summary>
        /// Converts the given type to a string with one decimal place.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context. </param>
        /// <param name="culture">An IFormatProvider that specifies the locale information (e.g., language and country/region) for the type convertion.</param>
        /// <param name="value">The value to convert to the destinationType.</param>
        /// <param name="destinationType">The type to convert the value parameter to.</param>
        /// <returns>An object that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a float going to string is formatted here; any other pair goes to the base
            // conversion.
            if (destinationType == typeof(string) && (value is float))
            {
                // "N1" rounds to one decimal place and adds group separators from the culture, so
                // 1234.56 becomes "1,234.6" in an English culture.
                string formatted = ((float)value).ToString("N1", culture.NumberFormat);
                return formatted;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
