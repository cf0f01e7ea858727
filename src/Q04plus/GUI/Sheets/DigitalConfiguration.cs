/*
 * A property sheet for the digital configuration. When selected, it loads the passed data into a
 * DigitalConfiguration view model and shows that model in the property grid. It also supplies help
 * text for the fast counter and sampling interval properties. The sheet title and help text are
 * fetched through ee, using the sheet name as the key.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Workbench.Q04plus.Model.Schema;





namespace Workbench.Q04plus.GUI.Sheets
{
    public class DigitalConfiguration : Base
    {
        /// <summary>
        /// Used as the form's Text, as the key for the page title, and as the section for help
        /// lookups.
        /// </summary>
        private const string CSheetName = "DigitalConfiguration";

        public DigitalConfiguration(Q04plus parent, Schema schema)
            : base(parent, schema)
        {
            InitializeComponent();

            // ef is created once here and reused; each SheetSelected rebinds it to new data
            // instead of replacing it.
            ef = new ViewModel.DigitalConfiguration();
        }

        protected override string GetSheetName()
        {
            return CSheetName;
        }

        protected override string GetSheetTitle()
        {
            return ee.GetPageTitle(GetSheetName());
        }

        public override void SheetSelected(object data)
        {
            // The model is set before the grid is bound, so the grid reads the new values when it
            // attaches.
            ef.SetModel<Model.DigitalConfiguration>(data);

            try
            {
                pgSettings.SelectedObject = ef;
            }
            catch (System.Exception)
            {
                int i = 0;
                i++;
            }

            // The base handler runs last, after the grid already shows the view model.
            base.SheetSelected(data);
        }

        protected override bool SetHelpComments()
        {
            SetPropertyHelp(nameof(ViewModel.DigitalConfiguration.FastCounter), ee.GetPropertyHelpText(CSheetName, "Fast Counter"));
            SetPropertyHelp(nameof(ViewModel.DigitalConfiguration.SamplingInterval), ee.GetPropertyHelpText(CSheetName, "Sampling Interval"));

            return true;
        }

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
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
            Text = CSheetName;
        }

        private IContainer components = null;
    }
}
