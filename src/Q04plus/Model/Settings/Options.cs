/*
 * Parses a JSON array of option entries into a dictionary keyed by each entry's value; an entry
 * has a value, a label and optional nested data. Lookups go by key through GetOption and
 * GetOptionLabel, or by label through GetOptionValue. When nothing matches, each returns a
 * placeholder entry or text instead of throwing.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;


namespace Workbench.Q04plus.Model.Settings
{
    public class Options
    {
        protected const string CKeyValue = "value";
        protected const string CKeyLabel = "label";
        protected const string CKeyData = "data";

        public const string CValueNone = "none";

        public struct Entry
        {
            public object Value;
            public string Label;
            public object Data;
        };

        /// <summary>
        /// Keys are boxed values, so a lookup matches only when type and value agree: the string
        /// "1" does not find an int 1.
        /// </summary>
        private Dictionary<object, Entry> m_entries;

        public Options() { m_entries = new Dictionary<object, Entry>(); }

        public Dictionary<object, Entry> Entries { get { return m_entries; } }

        public virtual Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> settings = new Dictionary<string, object>();

            return settings;
        }
        public virtual bool FromObject(object obj)
        {
            JArray options = (JArray)obj;

            foreach (JToken i in options)
            {
                ReadEntry(i);
            }
            return true;
        }

        public Entry GetOptionValue(string label)
        {
            // A linear search; when several entries share a label, the first one enumerated wins.
            foreach (KeyValuePair<object, Entry> entry in m_entries)
            {
                if (entry.Value.Label == label) return entry.Value;
            }
            Entry e = new Entry();
            e.Value = CValueNone;
            e.Label = "NotFound";
            return e;
        }


        public string GetOptionLabel(string key)
        {
            if(m_entries.ContainsKey(key))
            {
                return m_entries[key].Label;
            }
            return "NotFound";
        }

        public Entry GetOption(string key)
        {
            if (m_entries.ContainsKey(key))
            {
                return m_entries[key];
            }

            Entry e = new Entry();
            e.Value = CValueNone;
            e.Label = "[Unknown]";
            return e;
        }

        public object GetDefaultOption()
        {
            // Returns the first key the dictionary enumerates, and throws
            // InvalidOperationException when there are no entries.
            return m_entries.First().Key;
        }

        protected virtual void ReadEntry(object obj)
        {
            Entry entry = new Entry();
            JObject o = (JObject)obj;
            if (o[CKeyValue] != null)
            {
                var tmp = o[CKeyValue].ToObject<object>();
                // Json.NET reads whole numbers as Int64, and converting them to int lets callers
                // look entries up with int keys, since a boxed long never equals a boxed int.
                if (tmp.GetType().Name == "Int64")
                {
                    entry.Value = (int)o[CKeyValue];
                }
                else
                {
                    entry.Value = tmp;
                }
            }
            if (o[CKeyLabel] != null) entry.Label = (string)o[CKeyLabel];
            if (o[CKeyData] != null) entry.Data = DeserializeData(o[CKeyData]);

            // A later entry with the same value replaces an earlier one. An entry without a value
            // leaves the key null, which the dictionary rejects with an exception.
            m_entries[entry.Value] = entry;
        }

        /// <summary>
        /// Recursively turns data into lists and dictionaries: {"a":1,"b":[2]} gives a dictionary
        /// where "a" maps to the string "1" and "b" maps to a list holding the token 2.
        /// </summary>
        private object DeserializeData(object obj)
        {
            if (obj is JArray)
            {
                JArray arr = (JArray)obj;
                List<object> list = new List<object>();

                foreach (JToken i in arr)
                {
                    var o = DeserializeData(i);
                    list.Add(o);
                }
                return list;
            } else if (obj is JObject)
            {
                JObject o = (JObject)obj;
                Dictionary<object, object> d = new Dictionary<object, object>();
                foreach (KeyValuePair<string, JToken> kvp in o)
                {
                    // For scalar members the key/value pair is passed on, not the token, so they
                    // become their ToString text in the step below.
                    d[kvp.Key] = (kvp.Value is JArray || kvp.Value is JObject) ? DeserializeData(kvp.Value) : DeserializeData(kvp);
                }

                return d;
            }

            // Only a key/value pair passes this cast; a bare scalar token, such as an array
            // element, throws and is returned as the token itself.
            try
            {
                KeyValuePair<string, JToken> kvp = (KeyValuePair<string, JToken>)obj;
                string tmp = kvp.Value.ToString();
                return tmp;
            }
            catch (System.Exception)
            {
                return obj;
            }

        }


    }
}
