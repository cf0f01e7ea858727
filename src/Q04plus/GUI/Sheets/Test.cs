/*
 * Property sheet that, when selected, puts the passed RtuState.SystemData into its view model and
 * shows that view model in the property grid.
 */
using System;
using System.Windows.Forms;

using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.GUI.Sheets
{
  public class Test : Base
  {
    #region "Members"
    protected Q04plus m_owner;
    #endregion
    #region "Constructors"
    public Test(Q04plus owner)
    {
      m_owner = owner;
      ef = new ViewModel.Test();
    }
    #endregion

    #region "Event Handlers"
    public override void SheetSelected(Object data)
    {
      // If data is not a SystemData, the as-cast yields null and the model becomes null.
      RtuState.SystemData systemData = data as RtuState.SystemData;

      ef.Model = systemData;

      pgSettings.SelectedObject = ef;

      // super call
      SetData(data);
    }
    #endregion
  }
}
