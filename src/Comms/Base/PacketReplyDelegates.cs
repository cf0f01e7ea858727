/*
 * Declares callback signatures for a found device and its port, a failed reply with a reason
 * string, and a USB disconnect.
 */
namespace Comms.Base
{
	public delegate void DeviceFoundDelegate(bool found, string port);
	public delegate void PacketReplyFailureDelegate(string Reason);
	public delegate void USBDisconnectedDelegate();
}
