/*
 * A sheet with no controls of its own; selecting it does nothing, and it does not pass the
 * selection on to the base class.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using Workbench.HandlerBase;
using Workbench.Q04plus.GUI.Sheets.ViewModel;

namespace Workbench.Q04plus.GUI.Sheets
{
	public class PlaceHolderContainer : CustomSheetBase
	{
		public PlaceHolderContainer()
		{
		}

		public override void SheetSelected(object data)
		{
		}

	}

}
