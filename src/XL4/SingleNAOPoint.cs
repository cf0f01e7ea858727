using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.XL4
{
    /// <summary>
    /// Class used on the NonRedundant AO Page.
    /// </summary>
    public class SingleNAOPoint
    {
        #region Members

        int _state;
        int _id;
        string _ioModule = "-";

        #endregion

        #region Construction

        /// <summary>
        /// Creates a point for the given module.
        /// </summary>
        /// <param name="ModuleName"></param>
        /// <param name="ModuleAddr"></param>
        public SingleNAOPoint(string ModuleName, int ModuleAddr)
        {
            // e.g. name "Q34" and address 5 give "Q34 (Addr:5)".
            this._ioModule = string.Format("{0} (Addr:{1})", ModuleName, ModuleAddr);
        }

        #endregion


        // NR AO = Element1
        [PropertyValidator(typeof(PropertyValidatorRange), 0 ,0xffff )]
        public int aoState
        {
            // The 0 to 0xffff range is checked only by the grid validator; the setter stores any
            // int.
            get { return this._state; }
            set { this._state = value; }
        }

        /// <summary>
        /// Command index
        /// </summary>
        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        /// <summary>
        /// From ModuleList.
        /// </summary>
        /// <returns></returns>
        public string IOModule()
        {
            return this._ioModule;
        }
    }
}
