/*
 * Grid sheet for analogue input ranges. PopulateView passes the configuration's RAIOptions to the
 * base DrawIOList, and every row's drop-down is filled from the "aio ranges" options, whatever the
 * property name.
 */
using System;

using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema ;
using SmartPropertyGrid = VisualHint.SmartPropertyGrid ;

namespace Workbench.Q04plus.GUI.Sheets
{
	public class AIRangeConfiguration : IOConfiguration
	{
        public AIRangeConfiguration(Q04plus parent, Schema schema)
            : base(parent, schema)
		{
		}

		protected override string GetSheetTitle()
		{
			return "Analogue Inputs - Range Settings" ;
		}

		protected override object[] GetListOptions(string propertyName)
		{
			return this.GetOptions("aio ranges") ;
		}

		protected override void PopulateView(Model.AnalogueIOConfiguration config)
		{
			this.DrawIOList(config.RAIOptions, 
				"Range",
				"Analogue Inputs", 
				"Analogue Input",
				ee.GetPropertyHelpText(GetSheetName(), "AIRange"));
		}
	}
}
