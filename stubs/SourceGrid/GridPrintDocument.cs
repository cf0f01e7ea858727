// Stand-in for SourceGrid's GridPrintDocument: a PrintDocument that prints a range of a Grid's cells
// with a page header, a title on the first page(s) and a page footer. Header and footer text is split
// at tabs into left, centre and right parts; the footer's [PageNo] and [PageCount] are replaced. The
// grid is scaled down to the page width where it is wider, and its rows run on over pages with the
// fixed rows repeated at the top of each.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using DevAge.Drawing;

namespace SourceGrid.Exporter
{
    public class GridPrintDocument : PrintDocument
    {
        const float Gap = 10;

        class Page
        {
            public readonly List<string> Title = new List<string>();
            public int FirstRow = -1;
            public int LastRow = -2;
        }

        readonly Grid _grid;
        readonly List<Page> _pages = new List<Page>();
        int _pageIndex;
        float _scale;

        public GridPrintDocument(Grid grid)
        {
            _grid = grid;
            RangeToPrint = new Range(0, 0, grid.RowsCount - 1, grid.ColumnsCount - 1);
            PageHeaderFont = new Font(grid.Font.FontFamily, 12, FontStyle.Bold);
            PageHeaderText = "";
            PageTitleText = "";
            PageFooterText = "";
        }

        public Range RangeToPrint { get; set; }

        public string PageHeaderText { get; set; }

        public string PageTitleText { get; set; }

        public string PageFooterText { get; set; }

        public Font PageHeaderFont { get; set; }

        int FirstBodyRow
        {
            get { return Math.Max(RangeToPrint.Start.Row, _grid.FixedRows); }
        }

        float HeaderHeight
        {
            get { return PageHeaderText.Length > 0 ? PageHeaderFont.GetHeight(100) + Gap : 0; }
        }

        float FooterHeight
        {
            get { return PageFooterText.Length > 0 ? _grid.Font.GetHeight(100) + Gap : 0; }
        }

        float FixedRowsHeight
        {
            get { return (_grid.RowTop(FirstBodyRow) - _grid.RowTop(RangeToPrint.Start.Row)) * _scale; }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            Rectangle bounds = Margins(DefaultPageSettings);
            float width = _grid.ColumnLeft(RangeToPrint.End.Column + 1) - _grid.ColumnLeft(RangeToPrint.Start.Column);
            _scale = width > bounds.Width ? bounds.Width / width : 1;
            float available = bounds.Height - HeaderHeight - FooterHeight;
            float lineHeight = _grid.Font.GetHeight(100);

            _pages.Clear();
            _pageIndex = 0;
            Page page = new Page();
            float y = 0;
            string[] lines = PageTitleText.Replace("\r", "").TrimEnd('\n').Split('\n');
            foreach (string line in PageTitleText.Length > 0 ? lines : new string[0])
            {
                if (y + lineHeight > available && page.Title.Count > 0)
                {
                    _pages.Add(page);
                    page = new Page();
                    y = 0;
                }
                page.Title.Add(line);
                y += lineHeight;
            }
            if (page.Title.Count > 0)
                y += Gap;

            for (int row = FirstBodyRow; row <= RangeToPrint.End.Row; )
            {
                float rowHeight = _grid.RowInfoAt(row).Height * _scale;
                if (page.FirstRow < 0)
                {
                    if (y + FixedRowsHeight + rowHeight > available && (page.Title.Count > 0))
                    {
                        _pages.Add(page);
                        page = new Page();
                        y = 0;
                    }
                    page.FirstRow = row;
                    y += FixedRowsHeight;
                }
                if (y + rowHeight > available && page.LastRow >= page.FirstRow)
                {
                    _pages.Add(page);
                    page = new Page();
                    y = 0;
                    continue;
                }
                page.LastRow = row;
                y += rowHeight;
                row++;
            }
            _pages.Add(page);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Graphics g = e.Graphics;
            Rectangle bounds = e.MarginBounds;
            Page page = _pages[_pageIndex];

            using (Brush brush = new SolidBrush(Color.Black))
            {
                if (PageHeaderText.Length > 0)
                {
                    DrawParts(g, PageHeaderText, PageHeaderFont, brush, new RectangleF(bounds.Left, bounds.Top, bounds.Width, HeaderHeight - Gap));
                    g.DrawLine(Pens.Black, bounds.Left, bounds.Top + HeaderHeight - Gap / 2, bounds.Right, bounds.Top + HeaderHeight - Gap / 2);
                }
                if (PageFooterText.Length > 0)
                {
                    string footer = PageFooterText.Replace("[PageNo]", (_pageIndex + 1).ToString()).Replace("[PageCount]", _pages.Count.ToString());
                    DrawParts(g, footer, _grid.Font, brush, new RectangleF(bounds.Left, bounds.Bottom - FooterHeight + Gap, bounds.Width, FooterHeight - Gap));
                }

                float y = bounds.Top + HeaderHeight;
                float lineHeight = _grid.Font.GetHeight(g);
                foreach (string line in page.Title)
                {
                    g.DrawString(line, _grid.Font, brush, bounds.Left, y);
                    y += lineHeight;
                }
                if (page.Title.Count > 0)
                    y += Gap;

                if (page.FirstRow >= 0 && page.LastRow >= page.FirstRow)
                    PrintRows(g, page, new PointF(bounds.Left, y));
            }

            _pageIndex++;
            e.HasMorePages = _pageIndex < _pages.Count;
        }

        void PrintRows(Graphics g, Page page, PointF origin)
        {
            int firstColumn = RangeToPrint.Start.Column, lastColumn = RangeToPrint.End.Column;
            int width = _grid.ColumnLeft(lastColumn + 1) - _grid.ColumnLeft(firstColumn);
            int fixedHeight = _grid.RowTop(FirstBodyRow) - _grid.RowTop(RangeToPrint.Start.Row);
            int bodyHeight = _grid.RowTop(page.LastRow + 1) - _grid.RowTop(page.FirstRow);

            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            g.TranslateTransform(origin.X, origin.Y);
            g.ScaleTransform(_scale, _scale);
            using (GraphicsCache graphics = new GraphicsCache(g))
            {
                if (fixedHeight > 0)
                    _grid.PaintCells(graphics, RangeToPrint.Start.Row, FirstBodyRow - 1, firstColumn, lastColumn, Point.Empty, new Rectangle(0, 0, width, fixedHeight));
                _grid.PaintCells(graphics, page.FirstRow, page.LastRow, firstColumn, lastColumn, new Point(0, fixedHeight), new Rectangle(0, fixedHeight, width, bodyHeight));
            }
            g.Restore(state);
        }

        static void DrawParts(Graphics g, string text, Font font, Brush brush, RectangleF area)
        {
            string[] parts = text.Split('\t');
            StringAlignment[] alignments = { StringAlignment.Near, StringAlignment.Center, StringAlignment.Far };
            for (int i = 0; i < parts.Length && i < alignments.Length; i++)
            {
                using (StringFormat format = new StringFormat())
                {
                    format.Alignment = alignments[i];
                    format.LineAlignment = StringAlignment.Center;
                    g.DrawString(parts[i], font, brush, area, format);
                }
            }
        }

        static Rectangle Margins(PageSettings settings)
        {
            Rectangle page = settings.Bounds;
            Margins margins = settings.Margins;
            return Rectangle.FromLTRB(page.Left + margins.Left, page.Top + margins.Top, page.Right - margins.Right, page.Bottom - margins.Bottom);
        }
    }
}
