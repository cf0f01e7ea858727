/*
 * Declares a callback type that has no parameters and no result.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.GUI.Sheets;

namespace Workbench.XL4
{
	public delegate void AODPropertyChangedDelegate();
}
