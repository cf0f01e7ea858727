/*
 * Two byte orders; LittleEndian is zero, so default values choose it.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol {
	public enum Endiannes {
		LittleEndian,
		BigEndian
	}	
}
