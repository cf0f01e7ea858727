/*
 * Exposes a Model.Slave to the property grid as a single Address property in the Configuration
 * category, along with the id and sort-order constants that the grid attributes use. Data casts
 * the stored model, so a model of another type gives null and Address then throws.
 */
using System.ComponentModel;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    /// <summary>
    /// Slave data
    /// </summary>
    public class Slave : Task
    {
        // slave base parameters
        public const int SlaveBaseOrder = 0;

        // port settings parameters
        public const int AddressPropertyOrder = 2;

        // slave base identifiers
        public const int SlaveBaseId = 0;

        // port settings parameters
        public const int AddressPropertyId = 2;

        public Slave() { }

        #region View model properties
        /// <summary>
        /// Hidden from the grid so only Address is displayed.
        /// </summary>
        [Browsable(false)]
        public Model.Slave Data
        {
            get
            {
                return m_model as Model.Slave;
            }
            set
            {
                this.m_model = value;    
            }
        }

        /// <summary>The address of this RTU (0..255).</summary>
        [VisualHint.SmartPropertyGrid.PropertyId(AddressPropertyId)]
        [VisualHint.SmartPropertyGrid.SortedProperty(AddressPropertyOrder)]
        [VisualHint.SmartPropertyGrid.SortedCategory("\tConfiguration", 1)]
        [VisualHint.SmartPropertyGrid.PropertyFeel("maskededit")]
        [System.ComponentModel.Category("\tConfiguration")]
        [System.ComponentModel.Description("Specifies the RTU's address (0..255).")]
        [System.ComponentModel.DisplayName("Address")]
        public int Address
        {
            get
            {
                // No range check here; ModbusSlave attaches a range validator found by
                // AddressPropertyId.
                return this.Data.Address;
            }
            set
            {
                this.Data.Address = value;
            }
        }
        #endregion
    }
}
