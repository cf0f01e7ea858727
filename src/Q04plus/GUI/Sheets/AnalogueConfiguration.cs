/*
 * Property sheet for analogue I/O range and resolution. It supplies the sheet name and title and
 * picks option lists by property name. On PopulateView it clears the grid and draws four lists:
 * input range, input resolution, output range and output resolution. Each list carries help text
 * looked up under this sheet's name.
 */
using System;
using WorkshopPropertyGrid;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class AnalogueConfiguration: IOConfiguration
    {
        const string CSheetName = "AnalogueConfiguration";

        public AnalogueConfiguration(Q04plus parent, Schema schema)
            : base(parent, schema)
        {}

        protected override String GetSheetName()
        {
            return CSheetName;
        }

        protected override String GetSheetTitle()
        {
            return ee.GetPageTitle(GetSheetName());
        }

        protected override object[] GetListOptions(string propertyName)
        {
            // Any property name other than "Range" gets the resolutions list.
            return GetOptions(propertyName == "Range" ? "aio ranges" : "aio resolutions");
        }

        protected override void PopulateView(AnalogueIOConfiguration config)
        {
            // Clearing first keeps a repeated populate from stacking the four lists twice.
            pgSettings.Clear();

            DrawIOList(config.RAIOptions, "Range", "Analogue Inputs Range", "Analogue Input", ee.GetPropertyHelpText(GetSheetName(), "AIRange"));
            DrawIOList(config.RAIOptions, "Resolution", "Analogue Inputs Resolution", "Analogue Input", ee.GetPropertyHelpText(GetSheetName(), "AIResolution"));

            DrawIOList(config.RAOOptions, "Range", "Analogue Outputs Range", "Analogue Output", ee.GetPropertyHelpText(GetSheetName(), "AORange"));
            DrawIOList(config.RAOOptions, "Resolution", "Analogue Outputs Resolution", "Analogue Output", ee.GetPropertyHelpText(GetSheetName(), "AOResolution"));
        }

    }
}
