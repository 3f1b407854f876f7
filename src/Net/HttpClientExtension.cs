/*
 * Extension methods that send an HTTP request through HttpClient and turn the response into a
 * stream, string, byte array, JSON value or mapped object. Each chain builds an
 * HttpRequestMessage, lets an optional callback edit its headers, sends with ResponseHeadersRead,
 * checks the status with EnsureSuccessResponseWithDetailsAsync, then reads the body. A non-success
 * status raises HttpErrorStatusCodeException carrying the response body when it can be read.
 * Request content passed in is disposed by the send, the string and byte readers dispose the
 * response, and the stream variant hands the response to ManagedHttpResponseStream.
 */
using WELTERIA.Core.Text;
using WELTERIA.Core.Text.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WELTERIA.Core.Net
{
    public static class HttpClientExtension
    {


        public static Task<HttpResponseMessage> SendAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            // The cast picks the header-callback overload; a bare null would match both it and the
            // HttpContent overload.
            return client.SendAsync(method, requestUri, (Action<HttpRequestHeaders>)null, cancellationToken);
        }

        public static async Task<HttpResponseMessage> SendAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            // The request is disposed once the response task completes. With ResponseHeadersRead
            // that happens after the headers arrive, so the body stays unread in the response,
            // which the caller must dispose.
            using (var httpRequest = new HttpRequestMessage(method, requestUri))
            {
                requestHeadersOption?.Invoke(httpRequest.Headers);
                return await client.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            }
        }


        /// <summary>
        /// The caller's HttpContent becomes the request body and is disposed by the full overload
        /// below.
        /// </summary>
        public static Task<HttpResponseMessage> SendAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            // Five arguments fit only the full overload, so this null needs no cast.
            return client.SendAsync(method, requestUri, null, requestContent, cancellationToken);
        }

        public static async Task<HttpResponseMessage> SendAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            // Takes ownership of requestContent: it is disposed when this call ends, whether
            // sending succeeded or threw, so it must not be reused afterwards.
            using (requestContent)
            {
                using (var httpRequest = new HttpRequestMessage(method, requestUri) { Content = requestContent })
                {
                    requestHeadersOption?.Invoke(httpRequest.Headers);
                    return await client.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                }
            }
        }


        /// <summary>
        /// Stream overloads return as soon as the headers have arrived and the status has been
        /// checked, so a large body can be read bit by bit.
        /// </summary>
        public static Task<Stream> RequestManagedStreamResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestManagedStreamResponseAsync(method, requestUri, (Action<HttpRequestHeaders>)null, cancellationToken);
        }

        public static async Task<Stream> RequestManagedStreamResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            // The inner await yields the response and the outer one wraps it. The caller then owns
            // the returned stream and must dispose it to release the response.
            return await GetManagedStreamFromHttpResponseAsync(await client.SendAsync(method, requestUri, requestHeadersOption, cancellationToken));
        }


        public static Task<Stream> RequestManagedStreamResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestManagedStreamResponseAsync(method, requestUri, null, requestContent, cancellationToken);
        }

        public static async Task<Stream> RequestManagedStreamResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            // The request content has already been disposed by SendAsync when the stream is
            // returned; only the response stays open, inside the stream.
            return await GetManagedStreamFromHttpResponseAsync(await client.SendAsync(method, requestUri, requestHeadersOption, requestContent, cancellationToken));
        }


        /// <summary>
        /// On success the response is not disposed here because the returned stream now owns it. If
        /// the status check or opening the body stream throws, content and response are disposed
        /// before rethrowing so nothing is left open.
        /// </summary>
        private static async Task<Stream> GetManagedStreamFromHttpResponseAsync(HttpResponseMessage httpResponse)
        {
            try
            {
                return await ManagedHttpResponseStream.CreateFromResponseAsync(await httpResponse.EnsureSuccessResponseWithDetailsAsync());
            }
            catch
            {
                httpResponse.Content?.Dispose();
                httpResponse.Dispose();
                throw;
            }
        }


        /// <summary>
        /// String overloads read the whole body as text and dispose the response before returning,
        /// so the caller has nothing to free.
        /// </summary>
        public static Task<string> RequestStringResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestStringResponseAsync(method, requestUri, (Action<HttpRequestHeaders>)null, cancellationToken);
        }

        public static async Task<string> RequestStringResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return await GetStringFromHttpResponseAsync(await client.SendAsync(method, requestUri, requestHeadersOption, cancellationToken));
        }


        public static Task<string> RequestStringResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestStringResponseAsync(method, requestUri, null, requestContent, cancellationToken);
        }

        public static async Task<string> RequestStringResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return await GetStringFromHttpResponseAsync(await client.SendAsync(method, requestUri, requestHeadersOption, requestContent, cancellationToken));
        }



        /// <summary>
        /// Consumes the response: it is disposed along with its content once the body is read, so
        /// it cannot be read again.
        /// </summary>
        public static async Task<string> GetStringAsync(this HttpResponseMessage httpResponse)
        {
            return await GetStringFromHttpResponseAsync(httpResponse);
        }


        public static async Task<IJsonValue> GetJsonValueAsync(this HttpResponseMessage httpResponse)
        {
            // Reads the body through GetStringAsync, which disposes the response, then turns the
            // text into an IJsonValue with DeserializeToJsonValue in the continuation.
            return await httpResponse.GetStringAsync().ContinueWith(task => task.Result.DeserializeToJsonValue());
        }

        public static async Task<TPayload> GetPayloadAsync<TPayload>(this HttpResponseMessage httpResponse)
        {
            // Builds on GetJsonValueAsync, then maps the resulting value to TPayload with MapTo.
            return await httpResponse.GetJsonValueAsync().ContinueWith(task => task.Result.MapTo<TPayload>());
        }

        private static async Task<string> GetStringFromHttpResponseAsync(HttpResponseMessage httpResponse)
        {
            // The inner using disposes the content first, then the response; both run even when
            // the status check throws, after the error body has been read.
            using (httpResponse)
            using (httpResponse.Content)
            {
                await httpResponse.EnsureSuccessResponseWithDetailsAsync();
                return await httpResponse.Content.ReadAsStringAsync();
            }
        }


        /// <summary>
        /// Byte-array variants follow the same chain as the string ones but read raw bytes, so the
        /// body is not decoded by charset.
        /// </summary>
        public static Task<byte[]> RequestByteArrayResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestByteArrayResponseAsync(method, requestUri, (Action<HttpRequestHeaders>)null, cancellationToken);
        }

        public static async Task<byte[]> RequestByteArrayResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return await GetByteArrayFromHttpResponseAsync(await client.SendAsync(method, requestUri, requestHeadersOption, cancellationToken));
        }


        public static Task<byte[]> RequestByteArrayResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestByteArrayResponseAsync(method, requestUri, null, requestContent, cancellationToken);
        }

        public static async Task<byte[]> RequestByteArrayResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return await GetByteArrayFromHttpResponseAsync(await client.SendAsync(method, requestUri, requestHeadersOption, requestContent, cancellationToken));
        }



        /// <summary>
        /// Consumes and disposes the response in the same way as GetStringAsync.
        /// </summary>
        public static async Task<byte[]> GetByteArrayAsync(this HttpResponseMessage httpResponse)
        {
            return await GetByteArrayFromHttpResponseAsync(httpResponse);
        }

        private static async Task<byte[]> GetByteArrayFromHttpResponseAsync(HttpResponseMessage httpResponse)
        {
            using (httpResponse)
            using (httpResponse.Content)
            {
                // Checking first means an error body is never returned as data; it goes into the
                // exception's Details instead.
                await httpResponse.EnsureSuccessResponseWithDetailsAsync();
                return await httpResponse.Content.ReadAsByteArrayAsync();
            }
        }




        /// <summary>
        /// JSON overloads read the body as a string first and parse it afterwards, so the response
        /// is already disposed when parsing starts.
        /// </summary>
        public static Task<IJsonValue> RequestJsonResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestJsonResponseAsync(method, requestUri, (Action<HttpRequestHeaders>)null, cancellationToken);
        }

        public static async Task<IJsonValue> RequestJsonResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await client.RequestStringResponseAsync(method, requestUri, requestHeadersOption, cancellationToken)).DeserializeToJsonValue();
        }


        public static Task<IJsonValue> RequestJsonResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestJsonResponseAsync(method, requestUri, null, requestContent, cancellationToken);
        }

        public static async Task<IJsonValue> RequestJsonResponseAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , HttpContent requestContent
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            string json = await client.RequestStringResponseAsync(method, requestUri, requestHeadersOption, requestContent, cancellationToken);
            // A blank body, as from an empty success response, gives null instead of being parsed.
            return json.IsBlank() ? null : json.DeserializeToJsonValue();
        }



        /// <summary>
        /// Serializes requestPayload to JSON, sends it and parses the response body as JSON; a null
        /// from the blank-body case passes straight through.
        /// </summary>
        public static Task<IJsonValue> SendApplicationJsonAsync(this HttpClient client
            , HttpMethod method
            , string requestUri
            , object requestPayload
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.SendApplicationJsonAsync(method, requestUri, null, requestPayload, cancellationToken);
        }

        public static async Task<IJsonValue> SendApplicationJsonAsync(this HttpClient client, HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , object requestPayload, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The payload is serialized with JsonSerializeToString into UTF-8 content typed
            // application/json. The send chain also disposes this content, and disposing
            // HttpContent a second time does nothing.
            using (var requestContent = new StringContent(requestPayload.JsonSerializeToString(), Encoding.UTF8, "application/json"))
            {
                return await client.RequestJsonResponseAsync(method, requestUri, requestHeadersOption, requestContent, cancellationToken);
            }
        }

        public static Task<TResponse> SendApplicationJsonAsync<TResponse>(this HttpClient client, HttpMethod method
            , string requestUri
            , object requestPayload
            , CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.SendApplicationJsonAsync<TResponse>(method, requestUri, null, requestPayload, cancellationToken);
        }

        public static async Task<TResponse> SendApplicationJsonAsync<TResponse>(this HttpClient client, HttpMethod method
            , string requestUri
            , Action<HttpRequestHeaders> requestHeadersOption
            , object requestPayload, CancellationToken cancellationToken = default(CancellationToken))
        {
            IJsonValue jsonResponse = await client.SendApplicationJsonAsync(method, requestUri, requestHeadersOption, requestPayload, cancellationToken);
            // A blank body arrives as null and becomes default(TResponse): null for reference
            // types, 0 for int.
            return jsonResponse == null ? default(TResponse) : jsonResponse.MapTo<TResponse>();
        }





        /// <summary>
        /// Returns the same response on success so calls can be chained. Otherwise the body is read
        /// as error details. The exception thrown inside try is caught by the first catch and
        /// rethrown unchanged, so only a failure to read the body reaches the general catch, which
        /// throws without Details. The response is not disposed here.
        /// </summary>
        public static async Task<HttpResponseMessage> EnsureSuccessResponseWithDetailsAsync(this HttpResponseMessage httpResponse)
        {
            if (httpResponse.IsSuccessStatusCode)
                return httpResponse;

            try
            {
                string details = await httpResponse.Content.ReadAsStringAsync();
                throw new HttpErrorStatusCodeException(httpResponse, details);
            }
            catch (HttpErrorStatusCodeException)
            {
                throw;
            }
            catch
            {
                throw new HttpErrorStatusCodeException(httpResponse);
            }
        }


        /// <summary>
        /// Same check without reading the body, so Details stays null and the call is synchronous.
        /// </summary>
        public static HttpResponseMessage EnsureSuccessResponse(this HttpResponseMessage httpResponse)
        {
            if (httpResponse.IsSuccessStatusCode)
                return httpResponse;

            throw new HttpErrorStatusCodeException(httpResponse);
        }
    }






    /// <summary>
    /// Thrown for a non-success status. StatusCode is copied from the response, and Details holds
    /// the error body only when a constructor that takes it is used.
    /// </summary>
    public class HttpErrorStatusCodeException : HttpRequestException
    {
        public HttpStatusCode StatusCode { get; }
        public string Details { get; }

        public HttpErrorStatusCodeException(HttpResponseMessage response)
            : base(BuildMessage(response))
        {
            // The message comes from BuildMessage, so the status code and reason phrase appear in
            // it even when Details is null.
            this.StatusCode = response.StatusCode;
        }

        public HttpErrorStatusCodeException(HttpResponseMessage response, Exception inner)
            : base(BuildMessage(response), inner)
        {
            this.StatusCode = response.StatusCode;
        }

        public HttpErrorStatusCodeException(HttpResponseMessage response, string details)
            : base(BuildMessage(response))
        {
            this.StatusCode = response.StatusCode;
            this.Details = details;
        }

        public HttpErrorStatusCodeException(HttpResponseMessage response, string details, Exception inner)
            : base(BuildMessage(response), inner)
        {
            this.StatusCode = response.StatusCode;
            this.Details = details;
        }

        private static string BuildMessage(HttpResponseMessage response)
        {
            // For example, a 404 with reason phrase "Not Found" gives "HTTP Error: 404 Not Found".
            return string.Format("HTTP Error: {0} {1}", (int)response.StatusCode, response.ReasonPhrase);
        }
    }





    /// <summary>
    /// Stream wrapper that keeps the HTTP response alive while its body is read. Every read, write,
    /// seek and timeout member forwards to the body stream; disposing the wrapper disposes the body
    /// stream, then the response content and the response itself.
    /// </summary>
    public class ManagedHttpResponseStream : Stream
    {
        private HttpResponseMessage _httpResponse;
        private Stream _httpStream;


        /// <summary>
        /// Opens the body stream of the response; GetManagedStreamFromHttpResponseAsync calls it
        /// only after the status check has passed.
        /// </summary>
        public static async Task<ManagedHttpResponseStream> CreateFromResponseAsync(HttpResponseMessage httpResponse)
        {
            return new ManagedHttpResponseStream(httpResponse, await httpResponse.Content.ReadAsStreamAsync());
        }

        /// <summary>
        /// Private, so instances come only from CreateFromResponseAsync, which supplies the opened
        /// body stream.
        /// </summary>
        private ManagedHttpResponseStream(HttpResponseMessage httpResponse, Stream httpStream)
        {
            this._httpResponse = httpResponse;
            this._httpStream = httpStream;
        }



        /// <summary>
        /// The timeout members report and change the body stream's own settings, so reads through
        /// the wrapper follow the same limits.
        /// </summary>
        public override bool CanTimeout => _httpStream.CanTimeout;
        public override int ReadTimeout { get => _httpStream.ReadTimeout; set => _httpStream.ReadTimeout = value; }
        public override int WriteTimeout { get => _httpStream.WriteTimeout; set => _httpStream.WriteTimeout = value; }

        public override bool CanRead => _httpStream.CanRead;
        public override bool CanSeek => _httpStream.CanSeek;
        public override bool CanWrite => _httpStream.CanWrite;
        public override long Length => _httpStream.Length;
        public override long Position { get => _httpStream.Position; set => _httpStream.Position = value; }

        public override long Seek(long offset, SeekOrigin origin) => _httpStream.Seek(offset, origin);
        public override void SetLength(long value) => _httpStream.SetLength(value);

        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            => _httpStream.BeginRead(buffer, offset, count, callback, state);
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            => _httpStream.BeginWrite(buffer, offset, count, callback, state);

        public override int EndRead(IAsyncResult asyncResult) => _httpStream.EndRead(asyncResult);
        public override void EndWrite(IAsyncResult asyncResult) => _httpStream.EndWrite(asyncResult);

        public override int Read(byte[] buffer, int offset, int count) => _httpStream.Read(buffer, offset, count);
        public override void Write(byte[] buffer, int offset, int count) => _httpStream.Write(buffer, offset, count);

        public override int ReadByte() => _httpStream.ReadByte();
        public override void WriteByte(byte value) => _httpStream.WriteByte(value);

        public override void Flush() => _httpStream.Flush();

        /// <summary>
        /// Equality and hashing follow the body stream, so a wrapper also equals the stream it
        /// wraps.
        /// </summary>
        public override bool Equals(object obj) => obj is ManagedHttpResponseStream stream ? _httpStream.Equals(stream._httpStream) : _httpStream.Equals(obj);
        public override int GetHashCode() => _httpStream.GetHashCode();
        public override string ToString() => _httpStream.ToString();


        public override Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken) => _httpStream.CopyToAsync(destination, bufferSize, cancellationToken);
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _httpStream.ReadAsync(buffer, offset, count, cancellationToken);
        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _httpStream.WriteAsync(buffer, offset, count, cancellationToken);
        public override Task FlushAsync(CancellationToken cancellationToken) => _httpStream.FlushAsync(cancellationToken);

        public override void Close()
        {
            // Close is called on the inner stream here, unless it is already disposed. Disposal
            // then runs again through base.Close, which calls Dispose(true).
            _httpStream?.Close();
            base.Close();
        }

        /// <summary>
        /// Each reference is nulled after it is disposed, so a repeated Dispose or Close does
        /// nothing more. The content is disposed before the response itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._httpStream != null)
                {
                    this._httpStream.Dispose();
                    this._httpStream = null;
                }
                if (this._httpResponse != null)
                {
                    this._httpResponse.Content?.Dispose();
                    this._httpResponse.Dispose();
                    this._httpResponse = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
