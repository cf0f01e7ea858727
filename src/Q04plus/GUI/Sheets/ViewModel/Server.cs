/*
 * Exposes a Server model's address and TCP port as Configuration properties on a property grid.
 * Reads and writes pass straight through to the model held in m_model.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Workbench.HandlerBase;
using System.Windows.Forms;


namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
	public class Server : Task
	{
		/// <summary>
		/// These sort ids place Address before TCP Port within the Configuration category.
		/// </summary>
		public const int AddressPropertyId = 4;
		public const int TcpPortPropertyId = 5;
		public Server()
		{
		}

		/// <summary>
		/// Data casts m_model with as, so it is null when the model is not a Model.Server.
		/// </summary>
		[Browsable(false)]
		public Model.Server Data
		{
			get { return m_model as Model.Server; }
			set { m_model = value; }
		}


		[PropertyValidatorAttribute(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 239)]
		[PropertyFeel("maskededit")]
		[SortedProperty(AddressPropertyId)]
		[SortedCategory("\tConfiguration", 1)]
		[Category("\tConfiguration")]
		[Description("Specifies the RTU's address (1..255).")]
		[DisplayName("Address")]
		public int Address
		{
			get
			{
				return Data.Address;
			}
			set
			{
				Data.Address = value;
			}
		}

		[SortedProperty(TcpPortPropertyId)]
		[PropertyFeel("maskededit")]
		[PropertyValidatorAttribute(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 65535)]
		[Category("\tConfiguration")]
		[DisplayName("TCP Port")]
		[SortedCategory("\tConfiguration", 1)]
		[Description("Specifies the TCP Port that the RTU will listen on (1024 .. 65535).")]
		public int TcpPort
		{
			get
			{
				return Data.TcpPort;
			}
			set
			{
				Data.TcpPort = value;
			}
		}
	}
}
