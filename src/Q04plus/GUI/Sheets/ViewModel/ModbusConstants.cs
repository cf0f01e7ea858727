/*
 * Shared labels and a property id for Modbus mode and address settings.
 */
namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
	public class ModbusConstants
	{
		public const string CLabelMode = "Mode";
		public const string CLabelAddress = "Address";

		public const int ModePropertyId = 5;
	}

}
