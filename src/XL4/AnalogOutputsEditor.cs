/*
 * Lets a property grid edit an AnalogOutputData value through the frmAnalogOutputs drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Workbench.XL4
{
    /// <summary>
    /// Drop-down editor for an analogue output point: hosts frmAnalogOutputs, which sets the new
    /// telemetry value on the point.
    /// </summary>
    public class AnalogOutputsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService wfes = null;
            if (provider != null)
                wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            AnalogOutputData aoData = value as AnalogOutputData;
            // Without the editor service or an AnalogOutputData value, the value is returned
            // unchanged and no drop-down opens.
            if (wfes == null || aoData == null)
                return value;

            frmAnalogOutputs frm = new frmAnalogOutputs(wfes, aoData);
            wfes.DropDownControl(frm);
            // DropDownControl returns once the drop-down closes, so Result is read after the form
            // has finished.
            return frm.Result;
        }
    }
}
