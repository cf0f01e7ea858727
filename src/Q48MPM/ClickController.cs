/*
 * Drives cell behaviour in a SourceGrid grid. A click, or the space key, toggles the cell text
 * between "X" and empty. Hovering highlights the cell together with its headers in row 1 and
 * column 1. Callers learn of clicks and key presses through CellSelected, which carries the row
 * and column.
 */
using System;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using System.Drawing;

namespace Workbench.Q48MPM
{
    public class ClickController : SourceGrid.Cells.Controllers.ControllerBase
    {
        public delegate void CellSelectedDelegate(int row, int col);

        public event CellSelectedDelegate CellSelected;
        /// <summary>
        /// One view instance is applied to every highlighted cell, so changing it restyles all of
        /// them at once.
        /// </summary>
        private SourceGrid.Cells.Views.Cell _mouseEnterView = new SourceGrid.Cells.Views.Cell();
        private SourceGrid.Cells.Views.Cell _mouseLeaveView;
        private SourceGrid.Cells.Views.Cell _mouseLeaveHeaderView;

        public ClickController()
        {
            _mouseEnterView.BackColor = Color.FromArgb(192, 192, 192);
            _mouseEnterView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            _mouseEnterView.Font = new Font(new FontFamily("Arial"), 8.25f, FontStyle.Bold);
        }

        public override void OnClick(CellContext sender, EventArgs e)
        {
            // Any text other than "X", empty included, becomes "X".
            sender.Value = (sender.DisplayText == "X") ? "" : "X";
            if (CellSelected != null)
            {
                this.CellSelected(sender.Position.Row, sender.Position.Column);
            }
        }

        // KeyDown event is also necessary to handle operative key while selecting a cell.
        public override void OnKeyDown(CellContext sender, System.Windows.Forms.KeyEventArgs e)
        {
            //Only the space key toggles the checkbox
            if (e.KeyCode == System.Windows.Forms.Keys.Space)
            {
                sender.Value = (sender.DisplayText == "X") ? "" : "X";
            }

            // Raised for every key press, not only space.
            if (CellSelected != null)
            {
                this.CellSelected(sender.Position.Row, sender.Position.Column);
            }
        }

        public override void OnMouseEnter(CellContext sender, EventArgs e)
        {
            base.OnMouseEnter(sender, e);

            // The views in use before the highlight are stored so OnMouseLeave can put them back.
            // Only the latest cell's views are kept, so enter and leave must come in pairs.
            _mouseLeaveView = sender.Cell.View as SourceGrid.Cells.Views.Cell;
            _mouseLeaveHeaderView = sender.Grid.GetCell(sender.Position.Row, 1).View as SourceGrid.Cells.Views.Cell;

            // The row header is taken as column 1 of the hovered row, and the column header as row
            // 1 of the hovered column.
            Position p = new Position(sender.Position.Row, 1);
            sender.Grid.GetCell(p).View = _mouseEnterView;
            sender.Grid.InvalidateCell(p);

            p = new Position(1, sender.Position.Column);
            sender.Grid.GetCell(p).View = _mouseEnterView;
            sender.Grid.InvalidateCell(p);

            sender.Cell.View = _mouseEnterView;            
            sender.Grid.InvalidateCell(sender.Position);
        }


        public override void OnMouseLeave(CellContext sender, EventArgs e)
        {
            base.OnMouseLeave(sender, e);

            Position p = new Position(sender.Position.Row, 1);
            // Both header cells receive the view saved from column 1 of the row, while the hovered
            // cell gets its own saved view back.
            sender.Grid.GetCell(p).View = _mouseLeaveHeaderView;
            sender.Grid.InvalidateCell(p);

            p = new Position(1, sender.Position.Column);
            sender.Grid.GetCell(p).View = _mouseLeaveHeaderView;
            sender.Grid.InvalidateCell(p);

            sender.Cell.View = _mouseLeaveView;            
            sender.Grid.InvalidateCell(sender.Position);
        }
    }
}
