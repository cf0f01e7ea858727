// Stand-in for VisualHint Smart PropertyGrid: the row model (Property, PropertyValue) of the grid.
// Only the members the Workbench code calls, plus what the grid itself needs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>A row of the grid: a category, or a value bound to a member of an object or held by the grid.</summary>
    public class Property
    {
        internal readonly PropertyGrid Grid;
        internal Property ParentProperty;
        internal readonly List<Property> ChildList = new List<Property>();
        internal readonly bool IsCategory;
        internal bool Visible = true;
        internal bool Expanded = true;
        internal bool EnabledFlag = true;
        internal bool ManuallyDisabled;
        private PropertyValue _value;
        private string _comment;

        internal Property(PropertyGrid grid, int id, string name, string displayName, bool isCategory)
        {
            Grid = grid;
            Id = id;
            Name = name;
            DisplayName = displayName;
            IsCategory = isCategory;
        }

        public int Id { get; private set; }

        /// <summary>The member name for a bound row, the label for the others.</summary>
        public string Name { get; private set; }

        public string DisplayName { get; set; }

        /// <summary>Text of the comments pane.</summary>
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; Grid.OnRowChanged(this); }
        }

        public object Tag { get; set; }

        /// <summary>False when the row or one of its parents is disabled.</summary>
        public bool Enabled
        {
            get { return EnabledFlag && !ManuallyDisabled && (ParentProperty == null || ParentProperty.Enabled); }
        }

        public PropertyFeel Feel { get; set; }

        public PropertyLook Look { get; set; }

        /// <summary>Colour of the value text when disabled; Empty means the grid's.</summary>
        public Color DisabledForeColor { get; set; }

        public PropertyValue Value
        {
            get { return _value; }
            internal set { _value = value; }
        }

        internal int Depth
        {
            get { return ParentProperty == null ? 0 : ParentProperty.Depth + 1; }
        }

        internal bool HasVisibleChildren
        {
            get { return ChildList.Exists(c => c.Visible); }
        }

        /// <summary>
        /// Adds a value read from <paramref name="memberName"/> of <paramref name="target"/> to this row,
        /// e.g. the "unit" shown after the value by a <see cref="PropertyUnitLook"/>.
        /// </summary>
        public void AddValue(string key, object target, string memberName, object attributes = null)
        {
            if (_value == null)
                return;
            PropertyDescriptor pd = TypeDescriptor.GetProperties(target)[memberName];
            if (pd != null)
                _value.AddedValues[key] = new KeyValuePair<object, PropertyDescriptor>(target, pd);
            Grid.OnRowChanged(this);
        }
    }

    /// <summary>The value of a row: bound to a member of a target object, or held by the grid.</summary>
    public class PropertyValue
    {
        /// <summary>Outcome of a validation, as flags.</summary>
        [Flags]
        public enum ValueValidationResult
        {
            ValidationOk = 0,
            ValidationError = 1,
            RangeError = 2,
            ValueRegexError = 4,
            MaxLengthError = 8,
            InPlaceValidationError = 16
        }

        private readonly Property _owner;
        private readonly object _target;
        private readonly PropertyDescriptor _descriptor;
        private readonly Type _type;
        private object _managedValue;
        private PropertyValidatorBase _validator;
        private List<KeyValuePair<object, string>> _displayedValues;

        internal readonly Dictionary<string, KeyValuePair<object, PropertyDescriptor>> AddedValues =
            new Dictionary<string, KeyValuePair<object, PropertyDescriptor>>();
        internal TypeConverter Converter;
        internal UITypeEditor Editor;
        internal string[] DisplayedAs;

        internal PropertyValue(Property owner, object target, PropertyDescriptor descriptor, AttributeCollection attributes)
        {
            _owner = owner;
            _target = target;
            _descriptor = descriptor;
            _type = descriptor.PropertyType;
            Converter = descriptor.Converter;
            ReadOnly = descriptor.IsReadOnly;
            Editor = descriptor.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
            Attributes = attributes;
        }

        internal PropertyValue(Property owner, Type type, object value)
        {
            _owner = owner;
            _type = value != null && !type.IsInstanceOfType(value) ? value.GetType() : type;
            _managedValue = value;
            Converter = TypeDescriptor.GetConverter(_type);
            Attributes = AttributeCollection.Empty;
        }

        internal AttributeCollection Attributes { get; private set; }

        /// <summary>For a child row of an expanded value: the row whose current value holds this member.</summary>
        internal Property TargetRow;

        /// <summary>The object the member is read from and written to.</summary>
        internal object Target
        {
            get { return TargetRow != null ? TargetRow.Value.GetValue() : _target; }
        }

        internal Type UnderlyingType
        {
            get { return _type; }
        }

        public bool ReadOnly { get; set; }

        /// <summary>Checks a new value before the grid stores it; its Enumerator is the row.</summary>
        public PropertyValidatorBase Validator
        {
            get { return _validator; }
            set
            {
                _validator = value;
                if (_validator != null && _validator.Enumerator == null)
                    _validator.Enumerator = new PropertyDeepEnumerator(_owner.Grid, _owner);
            }
        }

        public object GetValue()
        {
            return _descriptor != null ? _descriptor.GetValue(Target) : _managedValue;
        }

        /// <summary>Writes <paramref name="value"/>, converted to the row's type, through to the target and repaints.</summary>
        public void SetValue(object value)
        {
            object v = ConvertToType(value);
            if (_descriptor != null)
                _descriptor.SetValue(Target, v);
            else
                _managedValue = v;
            _owner.Grid.OnRowChanged(_owner);
        }

        /// <summary>The text shown in the value column (without unit).</summary>
        public string DisplayString
        {
            get
            {
                if (_owner.Grid.EditorKind(_owner) == "list")
                    GetDisplayedValues();
                return ValueToText(GetValue());
            }
        }

        /// <summary>Index of the current value in the list of displayed values, -1 if absent.</summary>
        public int SelectedDisplayedValueIndex
        {
            get
            {
                List<KeyValuePair<object, string>> list = GetDisplayedValues();
                object current = GetValue();
                for (int i = 0; i < list.Count; i++)
                {
                    if (Equals(list[i].Key, current))
                        return i;
                }
                return -1;
            }
        }

        /// <summary>Forgets the displayed values so that the grid asks for them again.</summary>
        public void ResetDisplayedValues(PropertyGrid.ResetDisplayedValuesTriggerMode mode)
        {
            _displayedValues = null;
            _owner.Grid.OnRowChanged(_owner);
        }

        internal void ForgetDisplayedValues()
        {
            _displayedValues = null;
        }

        internal string Unit
        {
            get
            {
                KeyValuePair<object, PropertyDescriptor> unit;
                if (!AddedValues.TryGetValue("unit", out unit))
                    return null;
                object u = unit.Value.GetValue(unit.Key);
                return u == null ? null : u.ToString();
            }
        }

        internal bool HasDisplayedValues
        {
            get { return GetDisplayedValues().Count > 0; }
        }

        /// <summary>Value/label pairs of a list: from DisplayedValuesNeeded, else the type's standard values.</summary>
        internal List<KeyValuePair<object, string>> GetDisplayedValues()
        {
            if (_displayedValues != null)
                return _displayedValues;

            List<KeyValuePair<object, string>> list = new List<KeyValuePair<object, string>>();
            DisplayedValuesNeededEventArgs e = new DisplayedValuesNeededEventArgs(new PropertyDeepEnumerator(_owner.Grid, _owner));
            _owner.Grid.OnDisplayedValuesNeeded(e);
            if (e.DisplayedValuePairs != null)
            {
                for (int i = 0; i + 1 < e.DisplayedValuePairs.Length; i += 2)
                    list.Add(new KeyValuePair<object, string>(ListValue(e.DisplayedValuePairs[i]), Convert.ToString(e.DisplayedValuePairs[i + 1])));
            }
            else if (e.DisplayedValues != null)
            {
                foreach (object o in e.DisplayedValues)
                    list.Add(new KeyValuePair<object, string>(ListValue(o), Convert.ToString(o)));
            }
            else if (_type == typeof(bool))
            {
                list.Add(new KeyValuePair<object, string>(true, ValueToText(true)));
                list.Add(new KeyValuePair<object, string>(false, ValueToText(false)));
            }
            else if (Converter != null && Converter.GetStandardValuesSupported() && Converter.GetStandardValues() != null)
            {
                foreach (object o in Converter.GetStandardValues())
                    list.Add(new KeyValuePair<object, string>(o, Converter.ConvertToString(null, CultureInfo.CurrentCulture, o)));
            }
            _displayedValues = list;
            return list;
        }

        /// <summary>A value of a list as the row's type, or as given when it does not convert.</summary>
        private object ListValue(object value)
        {
            try
            {
                return ConvertToType(value);
            }
            catch (Exception)
            {
                return value;
            }
        }

        internal string ValueToText(object value)
        {
            if (value is bool && DisplayedAs != null && DisplayedAs.Length >= 2)
                return (bool)value ? DisplayedAs[0] : DisplayedAs[1];
            if (_displayedValues != null)
            {
                foreach (KeyValuePair<object, string> pair in _displayedValues)
                {
                    if (Equals(pair.Key, value))
                        return pair.Value;
                }
            }
            if (value == null)
                return "";
            // A converter that cannot name the value (e.g. an enum value with no member) leaves the
            // value's own text, so that the row is still drawn.
            try
            {
                if (Converter != null && Converter.CanConvertTo(typeof(string)))
                    return Converter.ConvertToString(null, CultureInfo.CurrentCulture, value);
            }
            catch (Exception)
            {
            }
            return value.ToString();
        }

        /// <summary>Converts the text of an editor to the row's type; throws when it does not convert.</summary>
        internal object TextToValue(string text)
        {
            foreach (KeyValuePair<object, string> pair in GetDisplayedValues())
            {
                if (pair.Value == text)
                    return pair.Key;
            }
            return ParseText(text);
        }

        private object ParseText(string text)
        {
            if (_type == typeof(string))
                return text;
            if (Converter != null && Converter.CanConvertFrom(typeof(string)))
                return Converter.ConvertFrom(null, CultureInfo.CurrentCulture, text);
            return Convert.ChangeType(text, _type, CultureInfo.CurrentCulture);
        }

        internal object ConvertToType(object value)
        {
            if (value == null || _type.IsInstanceOfType(value) || _type == typeof(object))
                return value;
            if (value is string)
                return ParseText((string)value);
            if (_type.IsEnum)
                return Enum.ToObject(_type, value);
            if (_type == typeof(string))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(_type))
                return Convert.ChangeType(value, _type, CultureInfo.CurrentCulture);
            return value;
        }
    }
}
