/*
 * Callback type with no parameters and no return value.
 */
namespace Workbench.RA2_V3
{
	public delegate void PacketWriteRadioKeyReplyDelegate();
}
