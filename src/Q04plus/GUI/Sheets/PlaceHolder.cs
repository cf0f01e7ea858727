/*
 * Sheet for a placeholder IO module. It creates its own view-model, binds the selected model to it
 * and to the grid, and supplies help text for the Name property only.
 */
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;

using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;
using System.Diagnostics.Eventing.Reader;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class PlaceHolder : ModuleBase
    {
        private const string CSheetName = "PlaceHolder";

        private System.ComponentModel.IContainer components;

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        private void InitializeComponent()
        {
        }
        #endregion

        /// <summary>
        /// Base does not create a view-model, so one is made here before any selection can use
        /// `ef`.
        /// </summary>
        public PlaceHolder(Q04plus owner, Schema schema) : base(owner, schema)
        {
            InitializeComponent();
            ef = new ViewModel.PlaceHolder();
            this.pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(this.PropertyChanged);
        }

        /// <summary>
        /// The model is put on the view-model before the grid is bound, so the grid reads its
        /// values through to the new model.
        /// </summary>
        public override void SheetSelected(object data)
        {
            var pdata = data as Model.PlaceHolder;
            ef.Model = pdata;
            pgSettings.SelectedObject = ef;

            base.SheetSelected(data);
        }

        /// <summary>
        /// Returning true stops Base from also filling every property from the string-key lookup.
        /// </summary>
        protected override bool SetHelpComments()
        {
            SetPropertyHelp("Name", ee.GetPropertyHelpText(CSheetName, "Name"));
            return true;
        }
    }
}
