// Stand-in for Json.NET Schema's validation entry point and error type: IsValid hands the work on to
// NJsonSchema and reports its errors with the path, line, position and message the callers read.
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
    public class ValidationError
    {
        public string Path { get; internal set; }
        public int LineNumber { get; internal set; }
        public int LinePosition { get; internal set; }
        public string Message { get; internal set; }
    }

    public static class SchemaExtensions
    {
        public static bool IsValid(this JToken source, JSchema schema, out IList<ValidationError> errorMessages)
        {
            string json = schema.ToValidationJson();
            // Run off the caller's thread so that no UI synchronisation context waits on itself.
            NJsonSchema.JsonSchema validator = Task.Run(() => NJsonSchema.JsonSchema.FromJsonAsync(json)).Result;

            errorMessages = new List<ValidationError>();
            foreach (NJsonSchema.Validation.ValidationError error in validator.Validate(source))
            {
                string path = error.Path ?? "";
                if (path.StartsWith("#/"))
                    path = path.Substring(2);
                errorMessages.Add(new ValidationError
                {
                    Path = path,
                    LineNumber = error.LineNumber,
                    LinePosition = error.LinePosition,
                    Message = error.Property != null ? error.Kind + ": " + error.Property : error.Kind.ToString()
                });
            }
            return errorMessages.Count == 0;
        }
    }
}
