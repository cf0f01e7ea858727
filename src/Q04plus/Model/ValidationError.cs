/*
 * Records a validation failure's source, message and reference, each defaulting to an empty
 * string.
 */
namespace Workbench.Q04plus.Model
{
  public class ValidationError
  {
    #region "Members"
    public object Source = "";
    public string Message = "";
    public object Ref = "";
    #endregion
    #region "Constructors"
    #endregion
  }
}
