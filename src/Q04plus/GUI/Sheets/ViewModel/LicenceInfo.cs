/*
 * Exposes a licence model's serial number and licence code as editable properties for a property
 * grid, with attributes setting each one's category, sort order, label and help text. Both
 * properties read and write straight through to the Info model returned by GetModel, so no value
 * is held here.
 */
namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    using System.ComponentModel;

    using VisualHint.SmartPropertyGrid;

    using Workbench.Q04plus.Model;
    using Workbench.Q04plus.Model.Licence;

    public class LicenceInfo : ViewModel
    {
        public const int FirstFeaturePropertyId = 5;
        /// <summary>
        /// Sort key for the Licence Code category in SortedCategory; the Serial Number category
        /// uses 1.
        /// </summary>
        private const int LicenceCodePropertyOrder = 1037;

        /// <summary>
        /// Fetched again through GetModel on every access rather than kept in a field.
        /// </summary>
        private Info LicenceInfoModel
        {
            get
            {
                return this.GetModel<Info>();
            }
        }

        [SortedCategory("\tSerial Number", 1)]
        [Category("\tSerial Number")]
        [SortedProperty(1)]
        [DisplayName("Serial Number")]
        [Description("To validate licences on the RTU enter the RTU serial number as reported in the overview category.")]
        public string SerialNumber
        {
            get { return this.LicenceInfoModel.SerialNumber; }
            set { this.LicenceInfoModel.SerialNumber = value; }
        }

        [Category("Licence Code")]
        [SortedCategory("Licence Code", LicenceCodePropertyOrder)]
        [DisplayName("Licence Code")]
        [Description("To show the current licence: click \"Read Licence\" button to retrieve the current licence code from the RTU , licenced features will be ticked.\n" +
                     "To a assign license code: tick the required features, apply for licence code from VellaZa  enter the licence code and click \"Write Licence\".")]
        public string LicenceCode
        {
            get { return this.LicenceInfoModel.Code; }
            set { this.LicenceInfoModel.Code = value; }
        }
    }
}
