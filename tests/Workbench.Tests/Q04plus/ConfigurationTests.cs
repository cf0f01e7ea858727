// Q04 Plus configuration model: a file saved, loaded, changed and saved again, the version and
// device-type refusals, and the model's output valid against the shipped schema.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using AppConfig = Workbench.Q04plus.AppConfig;
using ConfigFile = Workbench.Q04plus.ConfigFile;
using Model = Workbench.Q04plus.Model;

namespace Workbench.Tests.Q04plus
{
    public class ConfigurationTests
    {
        /// <summary>
        /// One AppConfig serves every test. It is used only to find the default settings file and
        /// the schema file.
        /// </summary>
        private static readonly AppConfig s_config = new AppConfig("Q04 Plus");
        /// <summary>
        /// Each test instance reads the default settings afresh, and every model built in that
        /// instance shares them and the schema.
        /// </summary>
        private readonly Model.Settings.Settings m_settings =
            new Model.Settings.Settings(ConfigFile.ReadJsonFile(s_config.GetDefaultSettingsFilepath()));
        private readonly Model.Schema.Schema m_schema = new Model.Schema.Schema();

        public ConfigurationTests()
        {
            // The schema must be loaded before any model is built or validated.
            m_schema.Load(s_config.GetConfigSchemaFilepath());
        }

        // As Q04plus.Save writes a configuration
        private static string Save(Model.Q04Plus rtu, string path)
        {
            // The indented JSON of ToObject is both written to disk and returned, so a test can
            // edit the text it saved.
            string json = JsonConvert.SerializeObject(rtu.ToObject(), Formatting.Indented);
            File.WriteAllText(path, json);
            return json;
        }

        // As Q04plus.LoadConfiguration reads one into a fresh model
        private Model.Q04Plus Load(string path)
        {
            // A fresh model is built for every load, so nothing from the saved model carries over
            // into the loaded one.
            var rtu = new Model.Q04Plus(m_settings, m_schema);
            rtu.FromObject(ConfigFile.ReadJsonFile(path));
            return rtu;
        }

        [Fact]
        public void ConfigurationIsLoadedChangedAndSaved()
        {
            string path = Path.GetTempFileName();
            var rtu = new Model.Q04Plus(m_settings, m_schema);
            var master = (Model.ModbusMaster)rtu.GetTask("modbus master");
            master.Enabled = true;
            master.Address = 7;
            // AddIOModule returns the new module, which is named on the spot.
            rtu.AddIOModule(master, Model.Model.CCommsTypeModbus).Name = "pump station";
            Save(rtu, path);

            var loaded = Load(path);
            var loadedMaster = (Model.ModbusMaster)loaded.GetTask("modbus master");
            Assert.True(loadedMaster.Enabled);
            Assert.Equal(7, loadedMaster.Address);
            // Assert.Single also proves that only one module came back.
            Assert.Equal("pump station", Assert.Single(loadedMaster.IOModules).Name);

            loadedMaster.Address = 9;
            // Saving to the same path replaces the file, so the reload sees 9.
            Save(loaded, path);
            Assert.Equal(9, ((Model.ModbusMaster)Load(path).GetTask("modbus master")).Address);
            File.Delete(path);
        }

        [Fact]
        public void ModuleDeletedBeforeSavingLeavesTheOthersInTheirOrder()
        {
            // As Q04plus deletes a module from the tree, then saves and opens the file
            string path = Path.GetTempFileName();
            var rtu = new Model.Q04Plus(m_settings, m_schema);
            var modbus = (Model.Master)rtu.GetTask("modbus master");
            var first = rtu.AddIOModule(modbus, Model.Model.CCommsTypeModbus);
            // The second module goes under the QComms master, so the module list spans both
            // masters.
            rtu.AddIOModule((Model.Master)rtu.GetTask("qcomms master"), Model.Model.CCommsTypeQComms).Name = "second";
            rtu.AddIOModule(modbus, Model.Model.CCommsTypeModbus).Name = "third";
            Assert.True(rtu.DeleteIOModule(first));
            Save(rtu, path);

            // GetModulesList(true) gives the modules of both masters in the order they were added,
            // with the deleted one gone.
            Assert.Equal(new[] { "second", "third" }, Load(path).GetModulesList(true).Select(m => m.Name));
            File.Delete(path);
        }

        [Theory]
        [InlineData("file version", "5.0", typeof(Workbench.Q04plus.UnsupportedNewerVersionException))]
        [InlineData("file version", "-1.0", typeof(Workbench.Q04plus.UnsupportedOldVersionException))]
        [InlineData("device type", "\"Q04\"", typeof(Workbench.Q04plus.WrongDeviceException))]
        public void FileOfAnotherVersionOrDeviceIsRefused(string key, string value, Type exception)
        {
            string path = Path.GetTempFileName();
            var obj = JObject.Parse(Save(new Model.Q04Plus(m_settings, m_schema), path));
            // JToken.Parse keeps the value's JSON type: "5.0" becomes a number and "\"Q04\""
            // becomes a string.
            obj[key] = JToken.Parse(value);
            File.WriteAllText(path, obj.ToString());

            // The exception must be of exactly the given type, because Assert.Throws does not
            // accept a derived type.
            Assert.Throws(exception, () => Load(path));
            File.Delete(path);
        }

        [Fact]
        public void ConfigurationWrittenByTheModelIsValid()
        {
            // What Save and SaveToDevice write must pass the shipped schema (SaveToDevice refuses
            // to send otherwise); bad files are covered by Q04plusSchema/SchemaValidationTests.
            string json = JsonConvert.SerializeObject(new Model.Q04Plus(m_settings, m_schema).ToObject());
            var errors = new List<Model.ValidationError>();
            // Validate returns a verdict and also fills errors, so both are checked.
            Assert.True(m_schema.Validate(json, ref errors));
            Assert.Empty(errors);
        }
    }
}
