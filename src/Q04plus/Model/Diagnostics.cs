/*
 * Collects diagnostic message lines in the order Add is called and exposes the live list through
 * Lines. It has an empty key and always validates. Serialisation defers wholly to the base, so the
 * lines are neither written out nor read back.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public class Diagnostics : Model
    {
        private List<string> m_lines;
        public List<string> Lines { get { return m_lines;  } }

        public Diagnostics(Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
            m_lines = new List<string>();

        }
        public override bool Validate()
        {
            return true;
        }
        public override string GetKeyString() { return ""; }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> diag = base.ToObject(version);
            return diag;
        }

        public override bool FromObject(object obj, float version)
        {
            bool retVal = base.FromObject(obj, version);
            return retVal;
        }

        public void Add(string message)
        {
            m_lines.Add(message);
        }
    }
}
