/*
 * Flattens a settings JSON tree into a lookup of Options by key. The constructor builds an empty
 * dictionary and loads the given object into it, and GetOptions reads from it afterwards.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model.Settings
{
    public class Settings
    {
        public const string CKeyCommsPorts = "comms ports";

        public const string CValueMBActionIOType_DI = "DI";
        public const string CValueMBActionIOType_DO = "DO";
        public const string CValueMBActionIOType_AI = "AI";
        public const string CValueMBActionIOType_AO = "AO";

        public Settings(object settings)
        {
            this.m_options = new Dictionary<string, Options>();

            FromObject(settings);
        }

        /// <summary>
        /// Every array found anywhere in the tree is stored here under its own property name,
        /// whatever depth it sat at.
        /// </summary>
        private Dictionary<string, Options> m_options;

        /// <summary>
        /// An unknown key returns a fresh empty Options that isn't stored, so changes made to it
        /// are lost.
        /// </summary>
        public Options GetOptions(string key)
        {
            if (!this.m_options.ContainsKey(key))
            {
                return new Options();
            }

            return this.m_options[key];
        }

        /// <summary>
        /// Recurses into nested objects using the same dictionary, so two arrays with the same name
        /// at different depths collide and the one visited later wins. Values that are neither an
        /// array nor an object are skipped.
        /// </summary>
        public bool FromObject(object settings)
        {
            var jObject = settings as JObject;

            foreach (var jToken in jObject)
            {
                Options options;

                // If this is an array then we want to process the options
                if (jToken.Value is JArray)
                {
                    options = new Options();
                    options.FromObject(jToken.Value);

                    m_options[jToken.Key] = options;
                }
                // Otherwise we need to iterate these sub values
                else if (jToken.Value is JObject)
                {
                    FromObject(jToken.Value);
                }
            }

            return true;
        }
    }
}
