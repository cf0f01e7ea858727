/*
 * Eleven outcome codes; Ok is zero, so a default-initialized ResultOld reads Ok.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
	public enum ResultOld
	{
		Ok,
		ErrorBeforeSending,
		NoProtocolStack,
		RequestPending,
		QueueFull,
		PortClosed,
		NoResponse,
		BadChecksum,
		BadFrame,
		BadPayload,
		ResponseError
	}
}
