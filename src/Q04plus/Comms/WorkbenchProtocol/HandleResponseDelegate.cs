/*
 * Response callback type: a Result plus an untyped object it must cast.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
	public delegate void HandleResponseDelegate(Result result, object data);
}
