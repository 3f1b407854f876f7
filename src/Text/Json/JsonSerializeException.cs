using System;

namespace WELTERIA.Core.Text.Json
{
    /// <summary>
    /// Thrown when a value or object type has no JSON form during serialization.
    /// </summary>
    public class JsonSerializeException : Exception
    {
        public JsonSerializeException(string message) : base(message)
        { }
    }
}
