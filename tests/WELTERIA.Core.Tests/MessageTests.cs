/*
 * Checks MessageHeaders, a JSON object with case-insensitive keys and typed accessors for
 * well-known headers, together with the reply builders on MessageRequest. A full set of headers
 * must survive writing to text and reading back with every typed value intact. Setting a header to
 * null removes it, while Add with a null value keeps the key. ResponseWith and its variants turn
 * plain values, exceptions, HTTP errors and failure reasons into MessageResponse objects, whose
 * headers mark whether the reply failed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using WELTERIA.Core.Net;
using WELTERIA.Core.Text.Json;
using Xunit;

namespace WELTERIA.Core.Tests
{
    public class MessageTests
    {
        [Fact]
        public void J05_HeadersRoundTripThroughJson()
        {
            var headers = new MessageHeaders();
            // Constants are stored as the text they hold, so GetMessageType later yields "SYS" for
            // SystemCall and GetFailReason yields "Offline".
            headers.SetMessageType(MessageTypes.SystemCall);
            headers.SetAppId("app");
            headers.SetAppContext((JsonObject)"{\"ContextId\":\"c\"}".DeserializeToJsonValue());
            headers.SetUserInfo(new UserInfo { Id = "u", Name = "Ada", EntityList = { new EntityInfo { Id = "e", Name = "E" } } });
            headers.SetAttachments(new List<AttachmentInfo> { new AttachmentInfo { StreamingId = "s", Length = 42, FileName = "f.txt" } });
            headers.SetMethodName(SystemCallTypes.GetAppContext);
            headers.SetBearerToken("token");
            headers.SetFailReason(MessageResponseFailReasons.Offline);
            headers.SetFailMessage("down");
            headers.SetExceptionType("System.Exception");
            headers.SetHttpStatusCode(404);
            headers.SetNumber("n", 1.5m);
            headers.SetBoolean("b", false);

            // The whole header set is written to text and read back as MessageHeaders, so each
            // typed value must survive in JSON form.
            var back = headers.JsonSerializeToString().DeserializeTo<MessageHeaders>();

            Assert.Equal("SYS", back.GetMessageType());
            Assert.Equal("app", back.GetAppId());
            Assert.Equal("c", back.GetAppContext()["ContextId"].ToString());
            Assert.True(back.TryGetUserInfo(out var user));
            Assert.Equal(new[] { "u", "Ada", "e", "E" }, new[] { user.Id, user.Name, user.EntityList[0].Id, user.EntityList[0].Name });
            Assert.True(back.TryGetAttachments(out var attachments));
            // Length comes back as the long 42, matching the type of AttachmentInfo.Length.
            Assert.Equal(new object[] { "s", 42L, "f.txt" }, new object[] { attachments[0].StreamingId, attachments[0].Length, attachments[0].FileName });
            Assert.Equal("GetAppContext", back.GetMethodName());
            Assert.True(back.TryGetBearerToken(out var token) && token == "token");
            Assert.Equal("Offline", back.GetFailReason());
            Assert.Equal("down", back.GetFailMessage());
            Assert.Equal("System.Exception", back.GetExceptionType());
            Assert.Equal(404, back.GetHttpStatusCode());
            Assert.Equal(1.5m, back.GetNumber("n"));
            // Lookups ignore case, so "N" finds the number stored under "n", and "B" finds the
            // flag stored under "b".
            Assert.True(back.TryGetNumber("N", out var number) && number == 1.5m);
            Assert.False(back.GetBoolean("b"));
            Assert.True(back.TryGetBoolean("B", out var flag) && !flag);
        }

        [Fact]
        public void HeaderNamesIgnoreCaseAndNullRemoves()
        {
            var headers = new MessageHeaders();
            headers.SetString("type", "RPC");
            Assert.Equal("RPC", headers.GetMessageType());
            // Add uses the same case-insensitive comparison, so "TYPE" collides with the existing
            // "type" key.
            Assert.Throws<ArgumentException>(() => headers.Add("TYPE", new JsonString("x")));
            // Assigning null through the indexer or any typed setter removes the key rather than
            // storing null, which leaves the headers empty.
            headers["TYPE"] = null;
            headers.SetNumber("n", 1);
            headers.SetNumber("N", null);
            headers.SetBoolean("b", true);
            headers.SetBoolean("B", null);
            headers.SetString("s", "x");
            headers.SetString("S", null);
            headers.SetUserInfo(null);
            headers.SetAppContext(null);
            Assert.Empty(headers);

            // Add with null does keep the key: TryGetString then succeeds with a null string,
            // while TryGetNumber fails for it.
            headers.Add("z", null);
            Assert.True(headers.TryGetString("z", out var value));
            Assert.Null(value);
            Assert.False(headers.TryGetString("missing", out value));
            Assert.False(headers.TryGetNumber("z", out var number));
            Assert.Null(headers.GetHttpStatusCode());
            Assert.Null(headers.GetUserInfo());
            Assert.False(headers.TryGetAttachments(out _));

            headers.SetString("s", "true");
            // GetBoolean does not convert the string "true" and returns null, but GetNumber casts
            // and throws InvalidCastException on a string.
            Assert.Null(headers.GetBoolean("s"));
            Assert.Null(headers.GetBoolean("missing"));
            Assert.Throws<InvalidCastException>(() => headers.GetNumber("s"));
        }

        [Fact]
        public void J06_BuildsReplies()
        {
            var request = new MessageRequest();

            // A plain object is written into Content as JSON, a string stays a JSON string, and an
            // existing JSON value is used as it is.
            var value = request.ResponseWith(new { A = 1 });
            Assert.False(value.IsFailure());
            Assert.Equal("{\"A\":1}", value.Content.SerializeToString());
            Assert.Equal("text", request.ResponseWith("text").Content.ToString());
            Assert.Equal("[1]", request.ResponseWith("[1]".DeserializeToJsonValue()).Content.SerializeToString());

            // An exception gives a failure reply: reason "Exception", the exception's message and
            // type name in the headers, and its JSON form as the content.
            var exception = request.ResponseWith(new InvalidOperationException("bad"));
            Assert.True(exception.IsFailure());
            Assert.Equal("Exception", exception.Headers.GetFailReason());
            Assert.Equal("bad", exception.Headers.GetFailMessage());
            Assert.Equal("System.InvalidOperationException", exception.Headers.GetExceptionType());
            Assert.Equal("bad", ((JsonObject)exception.Content)["Message"].ToString());

            // Explicit failures carry the message and details in Content; ResponseWithError uses
            // the keys Error and ErrorDetails and writes null when no details are given.
            var failure = request.ResponseWithFailure(MessageResponseFailReasons.Offline, "down", "details");
            Assert.True(failure.IsFailure());
            Assert.Equal("{\"FailMessage\":\"down\",\"FailDetails\":\"details\"}", failure.Content.SerializeToString());

            var error = request.ResponseWithError("err");
            Assert.Equal("Error", error.Headers.GetFailReason());
            Assert.Equal("{\"Error\":\"err\",\"ErrorDetails\":null}", error.Content.SerializeToString());
        }

        [Fact]
        public void HttpErrorReplyKeepsStatusAndBody()
        {
            var request = new MessageRequest();
            using var notFound = new HttpResponseMessage(HttpStatusCode.NotFound) { ReasonPhrase = "Not Found" };

            // Declared as object so the call binds to the general overload, which must still
            // recognise the HTTP exception and set the HttpError reason and the status code.
            object jsonBody = new HttpErrorStatusCodeException(notFound, "{\"e\":1}");
            var reply = request.ResponseWith(jsonBody);
            Assert.Equal("HttpError", reply.Headers.GetFailReason());
            Assert.Equal("HTTP Error: 404 Not Found", reply.Headers.GetFailMessage());
            Assert.Equal(typeof(HttpErrorStatusCodeException).FullName, reply.Headers.GetExceptionType());
            Assert.Equal(404, reply.Headers.GetHttpStatusCode());
            // A body that parses as JSON becomes JSON content.
            Assert.Equal("{\"e\":1}", reply.Content.SerializeToString());

            // A plain-text body stays a string, and the extra argument replaces the default "HTTP
            // Error: ..." message.
            reply = request.ResponseWith(new HttpErrorStatusCodeException(notFound, "404 page not found"), "custom");
            Assert.Equal("custom", reply.Headers.GetFailMessage());
            Assert.Equal("404 page not found", reply.Content.ToString());
        }

        /// <summary>
        /// A reason that is null or only whitespace does not count as a failure.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData(" ", false)]
        [InlineData("Error", true)]
        public void IsFailureNeedsNonBlankReason(string reason, bool failed)
        {
            var response = new MessageResponse();
            response.Headers.SetFailReason(reason);
            Assert.Equal(failed, response.IsFailure());
        }
    }
}
