/*
 * Holds one XL4 RTU configuration: native IO blocks, master tasks that own IO modules, slave
 * tasks, a data table that records module order, and Ethernet, analogue, digital and voltage alarm
 * settings. The constructor builds a default configuration, and CreateTasks adds the fixed set of
 * masters and slaves. Saving goes through ToObject, which first rebuilds the data table from each
 * module's Order and then writes every task and setting under its key; ToJson serializes that
 * dictionary. Loading through FromObject checks the version and device type, fills a fresh Rtu,
 * adopts its fields with Assign, and then restores module order from the data table or from a
 * default sequence. Validate reports duplicate module addresses within a master and serial ports
 * shared by enabled tasks.
 */
using System;
using System.Collections.Generic;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;
using Newtonsoft.Json;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public class Rtu : Model
    {
        #region Members

        private const string CKeyVersion = "file version";
        private const string CKeyDeviceType = "device type";
        /// <summary>
        /// Version assumed when the input has no version key, and the lowest version FromObject
        /// accepts.
        /// </summary>
        private const float CFirstVersion = 0.0f;
        private const float CLastSupportedVersion = 0.0f;
        /// <summary>
        /// Written by ToJson and the parameterless ToObject, and the highest version FromObject
        /// accepts; files with a lower version still load.
        /// </summary>
        private const float CCurrentVersion = 4.0f;
        /// <summary>
        /// Device type written into every serialized configuration and required by FromObject.
        /// </summary>
        private const string CDeviceType = "XL4";

        /// <summary>
        /// The constructor adds one block here; DeserializeAnalogueIOConfiguration checks loaded
        /// channel counts against element 0.
        /// </summary>
        protected List<IOModule> m_nativeIO;
        /// <summary>
        /// Keyed by each task's KeyName; AddSlave and AddMaster overwrite an existing key, so each
        /// key holds exactly one task.
        /// </summary>
        protected Dictionary<string, Task> m_slaves;
        protected Dictionary<string, Master> m_masters;
        /// <summary>
        /// Ordered entries of module type and index; rebuilt before every serialize and read back
        /// after every deserialize to restore Order.
        /// </summary>
        private DataTable m_dataTable;
        private AnalogueIOConfiguration m_analogueIOConfiguration;
        private DigitalConfiguration m_digitalConfiguration;
        private VoltageAlarm m_voltageAlarm;
        protected string m_deviceType = CDeviceType;
        protected float m_version = CCurrentVersion;
        private EthernetPort m_ethernetPortSettings;

        #endregion

        #region Construction

        /// <summary>
        /// Builds the defaults: one native block with 8 DI, 8 DO, 6 AI and 2 AO, an analogue
        /// configuration sized from that block's 6 inputs and 2 outputs, an empty data table, and
        /// the tasks from CreateTasks.
        /// </summary>
        public Rtu(Settings.Settings settings, Schema.Schema schema)
            : base(settings, schema)
        {
            m_version = CCurrentVersion;
            m_nativeIO = new List<IOModule>();
            NativeIO native = new NativeIO(settings, schema, this)
            {
                Name = "Native IO",
                DI = 8,
                DO = 8,
                AI = 6,
                AO = 2,
            };
            m_nativeIO.Add(native);
            m_ethernetPortSettings = new EthernetPort(Settings, schema);
            m_slaves = new Dictionary<string, Task>();
            m_masters = new Dictionary<string, Master>();
            m_dataTable = new DataTable(settings, schema, 0);
            m_analogueIOConfiguration = new AnalogueIOConfiguration(native.AI, native.AO, settings, schema);
            m_digitalConfiguration = new DigitalConfiguration(settings, schema);
            m_voltageAlarm = new VoltageAlarm(settings, Schema.GetNode("voltage alarm"));
            CreateTasks();
        }

        /// <summary>
        /// Copies field references, not contents, so after FromObject this instance shares its
        /// lists, dictionaries and settings objects with the copy. Every field is replaced,
        /// including fields the input left at the copy's constructor defaults.
        /// </summary>
        public void Assign(Rtu copy)
        {
            m_deviceType = copy.m_deviceType;
            m_version = copy.m_version;
            m_ethernetPortSettings = copy.m_ethernetPortSettings;
            m_nativeIO = copy.m_nativeIO;
            m_slaves = copy.m_slaves;
            m_masters = copy.m_masters;
            m_dataTable = copy.m_dataTable;
            m_analogueIOConfiguration = copy.m_analogueIOConfiguration;
            m_digitalConfiguration = copy.m_digitalConfiguration;
            m_voltageAlarm = copy.m_voltageAlarm;
        }

        public override string GetKeyString()
        {
            return "";
        }

        /// <summary>
        /// This parameterless check always passes; the address and port checks live in the overload
        /// that takes an error list.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns></returns>
        public override bool Validate(ref List<ValidationError> errors)
        {
            //check for conflicts in io module addresses: eg each module must have unique index in its task
            Dictionary<string, object> ports = new Dictionary<string, object>();
            // Returns true only when errors is empty, so errors already in the list on entry also
            // make the result false. ports is shared by every master and slave, while ios is reset
            // for each master. As a result, module addresses clash only within one master, but
            // comm ports clash across all tasks.
            foreach (KeyValuePair<string, Master> master in this.m_masters)
            {
                Dictionary<string, object> ios = new Dictionary<string, object>();
                foreach (var m in master.Value.IOModules)
                {
                    // Key is the master's key string plus the address. For example, two comms
                    // modules with Address 5 in the same master give "Address 5 is already in use"
                    // for the second one. Modules that are neither comms modules nor placeholders
                    // all get the address "", so any two of them in one master collide.
                    var addr = ModuleAddress(m);
                    string refTask_IOIndex = master.Value.GetKeyString() + ":" + addr;
                    if (ios.ContainsKey(refTask_IOIndex))
                    {
                        errors.Add(new ValidationError()
                        {
                            Source = m,
                            Message = string.Format("Address {0} is already in use", addr),
                            Ref = ios[refTask_IOIndex],
                        });
                    }
                    else
                    {

                        ios.Add(refTask_IOIndex, m);
                    }
                }
                //check for conflicts in comm ports:
                if (master.Value.CommPort != "ethernet" && master.Value.CommPort != "none" && master.Value.Enabled == true)
                {
                    string commPort = master.Value.CommPort;
                    if (ports.ContainsKey(commPort))
                    {
                        errors.Add(new ValidationError()
                        {
                            Source = master.Value,
                            Message = string.Format("Port {0} is already in use", commPort),
                            Ref = ports[commPort],
                        });
                    }
                    else
                    {
                        ports.Add(commPort, master.Value);
                    }
                }
            }
            // Slaves are checked after all masters against the same ports dictionary, so a slave
            // on a master's serial port is the one reported.
            foreach (KeyValuePair<string, Task> slave in this.m_slaves)
            {
                //check for conflicts in comm ports:
                if ((slave.Value.CommPort != "ethernet") && (slave.Value.CommPort != "none") && (slave.Value.Enabled == true))
                {
                    string commPort = slave.Value.CommPort;
                    if (ports.ContainsKey(commPort))
                    {
                        errors.Add(new ValidationError()
                        {
                            Source = slave.Value,
                            Message = string.Format("Port {0} is already in use", commPort),
                            Ref = ports[commPort],
                        });
                    }
                    else
                    {
                        ports.Add(commPort, slave.Value);
                    }
                }
            }
            return errors.Count == 0;
        }


        /// <summary>
        /// ValidateJson
        /// </summary>
        /// <returns></returns>
        public bool ValidateJson(ref List<ValidationError> errors)
        {
            // Serializes with ToJson, which also rebuilds the data table, and checks the text
            // against the schema.
            string config = ToJson();
            bool validati = Schema.Validate(config, ref errors);
            if (!validati)
            {
                // Drops the first error whose message is exactly the missing-DF1 text. The loop
                // stops right after the Remove because the list has changed. If that was the only
                // error, the result becomes true.
                foreach (var error in errors)
                {
                    if (error.Message == "Required properties are missing from object: DF1.")
                    {
                        errors.Remove(error);
                        break;
                    }
                }
                if (errors.Count == 0)
                {
                    validati = true;
                }
            }
            return validati;
        }

        /// <summary>
        /// Comms modules use their Address. Placeholders use their one-based position, so Index 0
        /// gives "1". Any other module gives an empty string.
        /// </summary>
        private string ModuleAddress(IOModule module)
        {
            if (module is CommsIOModule)
            {
                CommsIOModule qcomms = module as CommsIOModule;
                return qcomms.Address.ToString();
            }
            else if (module is PlaceHolder)
            {
                return (module.Index + 1).ToString();
            }
            else
            {
                return "";
            }
        }

        public string DeviceType
        {
            get
            {
                return m_deviceType;
            }
        }

        public float Version
        {
            get
            {
                return m_version;
            }
        }

        /// <summary>
        /// Always the current format version, whereas Version is the version of the last loaded
        /// file.
        /// </summary>
        public float LatestVersion
        {
            get
            {
                return CCurrentVersion;
            }
        }

        public EthernetPort NetworkSettings
        {
            get
            {
                return m_ethernetPortSettings;
            }
            set
            {
                m_ethernetPortSettings = value;
            }
        }

        public List<IOModule> NativeIO
        {
            get
            {
                return m_nativeIO;
            }
            set
            {
                m_nativeIO = value;
            }
        }

        public Dictionary<string, Master> Masters
        {
            get
            {
                return m_masters;
            }
            set
            {
                m_masters = value;
            }
        }

        public Dictionary<string, Task> Slaves
        {
            get
            {
                return m_slaves;
            }
        }

        public DataTable DataTable
        {
            get
            {
                return m_dataTable;
            }
            set
            {
                m_dataTable = value;
            }
        }

        public AnalogueIOConfiguration AIOConfig
        {
            get
            {
                return m_analogueIOConfiguration;
            }
            set
            {
                m_analogueIOConfiguration = value;
            }
        }

        public DigitalConfiguration DigitalConfiguration
        {
            get
            {
                return m_digitalConfiguration;
            }
            set
            {
                m_digitalConfiguration = value;
            }
        }

        public VoltageAlarm AVoltageAlarm
        {
            get
            {
                return m_voltageAlarm;
            }
            set
            {
                m_voltageAlarm = value;
            }
        }
        

        #endregion

        #region Creation

        /// <summary>
        /// Create Tasks
        /// </summary>
        private void CreateTasks()
        {
            //create a placeholder container for AddMaster. doesn't really belong in here but its easier
            AddMaster(new ModbusMaster(Settings, Schema.GetNode("modbus master")));
            // The placeholder container is registered as a master, so its placeholder modules are
            // counted, ordered, listed and validated along with the other masters' modules. Each
            // task is stored under its own KeyName.
            AddMaster(new ModbusClient(Settings, Schema.GetNode("modbus client")));
            AddMaster(new QCommsMaster(Settings, Schema.GetNode("qcomms master")));
            AddMaster(new IPBMaster(Settings, Schema.GetNode("ipb master")));
            AddMaster(new PlaceHolderContainer(this, Settings, Schema.GetNode("placeholders")));

            AddSlave(new QCommsSlave(Settings, Schema.GetNode("qcomms slave")));
            AddSlave(new QCommsServer(Settings, Schema.GetNode("qcomms server")));
            AddSlave(new ModbusSlave(Settings, Schema.GetNode("modbus slave")));
            AddSlave(new DNP3Slave(Settings, Schema.GetNode("dnp3 slave")));
        }
        #endregion

        #region Lookup

        /// <summary>
        /// Masters are searched before slaves. A name found in neither throws KeyNotFoundException
        /// instead of returning null.
        /// </summary>
        public Task GetTask(string taskName)
        {
            if (m_masters.ContainsKey(taskName))
            {
                return m_masters[taskName];
            }
            if (m_slaves.ContainsKey(taskName))
            {
                return m_slaves[taskName];
            }
            throw (new KeyNotFoundException(string.Format("Could not find task {0}", taskName)));
        }
        #endregion

        #region JSON

        /// <summary>
        /// ToJson
        /// </summary>
        public string ToJson()
        {
            // Always writes the current version, indented.
            float version = CCurrentVersion;
            Dictionary<string, object> config = ToObject(version);
            string json = JsonConvert.SerializeObject(config, Formatting.Indented, new JsonSerializerSettings());
            return json;
        }

        /// <summary>
        /// ToObject
        /// </summary>
        public Dictionary<string, object> ToObject()
        {
            return ToObject(CCurrentVersion);
        }

        /// <summary>
        /// ToObject
        /// </summary>
        public Dictionary<string, object> ToObject(float version)
        {
            // Must run first so the "data table" entry written below reflects the modules' current
            // Order values.
            BeforeSerializing();
            Dictionary<string, object> obj = base.ToObject(version);
            obj[CKeyVersion] = version;
            obj[CKeyDeviceType] = m_deviceType;
            // Each task becomes a top-level entry under its key. The fixed keys written afterwards
            // overwrite any task entry with the same name.
            foreach (KeyValuePair<string, Master> container in m_masters)
            {
                obj[container.Key] = container.Value.ToObject(version);
            }
            foreach (KeyValuePair<string, Task> task in m_slaves)
            {
                obj[task.Key] = task.Value.ToObject(version);
            }
            //for simplicity when serializing placeholders array, turn their data into a List instead of a Dictionary
            if (obj["placeholders"] != null)
            {
                Dictionary<string, object> btphsdic = obj["placeholders"] as Dictionary<string, object>;
                if (btphsdic != null)
                {
                    obj["placeholders"] = btphsdic.Select(pc => pc.Value).ToList();
                }
            }
            obj["data table"] = m_dataTable.ToObject(version);
            obj["ethernet"] = m_ethernetPortSettings.ToObject(version);
            obj["digitals"] = m_digitalConfiguration.ToObject(version);
            obj["analogues"] = m_analogueIOConfiguration.ToObject(version);
            obj["voltage alarm"] = m_voltageAlarm.ToObject(version);

            return obj;
        }

        /// <summary>
        /// FromObject
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>whether version number is not the latest.
        /// meaning the config file is saved in an old version of ioconfig</returns>
        public bool FromObject(object obj)
        {
            // obj must be a JObject. The version defaults to CFirstVersion when the key is absent.
            var input = obj as JObject;
            float version = CFirstVersion;
            if (input[CKeyVersion] != null)
            {
                version = (float)input[CKeyVersion];
            };
            // With a current version of 4.0, a file marked 4.5 throws
            // UnsupportedNewerVersionException, while a file at 2.0 loads.
            if (version > CCurrentVersion)
            {
                throw (new UnsupportedNewerVersionException(CCurrentVersion, version));
            }
            else if (version < CFirstVersion)
            {
                throw (new UnsupportedOldVersionException(CFirstVersion, version));
            }
            // A missing device type is taken as XL4. Any other value throws WrongDeviceException.
            string deviceType = CDeviceType;
            if (input[CKeyDeviceType] != null)
            {
                deviceType = (string)input[CKeyDeviceType];
            }
                
            if (deviceType != CDeviceType)
            {
                throw (new WrongDeviceException(CDeviceType, deviceType));
            }

            var versionIsNotTheCurrentOne = false;
            // The value returned at the end comes from the base class's FromObject. This method
            // adds no version comparison of its own.
            versionIsNotTheCurrentOne = base.FromObject(obj, version);

            // Everything below is loaded into a fresh Rtu. If a deserializer throws before Assign,
            // this instance's own fields are left as they were.
            Rtu copy = new Rtu(Settings, Schema);
            copy.m_version = version;
            copy.m_deviceType = deviceType;

            // The copy already holds the constructor's native block, so loaded native blocks are
            // appended after it.
            if (input["native"] != null)
            {
                copy.DeserializeNativeIO(input["native"], version);
            }
            // Each section builds a new task and registers it under its KeyName, replacing the
            // copy's default task with that key. Absent sections keep the default.
            if (input["modbus master"] != null)
            {
                copy.Deserialize(new ModbusMaster(Settings, Schema.GetNode("modbus master")), input["modbus master"], version);
            }
            if (input["qcomms master"] != null)
            {
                copy.Deserialize(new QCommsMaster(Settings, Schema.GetNode("qcomms master")), input["qcomms master"], version);
            }
            if (input["ipb master"] != null)
            {
                copy.Deserialize(new IPBMaster(Settings, Schema.GetNode("ipb master")), input["ipb master"], version);
            }
            if (input["modbus client"] != null)
            {
                copy.Deserialize(new ModbusClient(Settings, Schema.GetNode("modbus client")), input["modbus client"], version);
            }
            // Placeholders are added to the placeholder container the copy's constructor created.
            if (input["placeholders"] != null)
            {
                copy.DeserializePlaceHolders(input["placeholders"], version);
            }
            if (input["modbus slave"] != null)
            {
                copy.Deserialize(new ModbusSlave(Settings, Schema.GetNode("modbus slave")), input["modbus slave"], version);
            }
            if (input["qcomms slave"] != null)
            {
                copy.Deserialize(new QCommsSlave(Settings, Schema.GetNode("qcomms slave")), input["qcomms slave"], version);
            }
            if (input["qcomms server"] != null)
            {
                copy.Deserialize(new QCommsServer(Settings, Schema.GetNode("qcomms server")), input["qcomms server"], version);
            }
            if (input["dnp3 slave"] != null)
            {
                copy.Deserialize(new DNP3Slave(Settings, Schema.GetNode("dnp3 slave")), input["dnp3 slave"], version);
            }
            // The mapping is only stored here. It is applied to module Order after Assign, through
            // AfterDeserializing.
            if (input["data table"] != null)
            {
                copy.DeserializeDataMapping(input["data table"], version);
            }
            if (input["ethernet"] != null)
            {
                copy.DeserializeNetworkSettings(input["ethernet"], version);
            }
            if (input["analogues"] != null)
            {
                copy.DeserializeAnalogueIOConfiguration(input["analogues"], version);
            }
            if (input["digitals"] != null)
            {
                copy.DeserializeDigitalIOConfiguration(input["digitals"], version);
            }
            if (input["voltage alarm"] != null)
            {
                copy.DeserializeVoltageAlarm(input["voltage alarm"], version);
            }

            // Assign must come before AfterDeserializing, which reads this instance's data table
            // and masters.
            Assign(copy);
            AfterDeserializing(version);
            

            return versionIsNotTheCurrentOne;

        }

        protected void AfterDeserializing(float version)
        {
            // Falls back to default ordering only when the mapping is missing or empty. A mapping
            // whose entries match no modules still counts as applied.
            if (!ApplyDataTableMappingOrdering())
            {
                //if datatable mapping is empty or invalid, just use the default ordering:
                ApplyDefaultModulesOrdering();
            }
        }

        protected void BeforeSerializing()
        {
            UpdateDataTableMapping();
        }

        #endregion

        #region Ordering

        /// <summary>
        /// A null or zero-length mapping is treated as invalid.
        /// </summary>
        private bool ValidateDataTableMapping()
        {
            if (DataTable.Mapping == null || DataTable.Mapping.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts only master-owned modules; native IO blocks are not included.
        /// </summary>
        private int GetNumOfModules()
        {
            int used = 0;
            foreach (KeyValuePair<string, Master> tups in m_masters)
            {
                used += tups.Value.IOModules.Count;
            }
            return used;
        }

        /// <summary>
        /// Rebuilds the table from scratch. Each entry records the module's Order, its key string
        /// and its index within its own master. The index restarts at 0 for each master, so a
        /// master with two modules followed by a master with one gives indexes 0, 1 and 0.
        /// </summary>
        private void UpdateDataTableMapping()
        {
            DataTable table = new DataTable(Settings, Schema, GetNumOfModules());
            int index = 0;
            foreach (KeyValuePair<string, Master> tups in m_masters)
            {
                index = 0;
                foreach (var ioModule in tups.Value.IOModules)
                {
                    table.Add(ioModule.Order, ioModule.GetKeyString(), index);
                    index++;
                }
            }
            DataTable = table;
        }

        /// <summary>
        /// Walks the entries in mapping order and gives each module it resolves the next number.
        /// For example, [qcomms slave 1, modbus slave 0] gives the second qcomms module Order 0 and
        /// the first modbus module Order 1. Entries that resolve to no module are skipped without
        /// using a number. Modules named by no entry keep their previous Order.
        /// </summary>
        private bool ApplyDataTableMappingOrdering()
        {
            if (!ValidateDataTableMapping())
            {
                return false;
            }

            // m_dataTable.Mapping is like this:
            // [<type,index>][<type1, index1>][<type,index>][<type,index>] ...
            int order = 0;
            foreach (DataTable.MasterSlaveEntry e in m_dataTable.Mapping)
            {
                IOModule m = GetDataTableMappingIOModule(e.Type, e.Index);
                if (m != null)
                {
                    m.Order = order++;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps an entry's module type to the key of the master that owns such modules, then takes
        /// the module at idx in that master's list. Unknown types, absent masters, or idx at or
        /// past the end of the list return null.
        /// </summary>
        private IOModule GetDataTableMappingIOModule(string moduleType, int idx)
        {
            Master master = null;
            switch (moduleType)
            {
                case "modbus slave":
                    if (m_masters.ContainsKey("modbus master"))
                    {
                        master = m_masters["modbus master"];
                    }
                    break;
                case "modbus server":
                    if (m_masters.ContainsKey("modbus client"))
                    {
                        master = m_masters["modbus client"];
                    }
                    break;
                case "qcomms slave":
                    if (m_masters.ContainsKey("qcomms master"))
                    {
                        master = m_masters["qcomms master"];
                    }
                    break;
                case "ipb slave":
                    if (m_masters.ContainsKey("ipb master"))
                    {
                        master = m_masters["ipb master"];
                    }
                    break;
                case "placeholder":
                    if (m_masters.ContainsKey("placeholders"))
                    {
                        master = m_masters["placeholders"];
                    }
                    break;
            }
            if (master == null)
            {
                return null;
            }
            if (idx >= master.IOModules.Count)
            {
                return null;
            }

            return master.IOModules[idx];
        }

        /// <summary>
        /// ApplyDefaultModulesOrdering
        /// </summary>
        protected void ApplyDefaultModulesOrdering()
        {
            //for default io modules ordering, the order follows the sequence of
            //  masters + nativeio
            int order = 0;
            // Numbers master modules 0, 1, 2 and so on, in the masters dictionary's enumeration
            // order and then list order within each master. Native IO blocks are not numbered.
            foreach (KeyValuePair<string, Master> master in m_masters)
            {
                foreach (var ioModule in master.Value.IOModules)
                {
                    ioModule.Order = order++;
                }
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// DeserializeNativeIO
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="version"></param>
        protected void DeserializeNativeIO(Object obj, float version)
        {
            // Each element of the array becomes a new NativeIO appended to m_nativeIO.
            var input = obj as JContainer;
            foreach (JToken module in input)
            {
                NativeIO nativeio = new NativeIO(Settings, Schema, this);
                nativeio.FromObject(module, version);
                m_nativeIO.Add(nativeio);
            }
        }

        /// <summary>
        /// The overload is chosen at compile time from the argument's declared type. Each overload
        /// loads the task and then registers it, replacing any task with the same key.
        /// </summary>
        protected void Deserialize(Master master, Object obj, float version)
        {
            master.FromObject(obj, version);
            AddMaster(master);
        }

        protected void Deserialize(Client client, Object obj, float version)
        {
            client.FromObject(obj, version);
            AddMaster(client);
        }

        protected void Deserialize(Slave slave, Object obj, float version)
        {

            slave.FromObject(obj, version);
            AddSlave(slave);
        }

        protected void Deserialize(Server server, Object obj, float version)
        {
            server.FromObject(obj, version);
            AddSlave(server);
        }


        /// <summary>
        /// DeserializePlaceHolders
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="version"></param>
        protected void DeserializePlaceHolders(Object obj, float version)
        {
            // Loaded placeholders are appended after any the container already holds.
            var container = m_masters["placeholders"];
            if (container == null)
            {
                return;
            }
            var input = obj as JContainer;
            foreach (JToken pc in input)
            {
                PlaceHolder pt = new PlaceHolder(Settings, Schema, container);
                pt.FromObject(pc, version);
                container.AddIOModule(pt);
            }
        }

        /// <summary>
        /// DeserializeDataTable
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="version"></param>
        protected void DeserializeDataMapping(object obj, float version)
        {
            // Replaces the whole table rather than merging into the existing one.
            DataTable dt = new DataTable(Settings, Schema, 0);
            dt.FromObject(obj, version);
            m_dataTable = dt;
        }

        /// <summary>
        /// DeserializeNetworkSettings
        /// </summary>
        protected void DeserializeNetworkSettings(object obj, float version)
        {
            EthernetPort ns = new EthernetPort(Settings, Schema);
            ns.FromObject(obj, version);
            m_ethernetPortSettings = ns;
        }

        /// <summary>
        /// DeserializeVoltageAlarm
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="version"></param>
        protected void DeserializeVoltageAlarm(Object obj, float version)
        {
            VoltageAlarm va = new VoltageAlarm(Settings, Schema);
            va.FromObject(obj, version);
            m_voltageAlarm = va;
        }

        /// <summary>
        /// DeserializeAnalogues
        /// </summary>
        protected void DeserializeAnalogueIOConfiguration(object obj, float version)
        {
            // The loaded configuration is kept only when its input and output option counts match
            // the first native block's AI and AO, which are 6 and 2 by default. Otherwise the
            // constructor's configuration stays.
            AnalogueIOConfiguration ac = new AnalogueIOConfiguration(Settings, Schema);
            ac.FromObject(obj, version);
            if (ac.RAIOptions.Count == NativeIO[0].AI && 
                ac.RAOOptions.Count == NativeIO[0].AO)
            {
                m_analogueIOConfiguration = ac;
            }
        }

        /// <summary>
        /// DeserializeDigitals
        /// </summary>
        protected void DeserializeDigitalIOConfiguration(object obj, float version)
        {
            DigitalConfiguration dc = new DigitalConfiguration(Settings, Schema);
            dc.FromObject(obj, version);
            m_digitalConfiguration = dc;
        }

        //these two will not be writing to the persistent device stores
        protected bool AddNativeModule(IOModule nativeIO, string keyName)
        {
            // Sets KeyName before adding. The list accepts duplicates, so the same key can appear
            // more than once.
            nativeIO.KeyName = keyName;
            m_nativeIO.Add(nativeIO);
            return true;
        }

        protected bool AddNativeModule(IOModule nativeIO)
        {
            return AddNativeModule(nativeIO, nativeIO.KeyName);
        }

        /// <summary>
        /// Assigning through the indexer replaces an existing task with the same key instead of
        /// throwing.
        /// </summary>
        protected bool AddSlave(Task slave, string keyName)
        {
            slave.KeyName = keyName;
            m_slaves[keyName] = slave;
            return true;
        }

        protected bool AddSlave(Task slave)
        {
            return AddSlave(slave, slave.KeyName);
        }

        protected bool AddMaster(Master master, string keyName)
        {
            master.KeyName = keyName;
            m_masters[keyName] = master;
            return true;
        }

        protected bool AddMaster2(Master master)
        {
            return true;
        }

        protected bool AddMaster(Master master)
        {
            return AddMaster(master, master.KeyName);
        }

        protected bool AddEthernetPortSettings(EthernetPort settings)
        {
            m_ethernetPortSettings = settings;
            return true;
        }

        public IOModule AddIOModule(Master container, string moduleType)
        {
            // Passes the current total of master modules, excluding native IO, as the second
            // argument. For example, 3 is passed when three modules exist.
            return container.AddIOModule(moduleType, GetNumOfModules());
        }

        public bool DeleteIOModule(IOModule ioModule)
        {
            int order = ioModule.Order;
            // Listed before the delete: the owner then renumbers only its own modules, which can
            // leave two modules of different masters on one order.
            IOModule[] modules = GetModulesList(true);
            bool result = ioModule.Delete();
            // When the module's own Delete fails, the method returns false and every Order is left
            // unchanged.
            if (!result)
            {
                return false;
            }
            // The other modules are renumbered in their order before the delete, which closes
            // the gap left by the deleted module.
            int next = 0;
            // Orders 0, 1, 2, 3 with order 1 deleted become 0, 1, 2 for the remaining three
            // modules.
            foreach (var m in modules)
            {
                if (m != ioModule)
                    m.Order = next++;
            }
            return true;
        }

        #endregion

        #region Conversion

        /// <summary>
        /// GetModulesList
        /// </summary>
        public IOModule[] GetModulesList(bool onlySortableOnes)
        {
            // Native blocks are included only when onlySortableOnes is false, and they are sorted
            // by Order together with the master modules. OrderBy is stable, so modules with equal
            // Order keep their insertion order, native blocks first.
            List<IOModule> moduleList = new List<IOModule>();
            if (!onlySortableOnes)
            {
                foreach (var v in m_nativeIO)
                {
                    moduleList.Add(v);
                }
            }
            foreach (KeyValuePair<string, Master> kp in m_masters)
            {
                foreach (var v in kp.Value.IOModules)
                {
                    moduleList.Add(v);
                }
            }
            return moduleList.OrderBy(module => module.Order).ToList().ToArray();
        }

        public IOModule[] GetModulesList_OLD(bool onlySortableOnes)
        {
            // Builds a fixed-size array. Native blocks fill the first slots, and each master
            // module is placed at the native width plus its Order, or at the first free slot when
            // its Order is -1.
            int nativeIOWidth = onlySortableOnes ? 0 : m_nativeIO.Count;
            int arraySize = GetNumOfModules() + (onlySortableOnes ? 0 : nativeIOWidth);
            IOModule[] nativeIOAndMasterIOModules = new IOModule[arraySize];

            int insertIndex = 0;
            int modbusIdx = nativeIOWidth;
            if (!onlySortableOnes)
            {
                foreach (IOModule nativeIOCollection in m_nativeIO)
                {
                    nativeIOAndMasterIOModules[insertIndex++] = nativeIOCollection;
                }
            }
            foreach (KeyValuePair<string, Master> master in m_masters)
            {
                int masterOrder;
                foreach (IOModule moduleCollection in master.Value.IOModules)
                {
                    masterOrder = moduleCollection.Order == -1 ? insertIndex : moduleCollection.Order;
                    nativeIOAndMasterIOModules[modbusIdx + masterOrder] = moduleCollection;
                    // After each placement, insertIndex skips past slots that are already filled.
                    // For example, with no native blocks and modules of Order 0, then -1, the
                    // second module lands in slot 1.
                    for (; insertIndex < nativeIOAndMasterIOModules.Length - modbusIdx && nativeIOAndMasterIOModules[modbusIdx + insertIndex] != null; insertIndex++) ;
                }
            }
            return nativeIOAndMasterIOModules;
        }
        #endregion
    }
}
