/*
 * Holds a single string Value for an IO point, starting as an empty string rather than null.
 */
namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
  public class IOPoint
  {
    #region "Properties"
    public string Value
    {
      get
      {
        return m_value;
      }
      set
      {
        m_value = value;
      }
    }
    #endregion
    #region "Members"
    private string m_value = "";
    #endregion

  }
}
