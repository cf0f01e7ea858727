/*
 * Result codes for analogue writes: None is -1 and Ok is 0.
 */
namespace Workbench.Q04plus.Comms.Commands.WriteAnalogueData
{
    public enum Error
    {
        // Success codes
        None = -1,
        Ok
    }
}
