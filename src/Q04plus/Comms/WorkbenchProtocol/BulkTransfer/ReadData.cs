/*
 * Pairs a named resource with a byte array of its data.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
  public class ReadData
  {
    public byte[] Data;
    public string ResourceName;
  }
}
