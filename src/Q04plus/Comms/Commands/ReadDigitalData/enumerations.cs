/*
 * Error codes and reply layout for digital reads; None is -1, so Ok is 0. The type byte at 3 is
 * followed by the two-byte start and count at 4 and 6, with the values from 8.
 */
using System;

namespace Workbench.Q04plus.Comms.Commands.ReadDigitalData
{
    public enum Error
    {
        // Success codes
        None = -1,
        Ok,

        // Command errors
        ValidationErrorFirst
    }

    enum PayloadSize
    {
        Header = sizeof(byte) + sizeof(byte),
    }

    enum FieldSize
    {
        FileSize = sizeof(uint),
        ResourceId = sizeof(ushort),
    }

    enum FramingPos
    {
        Type = 3,

        Start = 4,
        Count = 6,

        Values = 8
    }

    enum WriteFramingPos
    {
        SegmentSize = 7, //                                       ... + Segment Size

        Data = 10 // Overrides value above
    }
}
