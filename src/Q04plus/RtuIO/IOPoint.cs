/*
 * An abstract base for I/O points with no members beyond a parameterless constructor.
 */
using WorkshopPropertyGrid;
using VisualHint.SmartPropertyGrid;

namespace Workbench.Q04plus.RtuIO
{
    public abstract class IOPoint
    {
        public IOPoint()
        {
        }
	}
}
