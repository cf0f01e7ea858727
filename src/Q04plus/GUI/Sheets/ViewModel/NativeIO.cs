/*
 * NativeIO adds nothing to CommsIOModule and only chains to its parameterless constructor.
 */
namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
  public class NativeIO : CommsIOModule
  {
    public NativeIO()
      : base()
    {
    }
  }
}
