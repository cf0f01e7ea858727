/*
 * Describes tree view entries: each node carries an Action, a list of menu items that can nest
 * through their own Items lists, and a ViewInfo built from whichever of property sheet, model and
 * task is supplied; blank pages carry only a title and text.
 */
using System.Collections.Generic;

namespace Workbench.Q04plus.GUI
{
  public class TreeViewNodeMenuItems
  {
    #region "Members"
    public string Name;
    public string DisplayName;
    public List<TreeViewNodeMenuItems> Items = new List<TreeViewNodeMenuItems>();
    #endregion
    #region "Constructors"
    #endregion
  }

  public class BlankPageInfo
  {
    #region "Members"
    public string Title;
    public string Text;

    #endregion
    #region "Constructors"
    #endregion
  }

  public class TreeViewNodeInfo
  {
    #region "Constructors"
    /// <summary>
    /// Every constructor, including this one, creates a ViewInfo, so ViewInfos is never null
    /// straight after construction.
    /// </summary>
    public TreeViewNodeInfo()
    {
      ViewInfos = new ViewInfo();
    }

    public TreeViewNodeInfo(object propSheet, Model.Model model)
    {
      ViewInfos = new ViewInfo(propSheet, model);
    }

    public TreeViewNodeInfo(object propSheet, Model.Model model, Task.RtuTask task)
    {
      ViewInfos = new ViewInfo(propSheet, model, task);
    }
    #endregion

    #region "Actions"
    /// <summary>
    /// AddPlaceHolders equals 3, the bitwise OR of AddSubModules and CanBeDeleted, so these values
    /// cannot be combined as independent flags.
    /// </summary>
    public enum Action
    {
      None = 0,
      AddSubModules = 1,
      CanBeDeleted = 2,
      AddPlaceHolders = 3,

    }
    #endregion

    #region "Members"

    public Action Actions;
    public List<TreeViewNodeMenuItems> MenuItems = new List<TreeViewNodeMenuItems>();
    public ViewInfo ViewInfos;

    #endregion

  }
}
