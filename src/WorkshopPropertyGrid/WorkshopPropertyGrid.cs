/*
 * A SmartPropertyGrid subclass with fixed look and keyboard settings, two extra feels for IP
 * addresses and time spans, and a validation handler. In-place validation errors appear in a
 * message box. Range, regex, length and general validation errors appear as a VisualTip over the
 * editing control, but only when invalid values are left in place. Any other result hides the tip.
 */
using System;
using VisualHint.SmartPropertyGrid;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;
using Skybound.VisualTips;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;

namespace WorkshopPropertyGrid
{
  public class WorkshopPropertyGrid : VisualHint.SmartPropertyGrid.PropertyGrid
  {
    #region members

    /// <summary>
    /// One provider and one tip object are reused, which together with the IsTipDisplayed check
    /// keeps to one validation tip at a time.
    /// </summary>
    private VisualTipProvider vtp = new VisualTipProvider();
    VisualTip visualTip = new VisualTip();

    #endregion // members
    public WorkshopPropertyGrid()
    {
      DisableModeGrayedOut = false;
      DisabledForeColor = SystemColors.ControlDark;
      NavigationKeyMode = NavigationKeyModes.Cells;
      TabKeyNavigationMode = TabKeyNavigationModes.Properties;
      GridColor = SystemColors.Control;
      CommentsHeight = 65;
      CommentsVisibility = true;
      CheckboxAndRadioButtonClickMode = CheckboxAndRadioButtonClickModes.Signle;

      // Registers the two custom editors under these names so that properties can refer to them.
      RegisterFeel("FeelIpAddress", new PropertyIpAddressFeel(this));
      RegisterFeel("FeelTimeSpan", new PropertyTimeSpanFeel(this));
      ValueValidation += new ValueValidationEventHandler(WorkshopPropertyGrid_ValueValidation);
    }

    // VisualTips use in VisualHint.SmartPropertyGridSample sample
    private void WorkshopPropertyGrid_ValueValidation(object sender, ValueValidationEventArgs e)
    {
      if (e.ValueValidationResult == PropertyValue.ValueValidationResult.InPlaceValidationError)
      {
        MessageBox.Show((e.Exception.InnerException != null ? e.Exception.InnerException.Message : e.Message), "Properties window", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      // The tip is used only for the four listed error flags and only in LeaveInPlace mode.
      // Anything else, including ValidationOk, falls to the else branch that hides it.
      if ((e.ValueValidationResult & (PropertyValue.ValueValidationResult.ValidationError | PropertyValue.ValueValidationResult.RangeError | PropertyValue.ValueValidationResult.ValueRegexError | PropertyValue.ValueValidationResult.MaxLengthError)) != PropertyValue.ValueValidationResult.ValidationOk &&
        ValueNotValidBehaviorMode == ValueNotValidBehaviorModes.LeaveInPlace)
      {
        // A tip already on screen is left as it is, so repeated validation while typing does not
        // restart it.
        if (!vtp.IsTipDisplayed)
        {
          VisualTipDisplayOptions displayOptions = VisualTipDisplayOptions.AutomaticLocation | VisualTipDisplayOptions.AutomaticSize | VisualTipDisplayOptions.NoTrapMouse |
            VisualTipDisplayOptions.OnlyWhenMouseOver | VisualTipDisplayOptions.OnlyWithinBounds | VisualTipDisplayOptions.Animate;
          // The control is looked up in this order: the in-place control's text box, the in-place
          // control as a text box, then the in-place control itself.
          Control control = (this.InPlaceControl as IInPlaceControl).TextBox; // with extender textbox
          if (control == null)
            control = this.InPlaceControl as TextBoxBase;
          if (control == null)
          {
            // if TextBox is not required for the sample, remove the condition and VisualTipDisplayOptions.OnlyWithinBounds)
            control = this.InPlaceControl;
            // OnlyWithinBounds is dropped so that the tip can still appear for editors that are
            // not text boxes.
            displayOptions &= ~VisualTipDisplayOptions.OnlyWithinBounds;
          }
          if (control != null)
          {
            // test if a part of InPlaceControl is seeable on SPG
            Rectangle bounds = Rectangle.Intersect(
              this.InPlaceControl.RectangleToScreen(this.InPlaceControl.ClientRectangle),
              this.InternalGrid.RectangleToScreen(this.InternalGrid.ClientRectangle));
            visualTip.Text = e.Message;
            visualTip.Font = new Font(visualTip.Font, FontStyle.Regular);
            visualTip.Title = e.PropertyEnum.Property.DisplayName;
            vtp.ShowTip(visualTip, bounds, control, displayOptions);
          }
        }
      }
      else
      {
        vtp.HideTip();
      }
    }
  }
}
