/*
 * Two policies; None is zero, so unset fields default to None.
 */
namespace Workbench.Q04plus.Task
{
	public enum RunningPolicy
	{
		None,
		WhenActive
	}
}
