/*
 * One digital state: any nonzero input byte is stored as 1, and zero as 0.
 */
namespace Workbench.Q04plus.RtuIO
{
    public class DIOPoint : IOPoint
    {
        public byte Value;
        public DIOPoint(byte value) { Value = (byte)((value == 0) ? 0 : 1); }

        public override int GetValue() { return Value; }
    }
}
