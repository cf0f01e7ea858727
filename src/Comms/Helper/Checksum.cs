using System;

namespace Comms.Helper
{
    /// <summary>
    /// The packet checksum: the two's complement of the 8-bit sum, so that the covered bytes and
    /// the checksum together sum to zero.
    /// </summary>
    public static class Checksum
    {
        public static byte CalcChecksum(ref byte[] buf, int count, int start)
        {
            byte sum = 0;
            for (int i = start; i < start + count; i++)
                sum += buf[i];
            return (byte)(-sum);
        }
    }
}
