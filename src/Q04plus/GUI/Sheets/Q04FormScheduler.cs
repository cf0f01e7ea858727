/*
 * Three callback signatures: one receives a list of IOModule, one a property-grid change, one an
 * RtuEvent.
 */
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets
{
  public delegate void IOModulesListSortedDelegate(System.Collections.Generic.List< IOModule> ioModules);
  public delegate void PropertyChangedDelegate(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e);
	public delegate void RtuEventDelegate(RtuEvent rtuEvent);
}
