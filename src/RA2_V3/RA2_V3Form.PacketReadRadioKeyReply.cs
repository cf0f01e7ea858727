/*
 * Callback type that takes two integer codes and returns nothing.
 */
namespace Workbench.RA2_V3
{
  public delegate void PacketReadRadioKeyReplyDelegate(int CampusCode, int CardCode);
}
