using System;
using System.Collections.Generic;

namespace Comms.Helper
{
    public static class ByteListHelper
    {
        /// <summary>
        /// A copy of count bytes from start; the source list is left as it is.
        /// </summary>
        public static List<byte> SubByteList(this List<byte> source, int start, int count)
        {
            return source.GetRange(start, count);
        }
    }
}
