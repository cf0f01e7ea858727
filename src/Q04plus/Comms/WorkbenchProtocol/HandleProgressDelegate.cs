/*
 * Progress callback type, same shape as HandleResponseDelegate: a Result plus an untyped object.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
	public delegate void HandleProgressDelegate(Result result, object data);
}
