/*
 * Shows the range setting of each real analogue output on a settings sheet built on
 * IOConfiguration. It sets the sheet title, draws the RAOOptions list with a Range column and the
 * AoRange help text, and offers the aio ranges options.
 */
using System;
using System.Windows.Forms;
using Workbench.Q04plus.GUI;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;


namespace Workbench.Q04plus.GUI.Sheets
{
    public class AORangeConfiguration : IOConfiguration
    {
        public AORangeConfiguration(Q04plus parent, Schema schema)
            : base(parent, schema)
        {
        }

        protected override string GetSheetTitle()
        {
            return "Analogue Outputs - Range Settings";
        }

        protected override object[] GetListOptions(string propertyName)
        {
                // Every property name gets the same option list.
                return GetOptions("aio ranges");
        }

        protected override void PopulateView(Model.AnalogueIOConfiguration config)
        {
            DrawIOList(config.RAOOptions, "Range", "Analogue Outputs", "Analogue Output", ee.GetPropertyHelpText(GetSheetName(), "AoRange"));
        }
    }         
}
