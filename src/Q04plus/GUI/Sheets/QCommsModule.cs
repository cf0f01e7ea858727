using System.ComponentModel;
using VisualHint.SmartPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets
{
	using System.Windows.Forms;
	using Workbench.Q04plus.Model;

	using Workbench.Q04plus.Model.Schema;
using WorkshopPropertyGrid;

	public class QCommsModule : ModuleBase
	{
		// Internal consts
		private const string CSheetName = "QCommsModule"; // Name of the sheet in the mapped help file for context_sensitive help

		// Variables
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		// Methods
		private void InitializeComponent()
		{
		}

		public QCommsModule(Q04plus owner, Schema schema)
			: base(owner, schema)
		{
			this.InitializeComponent();
			// The view model is created after InitializeComponent and before any SheetSelected
			// call, so GetData can read ef.Model without a null check on the view model.
			ef = new Workbench.Q04plus.GUI.Sheets.ViewModel.QCommsModule();
		}

		protected override string GetSheetTitle()
		{
			Workbench.Q04plus.Model.QCommsModule m = this.GetData();

			if (m != null)
			{
				// The title comes from the owner form's display name for this module; with no
				// module selected the base title is used.
				return ee.GetIOModuleDisplayName(m);
			}

			return base.GetSheetTitle();
		}

		private Workbench.Q04plus.Model.QCommsModule GetData()
		{
			Workbench.Q04plus.Model.QCommsModule m =
				ef.Model as Workbench.Q04plus.Model.QCommsModule;
			return m;
		}

		public override void SheetSelected(object data)
		{
			Workbench.Q04plus.Model.QCommsModule moduleData = data as Workbench.Q04plus.Model.QCommsModule;

			// A null is stored when data is not a QCommsModule, which leaves GetSheetTitle falling
			// back to the base title.
			ef.Model = moduleData;

			// Init the property grids
			pgSettings.SelectedObject = ef;

			base.SheetSelected(data);
		}

		protected override bool SetHelpComments()
		{
			// Only the Name property gets sheet help, looked up under CSheetName in the help file.
			SetPropertyHelp("Name", ee.GetPropertyHelpText(CSheetName, "Name"));
			return true;
		}
	}
}
