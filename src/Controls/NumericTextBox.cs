using System;
using System.Windows.Forms;

namespace Workbench.Controls
{
    /// <summary>
    /// A text box that takes digits only and gives its text as a number.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// The number typed, or 0 when the box is empty or does not hold a number.
        /// </summary>
        public int Value
        {
            get
            {
                int value;
                int.TryParse(Text, out value);
                return value;
            }
        }

        /// <summary>
        /// True when the box holds a number from min to max.
        /// </summary>
        public bool IsValid(int min, int max)
        {
            int value;
            if (!int.TryParse(Text, out value))
                return false;
            return value >= min && value <= max;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled = true;
            base.OnKeyPress(e);
        }
    }
}
