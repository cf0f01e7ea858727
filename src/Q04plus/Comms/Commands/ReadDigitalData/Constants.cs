/*
 * Command code 97, used for digital data read requests.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.Commands.ReadDigitalData
{
    internal class Constants
    {
        public const byte Command = 97;
    }
}
