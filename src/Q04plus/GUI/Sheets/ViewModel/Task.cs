/*
 * Grid view-model for comms tasks. It exposes the Model.Task fields as properties whose attributes
 * set each row's category, order, editor and id. The serial-settings display names and category
 * label are the same strings that Base matches when it fills drop-downs and hides rows. Master
 * narrows the bound model to Model.Master.
 */
using System;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Settings;
namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class Task : ViewModel
    {
        /// <summary>
        /// Order constants set the sort position within a category. Id constants are the grid
        /// property ids that lookups such as FindProperty use.
        /// </summary>
        public const int CommsTaskBaseOrder = 0;
        public const int EnabledOrder = 1;
        public const int CommPortOrder = 3;

        public const int CommsTaskBaseId = 0;
        public const int EnabledId = 1;
        public const int CommPortId = 3;

        public const int CommPortBaseOrder = 0;
        public const int BaudRateOrder = CommPortBaseOrder+1;
        public const int DataBitsOrder = CommPortBaseOrder+2;
        public const int ParityOrder = CommPortBaseOrder+3;
        public const int StopBitsOrder = CommPortBaseOrder+4;

        /// <summary>
        /// The base equals CommPortId, so BaudRate, DataBits, Parity and StopBits get ids 4, 5, 6
        /// and 7.
        /// </summary>
        public const int CommPortBaseId = 3;
        public const int BaudRateId = CommPortBaseId+1;
        public const int DataBitsId = CommPortBaseId+2;
        public const int ParityId = CommPortBaseId+3;
        public const int StopBitsId = CommPortBaseId+4;

        /// <summary>
        /// Base matches this label in DisplayedValuesNeeded, and finds the settings category by the
        /// label below in HideCommPortSettings, so renaming either breaks those lookups.
        /// </summary>
        public const string CCommPortLabel = "Communication Port";
        public const string CPortSettingsDefaultsLabel = "Serial Port Settings";
        /// <summary>
        /// A category order of 10 sorts the serial settings after the Configuration category, which
        /// has order 1.
        /// </summary>
        private const int CPortSettingsDefaultsOrder = CommPortBaseOrder+10;


        /// <summary>
        /// Hidden from the grid. When the model is not a Task, this returns null and every property
        /// getter below throws.
        /// </summary>
        [Browsable( false )]
        public new Model.Task Data
        {
            get { return m_model as Model.Task; }
            set { m_model = value; }
        }

        /// <summary>
        /// The category text must match ConfigurationCategoryName exactly, tab included, for the
        /// rows to share one category.
        /// </summary>
        [SortedCategory( "\tConfiguration", ConfigurationCategoryOrder), PropertyFeel("checkbox"), SortedProperty( EnabledOrder), DisplayName("Enabled"), PropertyLook( typeof( PropertyCheckboxLook))]
        public bool Enabled
        {
            get { return Data.Enabled; }
            set { Data.Enabled = value; }
        }

        /// <summary>
        /// A read-only value hidden from the grid.
        /// </summary>
        [Browsable( false )]
        public string Type
        {
            get { return Data.CommsType; }
        }

        [Category("\tConfiguration"), PropertyFeel("list"), SortedProperty(CommPortOrder), PropertyId(CommPortId), DisplayName(CCommPortLabel), SortedCategory("\tConfiguration", ConfigurationCategoryOrder), Description("Specify the communication port on the RTU that the task will use.")]
        public string CommPort
        {
            get { return Data.CommPort; }
            set { Data.CommPort = value; }
        }

        /// <summary>
        /// These four properties write straight through to the model's CommPortSettings. "Baud
        /// Rate", "Parity" and "Stop Bits" get drop-down values from Base; "Data Bits" has no
        /// branch there.
        /// </summary>
        [Category(CPortSettingsDefaultsLabel), DisplayName("Baud Rate"), PropertyFeel("list"), SortedProperty(BaudRateOrder), SortedCategory(CPortSettingsDefaultsLabel, CPortSettingsDefaultsOrder),Description("Specify the baud rate of the device connected to the RTU.")]
        public int BaudRate
        {
            get { return Data.CommPortSettings.BaudRate; }
            set { Data.CommPortSettings.BaudRate = value; }
        }

        [Category(CPortSettingsDefaultsLabel), DisplayName("Data Bits"), PropertyFeel("list"), SortedProperty(DataBitsOrder), SortedCategory(CPortSettingsDefaultsLabel, CPortSettingsDefaultsOrder), Description("Specify the number of data bits used by the device connected to the RTU.")]
        public int DataBits
        {
            get { return Data.CommPortSettings.DataBits; }
            set { Data.CommPortSettings.DataBits = value; }
        }

        [Category(CPortSettingsDefaultsLabel), DisplayName("Parity"), PropertyFeel("list"), SortedProperty(ParityOrder), SortedCategory(CPortSettingsDefaultsLabel, CPortSettingsDefaultsOrder), Description("Specify what type of parity is used by the device connected to the RTU.")]
        public string Parity
        {
            get { return Data.CommPortSettings.Parity; }
            set { Data.CommPortSettings.Parity = value; }
        }

        [Category(CPortSettingsDefaultsLabel), DisplayName("Stop Bits"), PropertyFeel("list"), SortedProperty(StopBitsOrder), SortedCategory(CPortSettingsDefaultsLabel, CPortSettingsDefaultsOrder), Description("Specify the number of stop bits used by the device connected to the RTU.")]
        public int StopBits
        {
            get { return Data.CommPortSettings.StopBits; }
            set { Data.CommPortSettings.StopBits = value; }
        }
    }

    /// <summary>
    /// Adds only a typed view of the model and a property id constant.
    /// </summary>
    public class Master : Task
    {
        public const int AddressPropertyId = 4;

        [Browsable( false )]
        public new Model.Master Data
        {
            get { return m_model as Model.Master; }
            set { m_model = value; }
        }
    }
}
