using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Workbench.HandlerBase
{
    /// <summary>
    /// Shows each enum value by the text of its [Description], and reads that text back. A value
    /// without a description is shown by its name, and one without a name by its number.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        private readonly Type _enumType;

        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
            _enumType = type;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType() == _enumType)
            {
                FieldInfo fi = _enumType.GetField(Enum.GetName(_enumType, value) ?? string.Empty);
                if (fi != null)
                {
                    DescriptionAttribute dna = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                    return dna != null ? dna.Description : fi.Name;
                }
                // A value with no member (e.g. one a device reports outside the list) is shown as its
                // number; EnumConverter would throw.
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                foreach (FieldInfo fi in _enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    DescriptionAttribute dna = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                    if ((dna != null && (string)value == dna.Description) || (string)value == fi.Name)
                        return Enum.Parse(_enumType, fi.Name);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
