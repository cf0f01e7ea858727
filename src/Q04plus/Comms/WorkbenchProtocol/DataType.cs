/*
 * IO point type codes with explicit values from 0 to 15, each used once. The digital members are
 * listed first, but their values interleave with the analogue ones.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    public enum DataType
    {
        TYPE_RDI    = 0,
        TYPE_RDO    = 1,
        TYPE_NDI    = 4,
        TYPE_NDO    = 5,
        TYPE_TDI    = 8,
        TYPE_TDO    = 9,
        TYPE_SPD    = 12,

        TYPE_RAI    = 2,
        TYPE_RAO    = 3,
        TYPE_NAI    = 6,
        TYPE_NAO    = 7,
        TYPE_TAI    = 10,
        TYPE_TAO    = 11,
        TYPE_SPA    = 13,

        TYPE_PAI    = 14,
        TYPE_ADC    = 15
    }
}
