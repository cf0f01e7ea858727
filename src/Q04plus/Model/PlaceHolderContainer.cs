using System.Collections.Generic;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// Holds the placeholders of the RTU ("placeholders"). It has no comms of its own, so it is
    /// written as the placeholder objects alone; Rtu.ToObject turns their values into an array.
    /// </summary>
    public class PlaceHolderContainer : Master
    {
        public const string CKeySelf = "placeholders";

        private Rtu m_owner;

        public PlaceHolderContainer(Rtu owner, Settings.Settings settings, Schema.Schema schema)
            : base(settings, schema, CCommsTypePlaceHolder)
        {
            m_owner = owner;
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override string GetDescription()
        {
            return "Place Holders";
        }

        public override string[] SupportedModules()
        {
            return new string[] { CCommsTypePlaceHolder };
        }

        public override IOModule CreateIOModule(string moduleType)
        {
            return new PlaceHolder(Settings, Schema, this);
        }

        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// All the modules of the RTU, sorted by order, so that placeholders can be shown with the
        /// IO ranges they take between the other modules.
        /// </summary>
        public IOModule[] GetModulesList(bool onlySortableOnes)
        {
            return m_owner.GetModulesList(onlySortableOnes);
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> obj = new Dictionary<string, object>();
            for (int i = 0; i < m_ioModules.Count; i++)
            {
                obj[i.ToString()] = m_ioModules[i].ToObject(version);
            }
            return obj;
        }
    }
}
