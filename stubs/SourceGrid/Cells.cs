// Stand-in for SourceGrid's cells: a cell (value, view, span, controllers), the column and row
// sizes it reaches, the visual view that paints it, and the controller base that gets its mouse and
// keyboard events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevAge.Drawing.VisualElements;

namespace SourceGrid.Cells
{
    public class Cell
    {
        object _value;
        int _rowSpan = 1;
        int _columnSpan = 1;
        Views.Cell _view = Views.Cell.Default;
        internal readonly List<Controllers.ControllerBase> Controllers = new List<Controllers.ControllerBase>();

        internal Grid Grid;
        internal Position Position;

        public Cell()
        {
        }

        public Cell(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Changed();
            }
        }

        public string DisplayText
        {
            get { return _value == null ? "" : _value.ToString(); }
        }

        public Views.Cell View
        {
            get { return _view; }
            set { _view = value ?? Views.Cell.Default; }
        }

        public int RowSpan
        {
            get { return _rowSpan; }
            set
            {
                _rowSpan = Math.Max(1, value);
                Changed();
            }
        }

        public int ColumnSpan
        {
            get { return _columnSpan; }
            set
            {
                _columnSpan = Math.Max(1, value);
                Changed();
            }
        }

        /// <summary>The column this cell is in (the cell must be in a grid).</summary>
        public ColumnInfo Column
        {
            get { return Grid.ColumnInfoAt(Position.Column); }
        }

        /// <summary>The row this cell is in (the cell must be in a grid).</summary>
        public RowInfo Row
        {
            get { return Grid.RowInfoAt(Position.Row); }
        }

        public void AddController(Controllers.ControllerBase controller)
        {
            if (!Controllers.Contains(controller))
                Controllers.Add(controller);
        }

        void Changed()
        {
            if (Grid != null)
                Grid.InvalidateCell(Position);
        }
    }

    public class ColumnInfo
    {
        readonly Grid _grid;
        int _width = 50;

        internal ColumnInfo(Grid grid)
        {
            _grid = grid;
        }

        public int Width
        {
            get { return _width; }
            set
            {
                _width = Math.Max(0, value);
                _grid.LayoutChanged();
            }
        }
    }

    public class RowInfo
    {
        readonly Grid _grid;
        int _height = 20;

        internal RowInfo(Grid grid)
        {
            _grid = grid;
        }

        public int Height
        {
            get { return _height; }
            set
            {
                _height = Math.Max(0, value);
                _grid.LayoutChanged();
            }
        }
    }
}

namespace SourceGrid.Cells.Views
{
    /// <summary>How a cell looks: background, font (the grid's when null), text alignment and the
    /// element that draws the text. One view may be shared by many cells.</summary>
    public class Cell
    {
        internal static readonly Cell Default = new Cell();

        public Color BackColor { get; set; } = Color.White;

        public Font Font { get; set; }

        public DevAge.Drawing.ContentAlignment TextAlignment { get; set; } = DevAge.Drawing.ContentAlignment.MiddleCenter;

        public TextGDI ElementText { get; set; } = new TextGDI();

        internal void Draw(SourceGrid.Cells.Cell cell, Font gridFont, DevAge.Drawing.GraphicsCache graphics, Rectangle area)
        {
            Graphics g = graphics.Graphics;
            g.FillRectangle(graphics.BrushsCache.GetBrush(BackColor), area);
            using (Pen pen = new Pen(SystemColors.ControlDark))
            {
                g.DrawLine(pen, area.Right - 1, area.Top, area.Right - 1, area.Bottom - 1);
                g.DrawLine(pen, area.Left, area.Bottom - 1, area.Right - 1, area.Bottom - 1);
            }

            TextGDI text = ElementText;
            if (text == null)
                return;
            text.Value = cell.DisplayText;
            text.Font = Font ?? gridFont;
            text.ForeColor = SystemColors.ControlText;
            // MiddleCenter is the only alignment there is.
            text.StringFormat.Alignment = StringAlignment.Center;
            text.StringFormat.LineAlignment = StringAlignment.Center;
            text.Draw(graphics, area);
        }
    }
}

namespace SourceGrid.Cells.Controllers
{
    /// <summary>Receives the events of the cells it is added to; each does nothing until overridden.</summary>
    public class ControllerBase
    {
        public virtual void OnClick(CellContext sender, EventArgs e)
        {
        }

        public virtual void OnKeyDown(CellContext sender, KeyEventArgs e)
        {
        }

        public virtual void OnMouseEnter(CellContext sender, EventArgs e)
        {
        }

        public virtual void OnMouseLeave(CellContext sender, EventArgs e)
        {
        }
    }
}
