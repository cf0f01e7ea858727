/*
 * Holds one analogue input's module label and an integer state that starts at 0 until SetState is
 * called; e.g. ("Mod", 5) gives the label "Mod (Addr:5)".
 */
namespace Workbench.XL4
{
    public class SingleNAIPoint
    {
        private string _ioModule = "-";
        public int aiState
        {
            get { return _state; }
        }

        private int _state;

        public SingleNAIPoint(string ModuleName, int ModuleAddr)
        {
            _ioModule = string.Format("{0} (Addr:{1})", ModuleName, ModuleAddr);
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
