/*
 * Holds the RS485 port settings, baud rate, reply timeout and retry count, as a plain object whose
 * attributes tell the smart property grid how to group, order, validate and display each value;
 * the grid reads and writes the properties directly.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Workbench.HandlerBase;

using Comms.XL4;

using VellaZa.Controls;
// For the smart property grid


namespace Workbench.XL4
{
	#region Property Class
	// Add this class to seperate the Class declariation for the sheet
	public class sheetRS485Properties
	{

		/// <summary>
		/// Starts at 9600 baud until the user or loaded data changes it.
		/// </summary>
		private XL4PacketHandler.RS485BaudRates _baudRate = XL4PacketHandler.RS485BaudRates.Baud9600;
		[Category("RS485 Settings"), DisplayName("Baud Rate"), Description("Specify the baud rate of the devices connected to the RS485 port of the RTU."),
		VisualHint.SmartPropertyGrid.SortedProperty(1),
		TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))
		]
		public XL4PacketHandler.RS485BaudRates BaudRate
		{
			get{return _baudRate;}
            set { _baudRate = value; }
		}

        /// <summary>
        /// Read-only unit text that the grid shows beside the Timeout value.
        /// </summary>
        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "Timeout")]
		public string TimeoutUnit
		{
			get{return "x 100ms";}
		}

		/// <summary>
		/// Counts in 100ms steps, so the default 10 is one second; the validator keeps it between 1
		/// (0.1s) and 100 (10s).
		/// </summary>
		private int _timeout = 10;
		[DisplayName("Timeout"), Category("RS485 Settings"), Description("Duration to waiting for a reply from any of the devices connected on the RS485. Specified in multiples of 100ms (1 to 100)"),
		VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 1, 100 }), VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook)),  VisualHint.SmartPropertyGrid.PropertyFeel("editunit"),
		VisualHint.SmartPropertyGrid.SortedProperty(2)]
		public int Timeout
		{
			get{return _timeout;}
            set { _timeout = value; }
		}
        
		/// <summary>
		/// Defaults to 5, and the grid's range validator limits it to 0 through 10.
		/// </summary>
		private int _numRetries = 5;
		[VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 0, 10 }),
		Category("RS485 Settings"), Description("The number of retries that are performed for each device on the RS485 bus if a response if not received within the given timeout (0 to 10)"),
		DisplayName("Number of Retries"),
		VisualHint.SmartPropertyGrid.SortedProperty(3)]
		public int NumRetries
		{
			get{return _numRetries;}
            set { _numRetries = value; }
		}
	}


	#endregion
}
