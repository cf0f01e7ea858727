using System.Collections.Generic;

using SmartPropertyGrid = VisualHint.SmartPropertyGrid ;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema ;

namespace Workbench.Q04plus.GUI.Sheets
{
	/// <summary>
	/// This class is a base class to user controls which allow
	/// to edit an ordered list of IO points. 
	/// It manages the property grid and implements common operations,
	/// while dedicating specific displaying and parsing operations to
	/// derived classes. 
	/// </summary>
	public partial class IOConfiguration : Base
	{
		#region Code généré par le Concepteur de Composants 

		#region Divers

		protected object[] m_options ;

		// REMARQUE : la procédure suivante est requise par le Concepteur de Composants
		// Elle peut être modifiée en utilisant le Concepteur de Composants.  
		// Ne pas la modifier en utilisant l'éditeur de code.
		private System.ComponentModel.IContainer components = null;
		
		public string SheetTitle = "" ;
		public string PointLabel = "" ;

		#endregion

		#region The constructor

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="owner">The owner of this class.</param>
		/// <param name="schema">The <tt>Schema</tt> object, allowing to
		/// access the data <tt>Range</tt>s, as well as the rest of the schema itself.
		/// Can be <c>null</c>.</param>
		public IOConfiguration( Q04plus owner, Schema schema) : base( owner, schema)
		{
			// Necessaire pour les Concepteurs
			InitializeComponent();

            // Disabled values are drawn in the normal text colour instead of the grid's disabled
            // colour.
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;

            this.pgSettings.DisplayedValuesNeeded += new VisualHint.SmartPropertyGrid.PropertyGrid.DisplayedValuesNeededEventHandler(this.DisplayedValuesNeeded);
		}


        #endregion

		#endregion

		/// <summary>
		/// PopulateView runs before base.SheetSelected. Data that is not an AnalogueIOConfiguration
		/// reaches it as null.
		/// </summary>
		public override void SheetSelected( object data)
		{
            Model.AnalogueIOConfiguration aioConfig = 
                data as Model.AnalogueIOConfiguration ;
            ef = new GUI.Sheets.ViewModel.ViewModel() ;
			ef.Model = aioConfig ;

			this.PopulateView(aioConfig);

			base.SheetSelected(data);
		}

		protected override string GetSheetTitle()
		{
			return "";
		}

		protected override bool SetHelpComments()
		{
			return true ;
        }

		/// <summary>
		/// Options are chosen by the property's Name through GetListOptions; the base returns null.
		/// </summary>
		protected void DisplayedValuesNeeded(object sender, SmartPropertyGrid.DisplayedValuesNeededEventArgs e)
		{
            SmartPropertyGrid.Property prop = ((SmartPropertyGrid.PropertyDeepEnumerator)e.PropertyEnum).Property;
            int propId = prop.Id ;
            string name = prop.Name ;
            string displayName = prop.DisplayName ;
            object value = prop.Value ;
            object tag = prop.Tag ;

            e.DisplayedValuePairs = GetListOptions(prop.Name) ;
		}

		protected virtual object[] GetListOptions(string propertyName)
		{
			return null;
		}

		protected virtual void PopulateView(Model.AnalogueIOConfiguration config)
		{
		}

		/// <summary>
		/// An empty list adds no category. Rows are numbered from 1, e.g. "Analogue Input: 1", or
		/// just "1" when pointLabel is empty.
		/// </summary>
		protected virtual void DrawIOList( List<Model.IOPointConfiguration> points, string memberName,
			string title, string pointLabel, string helpText)
		{
			if(points.Count == 0)
			{
				return;
			}

			SmartPropertyGrid.PropertyEnumerator rootCat = pgSettings.AppendRootCategory(0, title);
			string s = pointLabel ;
			if(s.Length > 0)
				s += ": " ;
			s += "{0}" ;
			int id = 1 ;
			for(int i = 0; i < points.Count; i++)
			{
				// A point that fails to append is skipped, and the remaining points are still
				// listed.
				try
				{
                    string name = string.Format(s, i + 1);
					SmartPropertyGrid.PropertyEnumerator fieldType = pgSettings.AppendProperty(
                        rootCat, id++, name, 
                        points[i], memberName, helpText);
                    fieldType.Property.Feel = pgSettings.GetRegisteredFeel("list");
                }
				catch(System.Exception)
				{
				}
			}
		}
	}
}
