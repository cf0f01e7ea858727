/*
 * Abstract layer between IOPointConfiguration and the concrete point types such as
 * AIOPointConfiguration, overriding only the description text and a Validate that returns true.
 */
using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    public abstract class IOPointOptions : IOPointConfiguration
    {
        public IOPointOptions(Settings.Settings settings, Schema.Schema schema) : base(settings, schema) { }

        public override string GetDescription()
        {
            return "(Abstract) IO Point Options";
        }
        public override bool Validate()
        {
            return true;
        }
    }
}
