/*
 * A parameterless void callback type for ping reply notifications.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    public delegate void PacketPingReplyDelegate();
}
