/*
 * Wraps a single byte address so a list can display it as text such as "Q26 Addr - 5" for address
 * 5.
 */
using System;
using System.Windows.Forms;
using VellaZa.Controls;

namespace Workbench.SAC
{
    public class AddrItem
    {
        byte _addr;

        public AddrItem(Byte addr)
        {
            _addr = addr;
        }

        public override string ToString()
        {
            return String.Format("Q26 Addr - {0}", _addr);
        }

        public byte Address
        {
            get { return _addr; }
        }
    };
}
