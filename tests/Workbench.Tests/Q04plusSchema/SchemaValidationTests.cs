using System.Collections.Generic;
using System.Linq;
using Workbench.Q04plus;
using Workbench.Q04plus.Model;
using Xunit;

namespace Workbench.Tests.Q04plusSchema
{
    /// <summary>
    /// Q04plus configuration validation through the project's Schema against the shipped schema:
    /// each error with its place, and unreadable JSON as one error. A valid configuration is
    /// checked by Q04plus.ConfigurationTests.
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
        public void BadConfigurationReportsEachErrorWithItsPlace()
        {
            var errors = new List<ValidationError>();

            bool valid = LoadConfigSchema().Validate(
                "{\"device type\": \"XL4\",\n \"modbus master\": {\"address\": 300, \"com port settings\": {\"baud rate\": 1234}}}",
                ref errors);

            // the missing "file version", the address out of range and the baud rate not listed
            Assert.False(valid);
            Assert.Equal(3, errors.Count);
            Assert.All(errors, e => Assert.False(string.IsNullOrEmpty(e.Message)));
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
