/*
 * Holds one progress snapshot of a bulk transfer: the segment index, the segment count, the bytes
 * counted so far and the total bytes, all filled in by the constructor.
 */
using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    public class ProgressData
    {
        public UInt16 SegmentNumber;
        public UInt16 TotalSegments;
        public UInt32 BytesSoFar;
        public UInt32 TotalBytes;

        public ProgressData(UInt16 segmentNumber, UInt16 totalSegments, UInt32 bytesSofar, UInt32 totalBytes)
        {
            SegmentNumber = segmentNumber;
            TotalSegments = totalSegments;
            BytesSoFar = bytesSofar;
            TotalBytes = totalBytes;
        }
    }
}
