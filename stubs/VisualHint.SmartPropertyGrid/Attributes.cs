// Stand-in for VisualHint Smart PropertyGrid: the attributes that describe rows, the feels (editors),
// looks (drawing), validators and event arguments that the Workbench code names.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    #region Attributes

    /// <summary>Puts the row under the root category <c>name</c>; categories are sorted by <c>order</c>.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SortedCategoryAttribute : CategoryAttribute
    {
        public SortedCategoryAttribute(string name, int order) : base(name)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }

    /// <summary>
    /// Order of the row inside its category; also its id when it has no <see cref="PropertyIdAttribute"/>
    /// and no row before it has that id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SortedPropertyAttribute : Attribute
    {
        public SortedPropertyAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }

    /// <summary>The id of the row, as found by <see cref="PropertyGrid.FindProperty"/>.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyIdAttribute : Attribute
    {
        public PropertyIdAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    /// <summary>The row is not shown.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyHideAttribute : Attribute
    {
    }

    /// <summary>The editor of the row, by its registered name ("edit", "list", "checkbox", ...).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyFeelAttribute : Attribute
    {
        public PropertyFeelAttribute(string feelName)
        {
            FeelName = feelName;
        }

        public string FeelName { get; private set; }
    }

    /// <summary>How the value is drawn: a look type created with the given arguments.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyLookAttribute : Attribute
    {
        public PropertyLookAttribute(Type lookType, params object[] args)
        {
            LookType = lookType;
            Arguments = args;
        }

        public Type LookType { get; private set; }

        public object[] Arguments { get; private set; }
    }

    /// <summary>The validator of the row: a validator type created with the given arguments.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyValidatorAttribute : Attribute
    {
        public PropertyValidatorAttribute(Type validatorType, params object[] args)
        {
            ValidatorType = validatorType;
            Arguments = args;
        }

        public Type ValidatorType { get; private set; }

        public object[] Arguments { get; private set; }
    }

    /// <summary>Texts shown for true and false.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyValueDisplayedAsAttribute : Attribute
    {
        public PropertyValueDisplayedAsAttribute(params string[] displayedStrings)
        {
            DisplayedStrings = displayedStrings;
        }

        public string[] DisplayedStrings { get; private set; }
    }

    /// <summary>
    /// On a member that is not shown as a row: its value is added under <c>key</c> to the row of
    /// <c>propertyName</c> (the "unit" of a <see cref="PropertyUnitLook"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ValueAddedToPropertyAttribute : Attribute
    {
        public ValueAddedToPropertyAttribute(string key, string propertyName)
        {
            Key = key;
            PropertyName = propertyName;
        }

        public string Key { get; private set; }

        public string PropertyName { get; private set; }
    }

    /// <summary>Passed to AppendProperty; the stand-in builds editors on demand, so it changes nothing.</summary>
    public class UseFeelCacheAttribute : Attribute
    {
    }

    #endregion

    #region Feels and looks

    /// <summary>An editor kind, registered in the grid under a name.</summary>
    public class PropertyFeel
    {
        internal PropertyFeel(string kind)
        {
            Kind = kind;
        }

        internal string Kind { get; private set; }
    }

    /// <summary>How a value is drawn.</summary>
    public class PropertyLook
    {
    }

    /// <summary>Draws a check box and the true/false text.</summary>
    public class PropertyCheckboxLook : PropertyLook
    {
    }

    /// <summary>Draws the value followed by its unit.</summary>
    public class PropertyUnitLook : PropertyLook
    {
    }

    /// <summary>Draws the value masked.</summary>
    public class PropertyPasswordLook : PropertyLook
    {
    }

    #endregion

    #region Validators

    /// <summary>Checks a value before the grid stores it; sets Message and returns false to reject it.</summary>
    public abstract class PropertyValidatorBase
    {
        protected PropertyValidatorBase()
        {
        }

        protected PropertyValidatorBase(PropertyEnumerator enumerator)
        {
            Enumerator = enumerator;
        }

        /// <summary>The row being checked; the grid sets it before calling Check.</summary>
        public PropertyEnumerator Enumerator { get; set; }

        public string Message { get; set; }

        public abstract bool Check(object value, bool modify);
    }

    /// <summary>Accepts values between a minimum and a maximum, compared as the value's type.</summary>
    public class PropertyValidatorMinMax : PropertyValidatorBase
    {
        private readonly IComparable _min;
        private readonly IComparable _max;

        public PropertyValidatorMinMax(object min, object max)
        {
            _min = (IComparable)min;
            _max = (IComparable)max;
        }

        public override bool Check(object value, bool modify)
        {
            if (value == null)
                return true;
            object v = Convert.ChangeType(value, _min.GetType());
            if (_min.CompareTo(v) <= 0 && _max.CompareTo(v) >= 0)
                return true;
            if (modify)
                Enumerator.Property.Value.SetValue(_min.CompareTo(v) > 0 ? _min : _max);
            Message = string.Format("{0} must be within the range {1} and {2}.", value, _min, _max);
            return false;
        }
    }

    #endregion

    #region In-place controls

    /// <summary>An in-place editor of the grid.</summary>
    public interface IInPlaceControl
    {
        /// <summary>The text box of the editor, null when it has none.</summary>
        TextBox TextBox { get; }

        PropertyEnumerator OwnerPropertyEnumerator { get; }
    }

    #endregion

    #region Event arguments

    public class PropertyChangedEventArgs : EventArgs
    {
        public PropertyChangedEventArgs(PropertyEnumerator propertyEnum)
        {
            PropertyEnum = propertyEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }
    }

    /// <summary>Asks for the choices of a list: strings, or value/label pairs flattened into one array.</summary>
    public class DisplayedValuesNeededEventArgs : EventArgs
    {
        public DisplayedValuesNeededEventArgs(PropertyEnumerator propertyEnum)
        {
            PropertyEnum = propertyEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public object[] DisplayedValues { get; set; }

        public object[] DisplayedValuePairs { get; set; }
    }

    public class InPlaceCtrlVisibleEventArgs : EventArgs
    {
        public InPlaceCtrlVisibleEventArgs(PropertyEnumerator propertyEnum, Control inPlaceCtrl)
        {
            PropertyEnum = propertyEnum;
            InPlaceCtrl = inPlaceCtrl;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public Control InPlaceCtrl { get; private set; }
    }

    public class PropertyButtonClickedEventArgs : EventArgs
    {
        public PropertyButtonClickedEventArgs(PropertyEnumerator propertyEnum)
        {
            PropertyEnum = propertyEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        /// <summary>Set by the handler when the click changed the value.</summary>
        public bool PropertyChanged { get; set; }
    }

    public class PropertySelectedEventArgs : EventArgs
    {
        public PropertySelectedEventArgs(PropertyEnumerator propertyEnum)
        {
            PropertyEnum = propertyEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }
    }

    public class ValueValidationEventArgs : EventArgs
    {
        public ValueValidationEventArgs(PropertyEnumerator propertyEnum,
            PropertyValue.ValueValidationResult result, string message, Exception exception)
        {
            PropertyEnum = propertyEnum;
            ValueValidationResult = result;
            Message = message;
            Exception = exception;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public PropertyValue.ValueValidationResult ValueValidationResult { get; private set; }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }
    }

    #endregion
}

namespace VisualHint.SmartPropertyGrid.SpgSfpeAdapter
{
    using VisualHint.SmartFieldPackEditor.Duration;

    /// <summary>Editor of a dotted IPv4 address held in a string, one field per octet.</summary>
    public class PropertyIpAddressFeel : PropertyFeel
    {
        public PropertyIpAddressFeel(PropertyGrid grid) : base("ipaddress")
        {
        }
    }

    /// <summary>Editor of a TimeSpan as hours and minutes.</summary>
    public class PropertyTimeSpanFeel : PropertyFeel
    {
        public PropertyTimeSpanFeel(PropertyGrid grid) : base("timespan")
        {
        }
    }

    public class PropertyIpAddressLook : PropertyLook
    {
    }

    /// <summary>Draws a TimeSpan in <c>format</c>; the editor accepts values from <c>min</c> to <c>max</c>.</summary>
    public class PropertyTimeSpanLook : PropertyLook
    {
        public PropertyTimeSpanLook(TimeSpanEditor.TimeSpanEditorFormat editorFormat, string format, string min, string max, string prompt)
        {
            Min = TimeSpan.Parse(min);
            Max = TimeSpan.Parse(max);
            Prompt = prompt;
        }

        internal TimeSpan Min { get; private set; }

        internal TimeSpan Max { get; private set; }

        internal string Prompt { get; private set; }

        internal static string Text(TimeSpan value)
        {
            return string.Format("{0}:{1:00}", (int)value.TotalHours, value.Minutes);
        }
    }
}

namespace VisualHint.SmartFieldPackEditor.Duration
{
    public class TimeSpanEditor
    {
        public enum TimeSpanEditorFormat
        {
            HoursMinutes
        }
    }
}
