/*
 * Property sheet for the QComms server. The constructor creates the view model. SheetSelected
 * binds the passed model to it and shows it inside a BeginUpdate/EndUpdate pair, and
 * SetHelpComments attaches help to Enabled and Address.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model.Schema;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class QCommsServer : Server
    {
        const string CSheetName = "QCommsServer";

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }

        #endregion

        public QCommsServer(Q04plus owner, Schema schema)
            : base(owner, schema)
        {
            InitializeComponent();
            ef = new Workbench.Q04plus.GUI.Sheets.ViewModel.QCommsServer();
        }

        public override void SheetSelected(object data)
        {
            pgSettings.BeginUpdate();
            // A data object of another type gives null here and the view model is bound to null.
            Workbench.Q04plus.Model.QCommsServer server = data as Workbench.Q04plus.Model.QCommsServer;
            ef.Model = server;
            pgSettings.SelectedObject = ef;
            // Base handling runs inside the update batch, so its changes land in the same redraw.
            base.SheetSelected(data);
            pgSettings.EndUpdate();
        }

        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Enabled", ee.GetPropertyHelpText(CSheetName, "Enabled"));
            SetPropertyHelp("Address", ee.GetPropertyHelpText(CSheetName, "Address"));
            return true;
        }
    }
}
