/*
 * Holds one digital input's integer state and a label naming its module and address. SetState
 * writes the state, and the grid reads it through diState by name.
 */
using System.Windows.Forms;
using Comms.XL4;

namespace Workbench.XL4
{
    public class SingleNDIPoint
    {
        private int _state;
        public int diState
        {
            get
            {
                return _state;
            }
        }

        private string _ioModule = "-";

        public SingleNDIPoint(string ModuleName, int ModuleAddr)
        {
            // Example: module IO8 at address 3 gives "IO8 (Addr:3)".
            _ioModule = ModuleName + " (Addr:" + ModuleAddr + ")";
        }

        public string IOModule()
        {
            return _ioModule;
        }

        public void SetState(int newState)
        {
            _state = newState;
        }
    }
}
