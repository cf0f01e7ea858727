/*
 * Declares a view-model type that adds nothing to IOModule beyond calling its parameterless
 * constructor.
 */
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
	public class PlaceHolder : IOModule
    {
        public PlaceHolder() : base()
        {
        }
    }
}
