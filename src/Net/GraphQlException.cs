using WELTERIA.Core.Text.Json;
using System;

namespace WELTERIA.Core.Net
{
    /// <summary>
    /// Errors holds the service's raw "errors" array, and it is null when the failure was a
    /// malformed response.
    /// </summary>
    public class GraphQlException : Exception
    {
        public JsonArray Errors { get; }

        public GraphQlException(string message)
            : base(message)
        { }

        public GraphQlException(string message, JsonArray errors)
            : base(message)
        {
            Errors = errors;
        }
    }
}
