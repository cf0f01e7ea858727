/*
 * Holds the four bounds of one sensor reading's scaling: an unscaled float range (RawMin to
 * RawMax) and an integer range (ScaledMin to ScaledMax). It moves these four numbers between the
 * property grid, a byte buffer and an INI section. Serialise and Deserialise share one fixed
 * 12-byte layout, two 4-byte floats followed by two 2-byte integers, and each advances the
 * caller's offset past it, so several records can be packed back to back in one buffer.
 * LoadFromDisk and SaveToDisk use the same four keys under a section name chosen by the caller.
 * MeasuredValueConverter turns an instance into one summary string for display.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using VellaZa.Controls;
using WorkshopPropertyGrid;

namespace Workbench.XL4.SDI12
{
    public class MeasuredValue
    {
        #region Properties
        /// <summary>
        /// The defaults 0, 1, 0 and 100 are also the fallbacks LoadFromDisk uses when a key is
        /// missing, so a fresh object and one loaded from an empty section match.
        /// </summary>
        private float _rawMin = 0;
        private float _rawMax = 1;
        private int _scaledMin = 0;
        private int _scaledMax = 100;


        [SortedProperty(1)]
        [PropertyValidator(typeof(PropertyValidatorMinMax), new object[] { Single.MinValue, Single.MaxValue })]
        [Description("The lowest value that can be read from the sensor (before scaling)")]
        [DisplayName("Unscaled Minimum")]
        public float RawMin
        {
            get { return _rawMin; }
            set { _rawMin = value; }
        }

        [SortedProperty(2)]
        [PropertyValidator(typeof(PropertyValidatorMinMax), new object[] { Single.MinValue, Single.MaxValue })]
        [Description("The highest value that can be read from the sensor (before scaling)")]
        [DisplayName("Unscaled Maximum")]
        public float RawMax
        {
            get { return _rawMax; }
            set { _rawMax = value; }
        }

        /// <summary>
        /// The 0 to 65535 range matches the two bytes each scaled bound takes in Serialise and
        /// Deserialise.
        /// </summary>
        [SortedProperty(3)]
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 65535 })]
        [Description("The lowest value that will be returned as an RAI (Range 0 to 65535)")]
        [DisplayName("Scaled Minimum")]
        public int ScaledMin
        {
            get { return _scaledMin; }
            set { _scaledMin = value; }
        }

        [SortedProperty(4)]
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 65535 })]
        [Description("The highest value that will be returned as an RAI (Range 0 to 65535)")]
        [DisplayName("Scaled Maximum")]
        public int ScaledMax
        {
            get { return _scaledMax; }
            set { _scaledMax = value; }
        }

        #endregion

        #region Communications
        /// <summary>
        /// Reads the 12-byte record at offset in the machine's byte order, which BitConverter uses,
        /// and leaves offset 12 bytes further on. The buffer needs at least 12 bytes from offset,
        /// or BitConverter throws. The scaled bounds are read as unsigned, so stored bytes 0xFF
        /// 0xFF come back as 65535.
        /// </summary>
        public void Deserialise(ref byte[] bytes,ref int offset)
        {
            _rawMin = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(Single);
            _rawMax = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(Single);
            _scaledMin = BitConverter.ToUInt16(bytes, offset);
            offset += sizeof(Int16);
            _scaledMax = BitConverter.ToUInt16(bytes, offset);
            offset += sizeof(Int16);
        }

        /// <summary>
        /// Writes the same 12-byte layout Deserialise reads and advances offset by 12. The buffer
        /// must already be large enough, because nothing here grows it. Casting a scaled bound to
        /// Int16 keeps its low 16 bits: 40000 becomes -25536, but those two bytes read back through
        /// ToUInt16 as 40000, so the full 0 to 65535 range round-trips.
        /// </summary>
        public void Serialise(ref byte[] bytes, ref int offset)
        {
            byte[] tmp;
            tmp = BitConverter.GetBytes((Single)_rawMin);
            Buffer.BlockCopy(tmp, 0, bytes, offset, 4);
            offset += 4;

            tmp = BitConverter.GetBytes((Single)_rawMax);
            Buffer.BlockCopy(tmp, 0, bytes, offset, 4);
            offset += 4;

            tmp = BitConverter.GetBytes((Int16)_scaledMin);
            Buffer.BlockCopy(tmp, 0, bytes, offset, 2);
            offset += 2;

            tmp = BitConverter.GetBytes((Int16)_scaledMax);
            Buffer.BlockCopy(tmp, 0, bytes, offset, 2);
            offset += 2;
        }

        /// <summary>
        /// Copies all four bounds from another instance into this one field by field; a null
        /// argument throws NullReferenceException.
        /// </summary>
        public void SetValues(MeasuredValue value)
        {
            _rawMin = value.RawMin;
            _rawMax = value.RawMax;
            _scaledMin = value.ScaledMin;
            _scaledMax = value.ScaledMax;
        }
        #endregion

        #region disk
        /// <summary>
        /// The doubles read from the file are narrowed to Single. The setters store whatever is
        /// read, with no range check.
        /// </summary>
        public void LoadFromDisk(string Category, IniFile loadFile)
        {
            RawMin = (Single)loadFile.IniReadDouble(Category, "RawMin", 0);
            RawMax = (Single)loadFile.IniReadDouble(Category, "RawMax", 1);
            ScaledMin = loadFile.IniReadInt(Category, "ScaledMin", 0);
            ScaledMax = loadFile.IniReadInt(Category, "ScaledMax", 100);
        }

        /// <summary>
        /// Writes the four keys that LoadFromDisk reads, each as the field's ToString text.
        /// </summary>
        public void SaveToDisk(string Category, IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "RawMin", _rawMin.ToString());
            saveFile.IniWriteValue(Category, "RawMax", _rawMax.ToString());
            saveFile.IniWriteValue(Category, "ScaledMin", _scaledMin.ToString());
            saveFile.IniWriteValue(Category, "ScaledMax", _scaledMax.ToString());
        }
        #endregion
    }

    /// <summary>
    /// Because it extends ExpandableObjectConverter, an instance shown with it can be expanded into
    /// its four properties, while its collapsed row shows the text from ConvertTo.
    /// </summary>
    public class MeasuredValueConverter : ExpandableObjectConverter
    {

        // Override CanConvertTo method.
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reports MeasuredValue as a supported target; any other target is left to the base
            // class.
            if (destinationType == typeof(MeasuredValue))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        // Override ConvertTo method.
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only a string target for a MeasuredValue is formatted here, with the raw range first
            // and the scaled range second; the defaults give "(0, 1) = (0, 100)".
            if (destinationType == typeof(string) && value is MeasuredValue)
            {
                MeasuredValue category = (MeasuredValue)value;
                return string.Format("({0}, {1}) = ({2}, {3})", category.RawMin, category.RawMax, category.ScaledMin, category.ScaledMax);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
