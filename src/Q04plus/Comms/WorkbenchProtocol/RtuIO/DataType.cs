/*
 * Sixteen type codes filling 0x00 to 0x0F without gaps or duplicates, listed out of numeric order.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
	public enum DataType
	{
		TYPE_RDI = 0x00,
		TYPE_RDO = 0x01,
		TYPE_NDI = 0x04,
		TYPE_NDO = 0x05,
		TYPE_TDI = 0x08,
		TYPE_TDO = 0x09,
		TYPE_SPD = 0x0C,

		TYPE_RAI = 0x02,
		TYPE_RAO = 0x03,
		TYPE_NAI = 0x06,
		TYPE_NAO = 0x07,
		TYPE_TAI = 0x0A,
		TYPE_TAO = 0x0B,
		TYPE_SPA = 0x0D,

		TYPE_PAI = 0x0E,

		TYPE_ADC = 0x0F
	}
}
