/*
 * Abstract base for per-point IO settings built on Model; it supplies only a placeholder
 * description and a Validate that returns true.
 */
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    public abstract class IOPointConfiguration: Model
    {
        public IOPointConfiguration(Settings.Settings settings, Schema.Schema schema) : base(settings, schema) { }
        public override string GetDescription()
        {
            return "(Abstract) IO Point Configuration";
        }
        public override bool Validate()
        {
            return true;
        }
    }
}
