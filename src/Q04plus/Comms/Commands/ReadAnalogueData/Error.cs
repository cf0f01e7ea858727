namespace Workbench.Q04plus.Comms.Commands.ReadAnalogueData
{
    public enum Error
    {
        // Success codes
        None = -1,
        Ok,

        // Command errors
        ValidationErrorFirst
    }
}
