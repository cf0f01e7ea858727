/*
 * IOPoint wraps one I/O value that callers read as an int through GetValue. AIOPoint holds a
 * 16-bit unsigned analog value, and DIOPoint holds a digital value stored as 0 or 1. Data groups a
 * start, a quantity, a type and an array of points.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
    public abstract class IOPoint
    {
        public virtual int GetValue()
        {
            // Calling GetValue on a subclass that does not override it throws.
            throw new NotImplementedException();
        }
    }
    public class AIOPoint : IOPoint
    {
        public ushort Value;
        public AIOPoint(ushort value) { Value = value; }
        public override int GetValue() { return Value;}
    }
    public class DIOPoint : IOPoint
    {
        public byte Value;
        /// <summary>
        /// Any nonzero input is stored as 1, so 5 becomes 1 and 0 stays 0.
        /// </summary>
        public DIOPoint(byte value) { Value = (byte)(value == 0 ? 0 : 1); }
        public override int GetValue() { return Value; }
    }
    class Data
    {
        public ushort Start;
        public ushort Quantity;
        public DataType Type;
        public IOPoint[] Values;
    }
}
