namespace Workbench.XL4
{
    /// <summary>
    /// One digital output point, shown in a sheet alongside the module it is mapped to.
    /// </summary>
    public class SingleNDOPoint
    {
        public int doState
        {
            get { return _state; }
            set { _state = value; }
        }
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        private int _state;
        // info details for sheet
        private int _id;
        private string _ioModule = "-";
        public SingleNDOPoint(string ModuleName, int ModuleAddr)
        {
            // The module label is fixed at construction, for example "IO (Addr:3)".
            _ioModule = string.Format("{0} (Addr:{1})", ModuleName, ModuleAddr);
        }
        /// <summary>
        /// return the Io Module that this is mapped to - for display
        /// </summary>
        /// <returns></returns>
        public string IOModule()
        {
            // Used only for display.
            return _ioModule;
        }
    }
}
