using WELTERIA.Core.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace WELTERIA.Core.Net
{
    public static class GraphQlExtension
    {
        /// <summary>
        /// Posts {"query": ...} as JSON. The header callback runs on the request headers, and only
        /// the "data" member is returned.
        /// </summary>
        public static async Task<IJsonValue> GraphQlQueryAsync(this HttpClient client, string gqlEndpointUri, System.Action<HttpRequestHeaders> requestHeadersOption, string gqlQueryString, CancellationToken cancellationToken = default)
        {
            var jsonResponse = await client.SendApplicationJsonAsync(HttpMethod.Post, gqlEndpointUri, requestHeadersOption, new { query = gqlQueryString }, cancellationToken);
            return ExtractResult(jsonResponse);
        }

        /// <summary>
        /// A non-object response is rejected, and an "errors" array takes priority even if "data"
        /// is also present.
        /// </summary>
        private static IJsonValue ExtractResult(IJsonValue jsonResponse)
        {
            if (jsonResponse.ValueType != JsonValueType.Object)
                throw new GraphQlException($"Invalid GraphQL response");

            var responseObj = (JsonObject)jsonResponse;

            // Only an array counts as errors. A null or non-array "errors" value is ignored.
            if (responseObj.GetValueOrDefault("errors") is JsonArray errorsArr)
            {
                throw new GraphQlException($"Error running GraphQL query.", errorsArr);
            }

            return responseObj.GetValueOrDefault("data");
        }
    }
}
