namespace WELTERIA.Core.Text.Json
{
    /// <summary>
    /// Index-based counterparts of the JsonObject helpers. A null element counts as found, with a
    /// null value.
    /// </summary>
    public static class JsonArrayExtension
    {
        public static IJsonValue GetValueOrDefault(this JsonArray jsonArr, int index, bool defaultValue)
        {
            return jsonArr.GetValueOrDefault(index, _ => new JsonBoolean(defaultValue));
        }

        public static IJsonValue GetValueOrDefault(this JsonArray jsonArr, int index, string defaultValue)
        {
            return jsonArr.GetValueOrDefault(index, _ => new JsonString(defaultValue));
        }

        public static IJsonValue GetValueOrDefault(this JsonArray jsonArr, int index, decimal defaultValue)
        {
            return jsonArr.GetValueOrDefault(index, _ => new JsonNumber(defaultValue));
        }

        /// <summary>
        /// A wrong type and a missing index both return false, so callers cannot tell them apart.
        /// </summary>
        public static bool TryGetBool(this JsonArray jsonArr, int index, out bool? value)
        {
            if (jsonArr.TryGetValue(index, out var jv))
            {
                if (jv == null) { value = null; return true; }
                if (jv is JsonBoolean jb) { value = (bool)jb; return true; }
            }
            value = null;
            return false;
        }

        public static bool TryGetString(this JsonArray jsonArr, int index, out string value)
        {
            if (jsonArr.TryGetValue(index, out var jv))
            {
                if (jv == null) { value = null; return true; }
                if (jv is JsonString js) { value = (string)js; return true; }
            }
            value = null;
            return false;
        }

        public static bool TryGetDecimal(this JsonArray jsonArr, int index, out decimal? value)
        {
            if (jsonArr.TryGetValue(index, out var jv))
            {
                if (jv == null) { value = null; return true; }
                if (jv is JsonNumber jn) { value = (decimal)jn; return true; }
            }
            value = null;
            return false;
        }
    }
}
