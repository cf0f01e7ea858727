/*
 * Command code 100, used for analogue data write requests.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.Commands.WriteAnalogueData
{
    internal class Constants
    {
        public const byte Command = 100;

    }
}
