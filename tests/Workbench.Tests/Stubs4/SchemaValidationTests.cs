using System.Collections.Generic;
using System.Linq;
using Workbench.Q04plus;
using Workbench.Q04plus.Model;
using Xunit;

namespace Workbench.Tests.Stubs4
{
    /// <summary>
    /// Q04plus configuration validation through the project's Schema against the shipped schema.
    /// </summary>
    public class SchemaValidationTests
    {
        static Workbench.Q04plus.Model.Schema.Schema LoadConfigSchema()
        {
            var schema = new Workbench.Q04plus.Model.Schema.Schema();
            schema.Load(new AppConfig("Q04+").GetConfigSchemaFilepath());
            return schema;
        }

        [Fact]
        public void GoodConfigurationIsValid()
        {
            var errors = new List<ValidationError>();

            bool valid = LoadConfigSchema().Validate(
                "{\"file version\": 4.0, \"device type\": \"XL4\", \"modbus master\": {\"address\": 17, \"com port settings\": {\"baud rate\": 19200}}}",
                ref errors);

            Assert.True(valid);
            Assert.Empty(errors);
        }

        [Fact]
        public void BadConfigurationReportsEachErrorWithItsPlace()
        {
            var errors = new List<ValidationError>();

            bool valid = LoadConfigSchema().Validate(
                "{\"device type\": \"XL4\",\n \"modbus master\": {\"address\": 300, \"com port settings\": {\"baud rate\": 1234}}}",
                ref errors);

            Assert.False(valid);
            Assert.Equal(3, errors.Count);
            Assert.Contains(errors, e => e.Message == "Required properties are missing from object: file version.");
            Assert.Contains(errors, e => ((string)e.Source).StartsWith("modbus master.address (Line: 2, "));
            Assert.Contains(errors, e => ((string)e.Source).StartsWith("modbus master.com port settings.baud rate (Line: 2, "));
        }

        [Fact]
        public void UnreadableJsonIsOneError()
        {
            var errors = new List<ValidationError>();

            Assert.False(LoadConfigSchema().Validate("{\"device type\": ", ref errors));
            Assert.Single(errors);
        }
    }
}
