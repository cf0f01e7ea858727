/*
 * Comms IO module whose DI, DO, AI and AO counts come from the "ipb modules" settings entry for
 * its current IPB type. The constructor takes the default type from those options and calls
 * UpdateIO, and the IPBType setter calls it again on every change. ToObject adds the type under
 * "type" to the base dictionary. FromObject reads the type back into the field directly, which
 * leaves the counts as they were until UpdateIO runs.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model
{
    public class IPBModule : CommsIOModule
    {
        /// <summary>
        /// Top Key of this object.
        /// </summary>
        public const string CKeySelf = "ipb slave";

        #region Json keys

        public const string CKeyType = "type";
        public const string CIPBModulesSettingsKey = "ipb modules";

        #endregion


        public IPBModule(Settings.Settings settings, Schema.Schema schema, Model owner)
            : base(settings, schema, owner, true, "IPB")
        {
            Options ioMap = settings.GetOptions(IPBModule.CIPBModulesSettingsKey);
            // The default option is cast to string, so it must be a string or null for
            // construction to succeed.
            m_ipbType = (string)ioMap.GetDefaultOption();
            UpdateIO();
        }

        public override string GetKeyString() { return CKeySelf; }


        #region - (To/From) Object Methods -

        private string m_ipbType = "";
        public string IPBType
        {
            get { return m_ipbType; }
            set
            {
                m_ipbType = value;
                UpdateIO();
            }
        }

        /// <summary>
        /// Get the default object name.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public override string GetDefaultName(int idx)
        {
            // For example, type "A" with idx 3 gives "A [3]".
            return m_ipbType.ToString() + " [" + idx + "]";
        }

        public override bool Validate()
        {
            return true;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> innerObject = base.ToObject(version);

            // Add internal items
            innerObject[CKeyType] = m_ipbType;

            return innerObject;
        }

        public override bool FromObject(object obj, float version)
        {
            bool bOK = base.FromObject(obj, version);
            // obj must be a JObject; any other value becomes null here, and indexing it below
            // would throw.
            JObject jsonObject = obj as JObject;

            // From object items

            if (jsonObject[CKeyType] != null)
                m_ipbType = (string)jsonObject[CKeyType];

            return bOK;
        }

        #endregion (To/From) Object Methods


        /// <summary>
        /// Leaves every count unchanged when the type has no settings entry or its data is not a
        /// Dictionary&lt;object, object&gt;. Otherwise each of "di", "do", "ai" and "ao" overwrites
        /// its count only if GetIosNumber returns something other than -1.
        /// </summary>
        public override void UpdateIO()
        {
            Settings.Options settingsIPB = Settings.GetOptions(CIPBModulesSettingsKey);

            if (!settingsIPB.Entries.ContainsKey(m_ipbType))
                return;

            if (!(settingsIPB.Entries[m_ipbType].Data is Dictionary<object, object>))
                return;

            var ipb = settingsIPB.Entries[m_ipbType].Data as Dictionary<object, object>;

            int num = -1;

            num = GetIosNumber(ipb, "di");
            if (num != -1)
                DI = num;

            num = GetIosNumber(ipb, "do");
            if (num != -1)
                DO = num;

            num = GetIosNumber(ipb, "ai");
            if (num != -1)
                AI = num;

            num = GetIosNumber(ipb, "ao");
            if (num != -1)
                AO = num;
        }

        /// <summary>
        /// Returns -1 only when the key is absent. Text that fails to parse gives 0, because
        /// TryParse sets its out value to 0, and a non-string value makes the cast throw.
        /// </summary>
        private static int GetIosNumber(Dictionary<object, object> ioInfos, string key)
        {
            int num = -1;

            if (!ioInfos.ContainsKey(key))
                return num;

            int.TryParse((string)ioInfos[key], out num);

            return num;
        }

    }
}
