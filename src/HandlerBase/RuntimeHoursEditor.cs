/*
 * Lets a property grid show and edit a TimeSpan runtime. The converter turns it into day, hour and
 * minute text, and the editor opens a frmRuntimeHours drop-down and returns its Result.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace Workbench.HandlerBase
{
    public class RuntimeHoursTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns the same text whatever destinationType is requested; seconds are dropped, and a
        /// value that is not a TimeSpan throws on the cast.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            TimeSpan rtHours = (TimeSpan)value;
            return string.Format("{0} Days, {1} Hours, {2} Minutes", 
                rtHours.Days, rtHours.Hours, rtHours.Minutes);
        }
    }

    public class RuntimeHoursEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// DropDownControl blocks until the drop-down closes, so Result is read afterwards; without
        /// the editor service the original value is returned unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider,
                                         object value)
        {
            IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (edSvc != null)
            {
                frmRuntimeHours runtimeHoursControl = new frmRuntimeHours(edSvc, (TimeSpan)value);
                edSvc.DropDownControl(runtimeHoursControl);
                value = runtimeHoursControl.Result;
            }

            return value;
        }
    }
}
