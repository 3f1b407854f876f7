namespace WELTERIA.Core.Text.Json
{
    public static class JsonObjectExtension
    {
        /// <summary>
        /// These overloads wrap the CLR default into the matching JSON node.
        /// </summary>
        public static IJsonValue GetValueOrDefault(this JsonObject jsonObj, string fieldName, bool defaultValue)
        {
            return jsonObj.GetValueOrDefault(fieldName, _ => new JsonBoolean(defaultValue));
        }

        public static IJsonValue GetValueOrDefault(this JsonObject jsonObj, string fieldName, string defaultValue)
        {
            return jsonObj.GetValueOrDefault(fieldName, _ => new JsonString(defaultValue));
        }

        public static IJsonValue GetValueOrDefault(this JsonObject jsonObj, string fieldName, decimal defaultValue)
        {
            return jsonObj.GetValueOrDefault(fieldName, _ => new JsonNumber(defaultValue));
        }

        /// <summary>
        /// Returns true for a present field that is null or a boolean. Both a missing field and a
        /// field of another type give false with null.
        /// </summary>
        public static bool TryGetBool(this JsonObject jsonObj, string fieldName, out bool? value)
        {
            if (jsonObj.TryGetValue(fieldName, out var jv))
            {
                if (jv == null) { value = null; return true; }
                if (jv is JsonBoolean jb) { value = (bool)jb; return true; }
            }
            value = null;
            return false;
        }

        public static bool TryGetString(this JsonObject jsonObj, string fieldName, out string value)
        {
            if (jsonObj.TryGetValue(fieldName, out var jv))
            {
                if (jv == null) { value = null; return true; }
                if (jv is JsonString js) { value = (string)js; return true; }
            }
            value = null;
            return false;
        }

        public static bool TryGetDecimal(this JsonObject jsonObj, string fieldName, out decimal? value)
        {
            if (jsonObj.TryGetValue(fieldName, out var jv))
            {
                if (jv == null) { value = null; return true; }
                if (jv is JsonNumber jn) { value = (decimal)jn; return true; }
            }
            value = null;
            return false;
        }
    }
}
