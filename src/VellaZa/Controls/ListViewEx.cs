using System;
using System.Windows.Forms;

namespace VellaZa.Controls
{
  /// <summary>
  /// A ListView that reports vertical scrolling (scroll bar and mouse wheel) through OnScroll and
  /// keeps the last scroll position, as the index of the top item.
  /// </summary>
  public class ListViewEx : ListView
  {
    private const int WM_VSCROLL = 0x115;
    private const int WM_MOUSEWHEEL = 0x20A;

    /// <summary>
    /// Raised after the list has scrolled vertically.
    /// </summary>
    public event ScrollEventHandler OnScroll;

    /// <summary>
    /// The scroll position after the last scroll.
    /// </summary>
    public int ScrollPosition { get; set; }

    protected override void WndProc( ref Message m )
    {
      base.WndProc( ref m );

      if ( m.Msg != WM_VSCROLL && m.Msg != WM_MOUSEWHEEL )
        return;

      int oldPosition = ScrollPosition;
      ScrollPosition = ( Items.Count > 0 || VirtualMode ) && TopItem != null ? TopItem.Index : 0;
      ScrollEventType type = m.Msg == WM_VSCROLL ? (ScrollEventType)( m.WParam.ToInt64() & 0xFFFF ) : ScrollEventType.ThumbPosition;

      ScrollEventHandler handler = OnScroll;
      if ( handler != null )
        handler( this, new ScrollEventArgs( type, oldPosition, ScrollPosition, ScrollOrientation.VerticalScroll ) );
    }
  }
}
