/*
 * Callback type receiving an IOPoint array with start, quantity and DataType.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;

namespace Workbench.Q04plus
{
	public delegate void ValuesRetrievedDelegate(IOPoint[] values, int start, int quantity, DataType type);
}
