/*
 * Model for the data table, which maps each position to an entry made of a type string and an
 * index and stores them under "mapping". The constructor allocates the given number of empty
 * slots, and Add fills one slot. ToObject adds the entries as type/index dictionaries to the base
 * dictionary. FromObject replaces the whole array with one sized from the incoming list. Validate
 * always succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public class DataTable:Model
    {
        public const string CKeySelf = "data table";
        const string CKeyMapping = "mapping";
        const string CKeyMappingEntryType = "type";
        const string CKeyMappingEntryIndex = "index";


        public class MasterSlaveEntry
        {
            public string Type;
            public int Index;
        }

        MasterSlaveEntry[] m_mapping;
        public MasterSlaveEntry[] Mapping
        {
            get { return m_mapping; }
            set { m_mapping = value; }
        }

        public DataTable(Settings.Settings settings, Schema.Schema schema, int size)
            : base(settings, schema)
        {
            // Slots start null and SerializeMapping reads entry.Type on each one, so every slot
            // must be filled through Add or deserialisation before ToObject is called.
            m_mapping = new MasterSlaveEntry[size];
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override bool Validate()
        {
            return true;
        }

        public void Add(int position, string type, int index)
        {
            // position must be below the size given to the constructor or to the last deserialised
            // list; otherwise the array access throws.
            m_mapping[position] = new MasterSlaveEntry() { Type = type, Index = index };
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> dictionary = base.ToObject(version);

            dictionary[CKeyMapping] = SerializeMapping();

            return dictionary;
        }

        public override bool FromObject(object obj, float version)
        {
            bool result = true;
            JObject item = obj as JObject;
            // When the mapping key is absent the current mapping is kept and the result is still
            // true.
            if (item[CKeyMapping] != null)
            {
                result &= DeserializeMapping(item[CKeyMapping]);
            }
            return result;
        }

        object SerializeMapping()
        {
            object[] roles = new object[m_mapping.Length];
            int i = 0;
            foreach (var entry in m_mapping)
            {
                var entryDictionary = new Dictionary<string, object>();
                entryDictionary[CKeyMappingEntryType] = entry.Type;
                entryDictionary[CKeyMappingEntryIndex] = entry.Index;
                roles[i++] = entryDictionary;
            }
            return roles;
        }

        bool DeserializeMapping(object mapping)
        {
            var mappings = mapping as JContainer;
            if (mappings == null)
            {
                return false;
            }
            // The new array takes its length from the incoming list, so it can differ from the
            // size passed to the constructor.
            var entries = new MasterSlaveEntry[mappings.Count];

            var i = 0;
            foreach (var roleMapping in mappings)
            {
                var entry = new MasterSlaveEntry();
                // A missing type leaves Type null and a missing index leaves Index 0, and the
                // entry is still kept.
                if (roleMapping[CKeyMappingEntryType] != null)
                {
                    entry.Type = (string)roleMapping[CKeyMappingEntryType];
                }
                if (roleMapping[CKeyMappingEntryIndex] != null)
                {
                    entry.Index = (int)roleMapping[CKeyMappingEntryIndex];
                }
                entries[i++] = entry;
            }
            // The mapping is swapped only after every entry is read, so an exception while reading
            // leaves the old array in place.
            m_mapping = entries;
            return true;
        }
    }
}
