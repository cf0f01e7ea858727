// Stand-in for the DevAge drawing types that SourceGrid views use: the text alignment, the graphics
// cache handed to visual elements, and the GDI+ text element that a view draws its cell's text with.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevAge.Drawing
{
    public enum ContentAlignment
    {
        MiddleCenter
    }

    /// <summary>Solid brushes by colour, made once per paint.</summary>
    public class BrushsCache : IDisposable
    {
        readonly Dictionary<Color, SolidBrush> _brushes = new Dictionary<Color, SolidBrush>();

        public Brush GetBrush(Color color)
        {
            SolidBrush brush;
            if (!_brushes.TryGetValue(color, out brush))
            {
                brush = new SolidBrush(color);
                _brushes[color] = brush;
            }
            return brush;
        }

        public void Dispose()
        {
            foreach (SolidBrush brush in _brushes.Values)
                brush.Dispose();
            _brushes.Clear();
        }
    }

    /// <summary>The Graphics being drawn on, with its brush cache.</summary>
    public class GraphicsCache : IDisposable
    {
        readonly BrushsCache _brushsCache = new BrushsCache();

        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }

        public BrushsCache BrushsCache
        {
            get { return _brushsCache; }
        }

        public void Dispose()
        {
            _brushsCache.Dispose();
        }
    }
}

namespace DevAge.Drawing.VisualElements
{
    /// <summary>Text drawn with GDI+ into an area; a view sets Value, Font, ForeColor and the
    /// alignment before it draws. Subclasses draw differently by overriding OnDraw.</summary>
    public class TextGDI
    {
        readonly StringFormat _stringFormat = new StringFormat();

        public string Value { get; set; }

        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public StringFormat StringFormat
        {
            get { return _stringFormat; }
        }

        public void Draw(GraphicsCache graphics, RectangleF area)
        {
            OnDraw(graphics, area);
        }

        protected virtual void OnDraw(GraphicsCache graphics, RectangleF area)
        {
            graphics.Graphics.DrawString(Value, Font, graphics.BrushsCache.GetBrush(ForeColor), area, StringFormat);
        }
    }
}
