/*
 * A sample view model for the SmartPropertyGrid. It has nine string properties, each backed by a
 * field preset to the same placeholder text, spread over three categories. The attributes decide
 * placement. SortedCategory gives the categories Configuration, Settings and AAA Last category the
 * indices 1, 2 and 3. PropertyId and SortedProperty rank properties within a category, and
 * DisplayName sets the label shown. The class holds no logic beyond get and set.
 */
using System.Windows.Forms;

using System.ComponentModel;
using SmartPropertyGrid = VisualHint.SmartPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    // class Test
    public class Test : ViewModel
    {
        /// <summary>
        /// Only one property per category carries SortedCategory; here it gives Configuration index
        /// 1.
        /// </summary>
        [SmartPropertyGrid.PropertyId(1)]
        [Category("Configuration")]
        [Description("Description.")]
        [DisplayName("1. Prop1")]
        [SmartPropertyGrid.PropertyFeel("edit")]
        [SmartPropertyGrid.SortedCategory("Configuration", 1)]
        /// <summary>
        /// Property Prop1
        /// </summary>
        [SmartPropertyGrid.SortedProperty(1)]
        public string Prop1
        {
            get { return m_prop1; }
            set { m_prop1 = value; }
        }
        /// <summary>
        /// Attribute order in the source makes no difference; PropertyId and SortedProperty 2 place
        /// Prop2 after Prop1 in Configuration.
        /// </summary>
        [SmartPropertyGrid.PropertyFeel("edit")]
        [SmartPropertyGrid.PropertyId(2)]
        [SmartPropertyGrid.SortedProperty(2)]
        [Category("Configuration")]
        [Description("Description.")]
        [DisplayName("2. Prop2")]
        /// <summary>
        /// Property Prop2
        /// </summary>
        public string Prop2
        {
            get { return m_prop2; }
            set { m_prop2 = value; }
        }
        [Category("Configuration")]
        [Description("Description.")]
        [DisplayName("3. Prop3")]
        [SmartPropertyGrid.PropertyFeel("edit")]
        [SmartPropertyGrid.PropertyId(3)]
        [SmartPropertyGrid.SortedProperty(3)]
        /// <summary>
        /// Property Prop3
        /// </summary>
        public string Prop3
        {
            get
            {
                return m_prop3;
            }
            set
            {
                m_prop3 = value;
            }
        }

        /// <summary>
        /// Settings repeats PropertyId values 1 to 3 and the display labels used in Configuration,
        /// so a label alone does not tell which property a row belongs to.
        /// </summary>
        [SmartPropertyGrid.SortedCategory("Settings", 2)]
        [Category("Settings")]
        [Description("Description.")]
        [DisplayName("1. Prop1")]
        [SmartPropertyGrid.PropertyFeel("edit")]
        [SmartPropertyGrid.PropertyId(1)]
        [SmartPropertyGrid.SortedProperty(1)]
        /// <summary>
        /// Property Prop4
        /// </summary>
        public string Prop4
        {
            get
            {
                return m_prop4;
            }
            set
            {
                m_prop4 = value;
            }
        }
        [SmartPropertyGrid.PropertyFeel("edit")]
        [SmartPropertyGrid.PropertyId(2)]
        [SmartPropertyGrid.SortedProperty(2)]
        [Description("Description.")]
        [DisplayName("2. Prop2")]
        [Category("Settings")]
        /// <summary>
        /// Property Prop5
        /// </summary>
        public string Prop5
        {
            get
            {
                return m_prop5;
            }
            set
            {
                m_prop5 = value;
            }
        }
        [SmartPropertyGrid.PropertyFeel("edit")]
        [SmartPropertyGrid.PropertyId(3)]
        [SmartPropertyGrid.SortedProperty(3)]
        [Category("Settings")]
        [Description("Description.")]
        [DisplayName("3. Prop3")]
        /// <summary>
        /// Property Prop6
        /// </summary>
        public string Prop6
        {
            get
            {
                return m_prop6;
            }
            set
            {
                m_prop6 = value;
            }
        }

        /// <summary>
        /// Prop8 has PropertyId 8 but no SortedProperty, as do Prop7 and Prop0 below, so no sort
        /// index fixes their order in this category.
        /// </summary>
        [SmartPropertyGrid.SortedCategory("AAA Last category", 3)]
        [Description("Description.")]
        [SmartPropertyGrid.PropertyFeel("edit")]
        [SmartPropertyGrid.PropertyId(8)]
        [DisplayName("2. Prop2")]
        [Category("AAA Last category")]
        /// <summary>
        /// Property Prop8
        /// </summary>
        public string Prop8
        {
            get
            {
                return m_prop8;
            }
            set
            {
                m_prop8 = value;
            }
        }
        /// <summary>
        /// Prop7 is labelled "Z. Prop1". Its category is ranked last by SortedCategory 3 on Prop8,
        /// even though the name AAA Last category sorts first alphabetically.
        /// </summary>
        [Description("Description.")]
        [SmartPropertyGrid.PropertyFeel("edit")]
        [SmartPropertyGrid.PropertyId(9)]
        [Category("AAA Last category")]
        [DisplayName("Z. Prop1")]
        /// <summary>
        /// Property Prop7
        /// </summary>
        public string Prop7
        {
            get
            {
                return m_prop7;
            }
            set
            {
                m_prop7 = value;
            }
        }
        /// <summary>
        /// Prop0 has neither a PropertyId nor a sort index, and it is backed by m_prop9 rather than
        /// a field named after it.
        /// </summary>
        [SmartPropertyGrid.PropertyFeel("edit")]
        [Description("Description.")]
        [DisplayName("A. Prop3")]
        [Category("AAA Last category")]
        /// <summary>
        /// Property Prop0
        /// </summary>
        public string Prop0
        {
            get
            {
                return m_prop9;
            }
            set
            {
                m_prop9 = value;
            }
        }

        /// <summary>
        /// Every backing field starts with the same text, so all nine rows show identical values
        /// until they are edited.
        /// </summary>
        private string m_prop1 = "Lorem ipsum dolor sit amet";
        private string m_prop2 = "Lorem ipsum dolor sit amet";
        private string m_prop3 = "Lorem ipsum dolor sit amet";
        private string m_prop4 = "Lorem ipsum dolor sit amet";
        private string m_prop5 = "Lorem ipsum dolor sit amet";
        private string m_prop6 = "Lorem ipsum dolor sit amet";
        private string m_prop8 = "Lorem ipsum dolor sit amet";
        private string m_prop7 = "Lorem ipsum dolor sit amet";
        private string m_prop9 = "Lorem ipsum dolor sit amet";

        /// <summary>
        /// Nothing to initialize; the field initializers set all defaults.
        /// </summary>
        public Test()
        {
        }
    }
}
