
/*
 * Declares SmsLite reply callbacks; only its version reply adds a pin string.
 */
namespace Comms.SmsLite
{
	// Worker Classes for Delegates

	public delegate void PacketVersionInfoReplyDelegate(string productId, string firmwareVer, string macAddr, string pin);
	public delegate void PacketPingReplyDelegate(string productId);
	public delegate void PacketFactoryDefaultReplyDelegate();
}
