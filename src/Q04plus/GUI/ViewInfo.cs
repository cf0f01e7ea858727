/*
 * Carries what a view needs: a property sheet template, its data object and, in the three-argument
 * form, an RtuTask.
 */
using System.Windows.Forms;

namespace Workbench.Q04plus.GUI
{
	public class ViewInfo
	{
		public object PropertySheetTemplate;
		public object Data;
		public Workbench.Q04plus.Task.RtuTask Task;
		/// <summary>
		/// Task is left null here and in the two-argument constructor.
		/// </summary>
		public ViewInfo()
		{
			PropertySheetTemplate = null;
			Data = null;
		}
		public ViewInfo(object propSheet, object model)
		{
			PropertySheetTemplate = propSheet;
			Data = model;
		}
		public ViewInfo(object propSheet, Model.Model model, Workbench.Q04plus.Task.RtuTask task)
		{
			PropertySheetTemplate = propSheet;
			Data = model;
			this.Task = task;
		}
	}
}
