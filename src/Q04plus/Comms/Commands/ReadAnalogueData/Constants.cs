/*
 * Command code 99, used for analogue data read requests.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.Commands.ReadAnalogueData
{
    internal class Constants
    {
        public const byte Command    = 99;
    }
}
