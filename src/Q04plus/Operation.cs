/*
 * Base operation data: the name of the resource to act on and its type, one of five kinds
 * including None.
 */
using Workbench.Q04plus.Comms.Commands.BulkTransfers;

namespace Workbench.Q04plus
{
    public class Operation
    {
        public string ResourceName;

        public EResourceType ResourceType;

        public enum EResourceType
        {
            None,
            Config,
            DeviceConfig,
            DataLog,
            DLP
        }
    }
}
