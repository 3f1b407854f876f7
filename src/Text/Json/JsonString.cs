namespace WELTERIA.Core.Text.Json
{
    /// <summary>
    /// ToString gives the string itself, so header getters can read it through ToString.
    /// </summary>
    public class JsonString : IJsonValue
    {
        private readonly string _value;

        public JsonValueType ValueType => JsonValueType.String;

        public JsonString(string value)
        {
            _value = value;
        }

        public static explicit operator string(JsonString jsonString) => jsonString._value;

        public override string ToString() => _value;
    }
}
