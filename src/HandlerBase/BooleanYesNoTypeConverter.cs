/*
 * Lets a bool show as Yes or No, and turns text back into a bool by comparing it to Yes without
 * regard to case.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Workbench.HandlerBase
{
    /// <summary>
    /// Shows a bool as "Yes" or "No", and reads those words back.
    /// </summary>
    public class BooleanYesNoTypeConverter : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? "Yes" : "No";
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Any other string, including No, empty text or a misspelling, becomes false rather
            // than an error.
            if (value is string)
                return string.Compare((string)value, "Yes", true, CultureInfo.InvariantCulture) == 0;
            return base.ConvertFrom(context, culture, value);
        }
    }
}
