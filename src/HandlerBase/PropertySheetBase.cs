namespace Workbench.HandlerBase
{
    /// <summary>
    /// Base for property sheets shown by a device handler
    /// </summary>
    public class PropertySheetBase
    {
        /// <summary>
        /// Called when this sheet is selected in the tree
        /// </summary>
        public virtual void SheetSelected()
        {
        }

        /// <summary>
        /// Called when this sheet is deselected in the tree
        /// </summary>
        public virtual void SheetDeselected()
        {
        }

        /// <summary>
        /// Called when the connection to the device is terminated
        /// </summary>
        public virtual void ConnectionTerminated()
        {
        }
    }
}
