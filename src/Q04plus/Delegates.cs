/*
 * Declares Q04plus callbacks: two take a protocol Result and return bool, and one reports a
 * changed model.
 */
namespace Workbench.Q04plus
{
	public delegate bool BulkTransferDone(Comms.WorkbenchProtocol.Result result, object data, string description);
	public delegate void ModelChangedDelegate(Model.Q04Plus model);
	public delegate bool OnCommandDone(Comms.WorkbenchProtocol.Result result, object data);
}
