/*
 * A view-model that holds a single string Value, which is empty until set, with no checks or other
 * behaviour.
 */
using System.ComponentModel.Design;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
	public class AIOResolution
	{
		#region Properties

		#region Value

		private string m_value = "";
		public string Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
			}
		}
		#endregion

		#endregion
	}
}
