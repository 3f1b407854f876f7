using System;

namespace WELTERIA.Core.Text.Json
{
    /// <summary>
    /// Names the JSON field that MapTo reads into the property or field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonPropertyAttribute : Attribute
    {
        public string Name { get; }

        public JsonPropertyAttribute(string name)
        {
            Name = name;
        }
    }
}
