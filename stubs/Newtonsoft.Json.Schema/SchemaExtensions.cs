// Stand-in for Json.NET Schema's validation entry point and error type: IsValid hands the work on to
// NJsonSchema and reports its errors with the path, line, position and message the callers read.
using System.Collections.Generic;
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
            NJsonSchema.JsonSchema validator = schema.Validator;
            errorMessages = new List<ValidationError>();
            // Missing required properties are reported once per object, naming them all, as the
            // callers expect ("Required properties are missing from object: DF1.").
            Dictionary<string, List<string>> missing = new Dictionary<string, List<string>>();
            foreach (NJsonSchema.Validation.ValidationError error in validator.Validate(source))
            {
                string path = error.Path ?? "";
                if (path.StartsWith("#/"))
                    path = path.Substring(2);
                if (error.Kind == NJsonSchema.Validation.ValidationErrorKind.PropertyRequired && error.Property != null)
                {
                    string parent = path.EndsWith(error.Property) ? path.Substring(0, path.Length - error.Property.Length).TrimEnd('.') : path;
                    List<string> names;
                    if (!missing.TryGetValue(parent, out names))
                    {
                        missing[parent] = names = new List<string>();
                        errorMessages.Add(new ValidationError { Path = parent, LineNumber = error.LineNumber, LinePosition = error.LinePosition });
                    }
                    names.Add(error.Property);
                    continue;
                }
                errorMessages.Add(new ValidationError
                {
                    Path = path,
                    LineNumber = error.LineNumber,
                    LinePosition = error.LinePosition,
                    Message = error.Property != null ? error.Kind + ": " + error.Property : error.Kind.ToString()
                });
            }
            foreach (ValidationError error in errorMessages)
            {
                if (error.Message == null)
                    error.Message = "Required properties are missing from object: " + string.Join(", ", missing[error.Path]) + ".";
            }
            return errorMessages.Count == 0;
        }
    }
}
