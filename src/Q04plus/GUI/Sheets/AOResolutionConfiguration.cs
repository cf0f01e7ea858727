/*
 * Fills an IO configuration sheet with one Resolution row per analogue output. Every row picks
 * from the shared aio resolutions option list, and its help text is looked up under AOResolution
 * for this sheet.
 */
using System;
using System.Windows.Forms;

using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.GUI.Sheets.ViewModel;

namespace Workbench.Q04plus.GUI.Sheets
{
  public class AOResolutionConfiguration : IOConfiguration
  {
    public AOResolutionConfiguration(Q04plus parent, Schema schema)
      : base(parent, schema)
    {
    }

    #region "Select Labels for Inputs"
    protected override string GetSheetTitle()
    {
      return "Analogue Outputs - Resolution Settings";
    }

    protected override object[] GetListOptions(String propertyName)
    {
      // Every property shares one option list, so the property name is ignored.
      return GetOptions("aio resolutions");
    }

    protected override void PopulateView(Model.AnalogueIOConfiguration config)
    {
      // The rows are drawn from the configuration's RAOOptions list.
      DrawIOList(config.RAOOptions, "Resolution"
        , "Analogue Outputs"
        , "Analogue Output"
        , ee.GetPropertyHelpText(GetSheetName(), "AOResolution"));
    }
    #endregion
  }
}
