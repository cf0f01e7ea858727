namespace Workbench.Q04plus.Task
{
	/// <summary>
	/// A background job run against the RTU (such as a poller) while a view is active: the main
	/// form starts a tree node's task when its sheet is shown, and the handler stops every active
	/// one when the view changes.
	/// </summary>
	public abstract class RtuTask
	{
		public RunningPolicy Policy = RunningPolicy.WhenActive;

		public abstract void Start();

		public abstract void Stop();
	}
}
