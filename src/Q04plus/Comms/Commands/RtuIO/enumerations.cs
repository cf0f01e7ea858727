/*
 * Error codes and frame layout for RTU IO replies. None is -1, so Ok is 0 and the later codes
 * count up from there. In FramingPos the one-byte type at 3 is followed by the two-byte start and
 * count words at 4 and 6, leaving the values from 8.
 */
using System;

namespace Workbench.Q04plus.Comms.Commands.RtuIO
{
    public enum Error
    {
        // Success codes
        None = -1,
        Ok,
        Timeout,
        CommsBusy,
        CannotSend,
        CommandNack,

        // Command errors
        ValidationErrorFirst,
        ValidationErrorMismatchingCount,
        FramingError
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
