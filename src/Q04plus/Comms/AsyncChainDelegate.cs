/*
 * Declares a parameterless callback type that returns nothing.
 */
namespace Workbench.Q04plus.Comms
{
	public delegate void AsyncChainDelegate();
}
