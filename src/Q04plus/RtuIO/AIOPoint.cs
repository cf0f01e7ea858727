/*
 * One analogue reading as an unsigned 16-bit value, which GetValue widens to int.
 */
using System;

namespace Workbench.Q04plus.RtuIO
{
    public class AIOPoint : IOPoint
    {
        public UInt16 Value;

        public AIOPoint(UInt16 value) { Value = value; }

        public override int GetValue() { return Value; }
    }
}
