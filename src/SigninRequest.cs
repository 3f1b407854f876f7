/*
 * Sign-in input: an auth key plus client environment details as a JSON object.
 */
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core
{
    public class SigninRequest
    {
        public string AuthKey { get; set; }

        public JsonObject ClientEnvironmentInfo { get; set; }
    }
}
