/*
 * Runs each test against a local HttpListener, started in the constructor, whose replies depend
 * only on the request, and drives it through the library's HttpClient extensions. ServeAsync
 * answers one request at a time on a background task until Dispose closes the listener. The
 * asserts pin down how each extension reads success bodies, empty 204 bodies, error statuses and
 * GraphQL replies.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WELTERIA.Core.Net;
using WELTERIA.Core.Text.Json;
using Xunit;

namespace WELTERIA.Core.Tests
{
    public class HttpTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly HttpClient _client = new HttpClient();
        private readonly string _baseUri;

        /// <summary>
        /// Serves 127.0.0.1 on a free port. Replies are computed from each request: /echo sends
        /// back a POST body, or for other methods the method and Authorization header as JSON;
        /// /graphql answers the posted query with "data", or with "errors" too when the query
        /// holds "fail"; /empty gives 204; any other path gives 404 with a text body.
        /// </summary>
        public HttpTests()
        {
            // Binding a TcpListener to port 0 lets the system pick a free port, which is released
            // and then taken by the HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _baseUri = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(_baseUri);
            _listener.Start();
            // The serving loop is not awaited, so the constructor returns as soon as the listener
            // has started.
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            _client.Dispose();
            _listener.Close();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener makes GetContextAsync throw, which ends the loop.
                try { context = await _listener.GetContextAsync(); }
                catch { return; }

                var request = context.Request;
                var response = context.Response;
                // The body is read for every route, though only a POST to /echo and /graphql use
                // it.
                var body = new StreamReader(request.InputStream).ReadToEnd();
                var reply = "";
                switch (request.Url.AbsolutePath)
                {
                    case "/echo":
                        reply = request.HttpMethod == "POST" ? body : new { method = request.HttpMethod, auth = request.Headers["Authorization"] }.JsonSerializeToString();
                        break;
                    case "/graphql":
                        // The posted body is parsed as a JSON object, and its "query" field is
                        // read as text through JsonString.ToString.
                        var query = ((JsonObject)body.DeserializeToJsonValue())["query"].ToString();
                        reply = query.Contains("fail")
                            ? new { data = (object)null, errors = new[] { new { message = "cannot run " + query } } }.JsonSerializeToString()
                            : new { data = new { query } }.JsonSerializeToString();
                        break;
                    case "/empty":
                        response.StatusCode = 204;
                        break;
                    default:
                        response.StatusCode = 404;
                        reply = "no route for " + request.Url.AbsolutePath;
                        break;
                }

                // Every reply, even the empty one for /empty, is written with an exact
                // ContentLength64 before the response is closed.
                var bytes = Encoding.UTF8.GetBytes(reply);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }

        [Fact]
        public async Task J11_RequestsAndReadsReplies()
        {
            var echo = _baseUri + "echo";
            Assert.Equal("hi", await _client.RequestStringResponseAsync(HttpMethod.Post, echo, new StringContent("hi")));
            Assert.Equal(new byte[] { 1, 2, 3 }, await _client.RequestByteArrayResponseAsync(HttpMethod.Post, echo, new ByteArrayContent(new byte[] { 1, 2, 3 })));
            using (var stream = await _client.RequestManagedStreamResponseAsync(HttpMethod.Post, echo, new StringContent("streamed")))
            using (var reader = new StreamReader(stream))
                Assert.Equal("streamed", reader.ReadToEnd());

            var json = await _client.RequestJsonResponseAsync(HttpMethod.Get, echo, h => h.Authorization = new AuthenticationHeaderValue("Bearer", "t"));
            // The fields come back in the order the anonymous object declared them.
            Assert.Equal("{\"method\":\"GET\",\"auth\":\"Bearer t\"}", json.SerializeToString());
            // The newline must be sent escaped and read back into the same text, which serializes
            // again as \n.
            Assert.Equal("{\"A\":[1,\"\\n\"]}", (await _client.SendApplicationJsonAsync(HttpMethod.Post, echo, new { A = new object[] { 1, "\n" } })).SerializeToString());
            // The generic overload maps the echoed JSON back into a UserInfo.
            var user = await _client.SendApplicationJsonAsync<UserInfo>(HttpMethod.Post, echo, new UserInfo { Name = "Ada" });
            Assert.Equal("Ada", user.Name);

            var error = await Assert.ThrowsAsync<HttpErrorStatusCodeException>(() => _client.RequestStringResponseAsync(HttpMethod.Get, _baseUri + "missing"));
            // A 404 is expected to surface as HttpErrorStatusCodeException carrying the status and
            // the server's text body.
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Equal("no route for /missing", error.Details);
        }

        [Fact]
        public async Task BlankBodiesAndFailedStatusOnEveryReader()
        {
            var empty = _baseUri + "empty";
            // An empty 204 body is expected to give null from the untyped call and default(int),
            // 0, from the typed one.
            Assert.Null(await _client.SendApplicationJsonAsync(HttpMethod.Post, empty, new { }));
            Assert.Equal(0, await _client.SendApplicationJsonAsync<int>(HttpMethod.Post, empty, new { }));
            // RequestJsonResponseAsync is expected to fail on the empty body with
            // EndOfStreamException, the exception JsonParser gives for empty text.
            await Assert.ThrowsAsync<EndOfStreamException>(() => _client.RequestJsonResponseAsync(HttpMethod.Get, empty));

            var missing = _baseUri + "missing";
            await Assert.ThrowsAsync<HttpErrorStatusCodeException>(() => _client.RequestByteArrayResponseAsync(HttpMethod.Get, missing));
            var streamError = await Assert.ThrowsAsync<HttpErrorStatusCodeException>(() => _client.RequestManagedStreamResponseAsync(HttpMethod.Get, missing));
            Assert.Equal("no route for /missing", streamError.Details);
            // The plain SendAsync result is checked by EnsureSuccessResponse, which throws the
            // same exception type.
            Assert.Throws<HttpErrorStatusCodeException>(() => _client.SendAsync(HttpMethod.Get, missing).Result.EnsureSuccessResponse());
        }

        [Fact]
        public async Task J12_GraphQlQueryReturnsDataOrThrowsErrors()
        {
            var graphql = _baseUri + "graphql";
            var data = await _client.GraphQlQueryAsync(graphql, null, "{ hello }");
            // Only the reply's "data" object is returned, here {"query":"{ hello }"}.
            Assert.Equal("{\"query\":\"{ hello }\"}", data.SerializeToString());

            var error = await Assert.ThrowsAsync<GraphQlException>(() => _client.GraphQlQueryAsync(graphql, null, "{ fail }"));
            // A reply with "errors" throws GraphQlException holding those error nodes.
            Assert.Equal("cannot run { fail }", ((JsonObject)error.Errors[0])["message"].ToString());
        }
    }
}
