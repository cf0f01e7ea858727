using System;
using System.Windows.Forms;

namespace VellaZa.Controls
{
    /// <summary>
    /// A ListView that does not flicker while its items are updated: it paints double buffered.
    /// </summary>
    public class ListViewNF : ListView
    {
        public ListViewNF()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }
    }
}
