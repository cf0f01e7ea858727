using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace VellaZa.Controls
{
  /// <summary>
  /// Provides a ListView that has flat headers.
  /// </summary>
  internal class ListViewFlatHeaders : ListViewNF
  {
    /// <summary>
    /// Header control handle is fetched with LVM_FIRST (0x1000) plus 31.
    /// </summary>
    readonly private int LVM_GETHEADER = 0x1000 + 31;
    [DllImport( "User32.dll", CharSet = CharSet.Auto )]
    static extern private IntPtr SendMessage( IntPtr hWnd, int msg, IntPtr wp, IntPtr lp );

    [DllImport( "uxtheme.dll" )]
    static extern private int SetWindowTheme( IntPtr hWnd, String appname, String idlist );

    /// <summary>
    /// Initializes a new instance of the <see cref="ListViewFlatHeaders"/> class.
    /// </summary>
    public ListViewFlatHeaders()
    {
      HeaderStyle = ColumnHeaderStyle.Nonclickable;
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Control.HandleCreated"/> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
    protected override void OnHandleCreated( EventArgs e )
    {
      // Only Details view has a column header, so other views skip the call.
      if ( View == View.Details )
      {
        IntPtr hHeader = SendMessage( this.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero );
        // Empty theme strings turn off visual styles on the header, which draws it flat.
        SetWindowTheme( hHeader, "", "" );
      }
      base.OnHandleCreated( e );
    }
  }
}
