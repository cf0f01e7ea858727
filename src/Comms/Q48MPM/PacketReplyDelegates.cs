
/*
 * Declares Q48MPM reply callback signatures for comms settings, comms-fail options and a link
 * table. Links are cleared, added, saved and counted, and each link is read as its own reply.
 */
namespace Comms.Q48MPM
{
	// Worker Classes for Delegates

	public delegate void PacketWriteCommsSettingsReplyDelegate();
	/// <summary>
	/// The poll period and attempt timeout are ushort milliseconds, so each can be at most 65535
	/// ms.
	/// </summary>
	public delegate void PacketReadCommsSettingsReplyDelegate(byte numModules, ushort pollPeriodMS, ushort attemptTimeoutMS, byte numRetries);

	public delegate void PacketWriteCommsFailOptionsReplyDelegate();
	public delegate void PacketReadCommsFailOptionsReplyDelegate(bool enabled, byte outputNum);

	public delegate void PacketClearLinksReplyDelegate();
	public delegate void PacketSaveLinksReplyDelegate();
	public delegate void PacketAddLinkReplyDelegate();

	public delegate void PacketReadLinkCountReplyDelegate(byte linkCount);
	public delegate void PacketReadLinkReplyDelegate(bool validIndex, byte srcAddr, byte inputNum, byte destAddr, byte outputNum);
}
