/*
 * Declares a callback that reports whether a device was found and on which port.
 */
namespace Workbench.Base
{
	public delegate void DeviceFoundDelegate(bool found, string port);
}
