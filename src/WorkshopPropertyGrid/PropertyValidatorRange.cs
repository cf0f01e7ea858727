using System;

namespace WorkshopPropertyGrid
{
    using SmartPropertyGrid = VisualHint.SmartPropertyGrid;

    /// <summary>
    /// Accepts an int within [min, max] that is a multiple of the given step. Null counts as valid.
    /// </summary>
    public class PropertyValidatorRange : SmartPropertyGrid.PropertyValidatorBase
    {
        #region Datemembers

        private int _min;
        private int _max;
        private int _multiple;

        #endregion Datemembers

        #region Constructors

        /// <summary>
        /// A step of 1 accepts any integer in range.
        /// </summary>
        public PropertyValidatorRange(int min, int max)
        {
            _min = min;
            _max = max;
            _multiple = 1;
        }

        public PropertyValidatorRange(int min, int max, int multiple)
        {
            _min = min;
            _max = max;
            _multiple = multiple;
        }

        public PropertyValidatorRange(SmartPropertyGrid.PropertyEnumerator propEnum, int min, int max)
            : base(propEnum)
        {
            _min = min;
            _max = max;
            _multiple = 1;
        }

        #endregion Constructors

        /// <summary>
        /// Check the validness of the enumerated property value against the authorised range.
        /// </summary>
        /// <param name="value">The new value.</param>
        /// <param name="modify">If the value is found invalid, either set it to 
        /// the max or min of the authorised range if <paramref name="modify"/> is <c>true</c>
        /// or leave it unchanged if <paramref name="modify"/> is <c>false</c>.</param>
        /// <returns><c>true</c> if the value is valid, 
        /// <c>false</c> otherwise.</returns>
        public override bool Check(object value, bool modify)
        {
            // If null don't try to do anything.
            if (value == null)
                // Say that it's ok.
                return true;

            // if there is no enumerator then 
            if (Enumerator == null)
                throw (new NullReferenceException("The constructor of the validator should have been passed an enumerator on the corresponding property."));

            bool recodeMode = true;

            // The value must box an int, or the cast throws.
            int val = (int)value;

            // With modify set, an out-of-range value is clamped to the nearer bound, but false is
            // still returned and the message quotes the original value. For example, range 1–247
            // and 300 sets 247 and reports "300 must be within the range 1 and 247."
            if (val < _min)
            {
                if (modify)
                {
                    Enumerator.Property.Value.SetValue(_min);
                }
                recodeMode = false;
            }
            else if (val > _max)
            {
                if (modify)
                {
                    Enumerator.Property.Value.SetValue(_max);
                }
                recodeMode = false;
            }

            if (!recodeMode)
            {
                Message = string.Format("{0} must be within the range {1} and {2}.", val, _min, _max);
                return false;
            }

            // Checked only after the range passes. A step of 0 would throw DivideByZeroException.
            if (val % _multiple != 0)
            {
                Message = string.Format("{0} must be a multiple of {1}.", val, _multiple);
                return false;
            }

            Message = "";
            return true;
        }

        /// <summary>
        /// Equality and hash ignore the step, so validators differing only in step compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            return _min.GetHashCode()
                ^ _max.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            PropertyValidatorRange a;
            a = obj as PropertyValidatorRange;
            if (a == null)
            {
                return false;
            }

            return _min.Equals(a._min)
                && _max.Equals(a._max);
        }
    }
}
