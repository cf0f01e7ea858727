/*
 * Declares an empty state type that has only a parameterless constructor.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    public class EState
    {
        public EState()
        {
        }
    }
}
