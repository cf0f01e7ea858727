/*
 * View model that shows a Model.DigitalConfiguration in the property grid, passing the sampling
 * interval (shown with an "ms" unit) and the fast counter flag straight through to the model.
 */
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class DigitalConfiguration : ViewModel
    {
        protected const string DigitalConfigurationCategoryName = "\tDigital Configuration";

        /// <summary>
        /// Ctor
        /// </summary>
        public DigitalConfiguration()
        {

        }

        [Browsable(false)]
        public Model.DigitalConfiguration Data
        {
            // The as-cast yields null when m_model holds another type, and then both property
            // accessors would throw.
            get { return m_model as Model.DigitalConfiguration; }
            set { m_model = value; }
        }

        /// <summary>
        /// Supplies the fixed unit text that the attribute attaches to SamplingInterval for the
        /// unit editor.
        /// </summary>
        [ValueAddedToProperty("unit", "SamplingInterval")]
        public string PollIntervalUnit { get { return "ms"; } }

        [Category(DigitalConfigurationCategoryName)]
        [DisplayName("Sampling Interval")]
        [PropertyLook(typeof(PropertyUnitLook))]
        [PropertyFeel("editunit")]
        [PropertyValidatorAttribute(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 10, 100)] // From 10 to 100 milliseconds
        public int SamplingInterval { get { return Data.SamplingInterval; } set { Data.SamplingInterval = value; } }

        /// <summary>
        /// The grid label says Fast Counter, but the value is stored in the model's FastRDI8 field.
        /// </summary>
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [Category(DigitalConfigurationCategoryName)]
        [DisplayName("Fast Counter")]
        [PropertyFeel("checkbox")]
        public bool FastCounter { get { return Data.FastRDI8; } set { Data.FastRDI8 = value; } }
    }
}
