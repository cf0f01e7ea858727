/*
 * This sheet lists the placeholder modules of a PlaceHolderContainer, showing each one's DI, DO,
 * AI and AO counts and its channel range, followed by a totals row. SheetSelected stores the
 * container and then calls UpdateDisplay, which reads that field, so it needs a container set
 * first. Double-clicking a row hands the module in its Tag to the owner for navigation.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using VellaZa.Controls;

using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets
{
  public partial class ExtraIOOverview : Workbench.HandlerBase.CustomSheetBase
  {
    /// <summary>
    /// Grey fore colour used for every range cell.
    /// </summary>
    private Color C_DisabledModuleColor = Color.FromArgb( 176, 176, 176 );
    private const string C_Totals = @"Totals";

    private Q04plus m_owner;
    private Model.PlaceHolderContainer m_placeHolderContainer;

    public ExtraIOOverview( Q04plus parent )
    {
      InitializeComponent();

      m_owner = parent;
    }

    public string SheetLabel
    {
      get { return @"Extra IO Overview (2)"; }
    }

    public override void SheetSelected( object data )
    {
      Model.PlaceHolderContainer item = data as Model.PlaceHolderContainer;
      // Data that is not a container is ignored, and the previous container and display are kept.
      if ( null == item )
        return;

      m_placeHolderContainer = item;
      LabelTitle.Text = m_owner.GetTaskDisplayName( m_placeHolderContainer.GetKeyString() );

      UpdateDisplay();
    }

    public void UpdateDisplay()
    {
      // These totals count only placeholders. The cumulative counters below add up every module
      // and serve as running channel offsets.
      int placeholderMaxDI = 0;
      int placeholderMaxDO = 0;
      int placeholderMaxAI = 0;
      int placeholderMaxAO = 0;

      int cumulativeDI = 0;
      int cumulativeDO = 0;
      int cumulativeAI = 0;
      int cumulativeAO = 0;

      IOModule[] modulesList = m_placeHolderContainer.GetModulesList( false );

      IOModulesListView.Items.Clear();
      foreach ( IOModule module in modulesList )
      {
        // Non-placeholder modules get no row, but they still advance the offsets, so later
        // placeholder ranges start after their channels.
        if ( !( module is Model.PlaceHolder ) )
        {
          cumulativeDI += module.DI;
          cumulativeDO += module.DO;
          cumulativeAI += module.AI;
          cumulativeAO += module.AO;
        }
        else
        {
          Model.PlaceHolder placeHolder = module as Model.PlaceHolder;
          placeholderMaxDI += placeHolder.DI;
          placeholderMaxDO += placeHolder.DO;
          placeholderMaxAI += placeHolder.AI;
          placeholderMaxAO += placeHolder.AO;

          ListViewItem listItem = IOModulesListView.Items.Add( new ListViewItem( placeHolder.Name ) );
          // Without this, the ForeColor set on each sub-item would be overridden by the item's
          // style.
          listItem.UseItemStyleForSubItems = false;

          ListViewItem.ListViewSubItem diItemCount = listItem.SubItems.Add( placeHolder.DI.ToString() );
          // The range uses the offset from before this placeholder is added. For example, a module
          // with DI 8 followed by a placeholder with DI 4 gives "9 - 12", and the offset then
          // becomes 12.
          ListViewItem.ListViewSubItem diItemRange = listItem.SubItems.Add( GetIOText( placeHolder.DI, cumulativeDI ) );
          diItemRange.ForeColor = C_DisabledModuleColor;

          ListViewItem.ListViewSubItem doItemCount = listItem.SubItems.Add( placeHolder.DO.ToString() );
          ListViewItem.ListViewSubItem doItemRange = listItem.SubItems.Add( GetIOText( placeHolder.DO, cumulativeDO ) );
          doItemRange.ForeColor = C_DisabledModuleColor;

          ListViewItem.ListViewSubItem aiItemCount = listItem.SubItems.Add( placeHolder.AI.ToString() );
          ListViewItem.ListViewSubItem aiItemRange = listItem.SubItems.Add( GetIOText( placeHolder.AI, cumulativeAI ) );
          aiItemRange.ForeColor = C_DisabledModuleColor;

          ListViewItem.ListViewSubItem aoItemCount = listItem.SubItems.Add( placeHolder.AO.ToString() );
          ListViewItem.ListViewSubItem aoItemRange = listItem.SubItems.Add( GetIOText( placeHolder.AO, cumulativeAO ) );
          aoItemRange.ForeColor = C_DisabledModuleColor;

          // The double-click handler reads this Tag back to find the module.
          listItem.Tag = (Object)module;

          cumulativeDI += placeHolder.DI;
          cumulativeDO += placeHolder.DO;
          cumulativeAI += placeHolder.AI;
          cumulativeAO += placeHolder.AO;
        }
      }

      // Blank row that separates the modules from the totals.
      IOModulesListView.Items.Add( string.Empty );
      ListViewItem totalItem = new ListViewItem();

      totalItem.Text = m_owner.GetString( C_Totals );
      // Range columns are filled with empty strings so each total lines up under its count column.
      totalItem.SubItems.Add( placeholderMaxDI.ToString() );
      totalItem.SubItems.Add( string.Empty );
      totalItem.SubItems.Add( placeholderMaxDO.ToString() );
      totalItem.SubItems.Add( string.Empty );
      totalItem.SubItems.Add( placeholderMaxAI.ToString() );
      totalItem.SubItems.Add( string.Empty );
      totalItem.SubItems.Add( placeholderMaxAO.ToString() );
      totalItem.SubItems.Add( string.Empty );
      IOModulesListView.Items.Add( totalItem );
      IOModulesListView.AutoResizeColumns( ColumnHeaderAutoResizeStyle.HeaderSize );
    }

    /// <summary>
    /// Builds a 1-based, inclusive range: offset 8 with a count of 4 gives "9 - 12". A count of 0
    /// gives an empty string.
    /// </summary>
    private string GetIOText( int ioCount, int offset )
    {
      if ( ioCount == 0 )
        return "";

      return string.Format( "{0}", ( offset + 1 ) + "" + " - " + ( offset + ioCount ) );
    }

    private void IOModulesListView_DoubleClick( object sender, EventArgs e )
    {
      if ( IOModulesListView.SelectedItems.Count == 0 || IOModulesListView.SelectedItems[ 0 ] == null )
        return;

      // The blank and totals rows have no Tag, so the module is null for them. Any exception from
      // the cast or from navigation is swallowed.
      try
      {
        Workbench.Q04plus.Model.IOModule module = (Model.IOModule)IOModulesListView.SelectedItems[ 0 ].Tag;
        m_owner.GoToModulePage( module );
      }
      catch ( Exception )
      {

      }
    }

  }
}
