/*
 * Result codes with Ok at 0, and reply offsets for the type, start, count and values fields.
 */
using System;

namespace Workbench.Q04plus.Comms.Commands.WriteDigitalData
{
    public enum Error
    {
        // Success codes
        None = -1,
        Ok
    }

    enum FramingPos
    {
        Type = 3,

        Start = 4,
        Count = 6,

        Values = 8
    }
}
