/*
 * None is zero, the default; every other member is half of a pair, Connected/Disconnected,
 * Busy/Available or Started/Completed.
 */
namespace Workbench.Q04plus
{
	public enum RtuEvent
	{
		None,
		RtuConnected,
		RtuDisconnected,
		RtuBTBusy,
		RtuBTAvailable,
		ConfigReadStarted,
		ConfigReadCompleted,
		ConfigWriteStarted,
		ConfigWriteCompleted,
		DeviceConfigReadStarted,
		DeviceConfigReadCompleted,
		DeviceConfigWriteStarted,
		DeviceConfigWriteCompleted,
		DLPReadStarted,
		DLPReadCompleted,
		DLPWriteStarted,
		DLPWriteCompleted,
		DataLogReadStarted,
		DataLogReadCompleted
	}
}
