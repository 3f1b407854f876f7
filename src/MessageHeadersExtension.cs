/*
 * Gives MessageHeaders typed getters and setters over its JSON values, plus named accessors for
 * the standard keys in MessageHeaderKeys. Setters wrap the value in the matching JSON type, and a
 * null argument removes the header. Get methods return null when the header is absent or null. Try
 * methods report whether the key is present, though they differ on a stored null. Objects such as
 * UserInfo and attachment lists go in through ToJsonValue and come back through MapTo.
 */
using System;
using System.Collections.Generic;
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core
{
    public static class MessageHeadersExtension
    {
        /// <summary>
        /// A missing key and a key stored with a null value both give null; any other JSON value is
        /// turned into text by its own ToString.
        /// </summary>
        public static string GetString(this MessageHeaders headers, string key)
        {
            return headers.TryGetValue(key, out var value)
                ? value?.ToString()
                : null;
        }

        /// <summary>
        /// Returns true whenever the key exists, even if its stored value is null, in which case
        /// value is null. TryGetNumber and TryGetBoolean return false for a stored null instead.
        /// </summary>
        public static bool TryGetString(this MessageHeaders headers, string key, out string value)
        {
            if (headers.TryGetValue(key, out var jsonValue))
            {
                value = jsonValue?.ToString();
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// A null string removes the header instead of storing a JSON string.
        /// </summary>
        public static void SetString(this MessageHeaders headers, string key, string value)
        {
            if (value != null)
            {
                headers[key] = new JsonString(value);
            }
            else
            {
                headers.Remove(key);
            }
        }

        /// <summary>
        /// Null for an absent or null header; any other value goes through ToDecimal.
        /// </summary>
        public static decimal? GetNumber(this MessageHeaders headers, string key)
        {
            return headers.TryGetValue(key, out var value) ? value?.ToDecimal() : null;
        }

        /// <summary>
        /// Requires both a present key and a non-null value; otherwise value is 0 and the result is
        /// false.
        /// </summary>
        public static bool TryGetNumber(this MessageHeaders headers, string key, out decimal value)
        {
            if (headers.TryGetValue(key, out var jsonValue) && jsonValue != null)
            {
                value = jsonValue.ToDecimal();
                return true;
            }

            value = default(decimal);
            return false;
        }

        public static void SetNumber(this MessageHeaders headers, string key, decimal? value)
        {
            if (value.HasValue)
            {
                headers[key] = new JsonNumber(value.Value);
            }
            else
            {
                headers.Remove(key);
            }
        }

        /// <summary>
        /// The as turns any stored value that is not a JsonBoolean into null before the cast.
        /// TryGetBoolean, by contrast, calls ToBoolean on whatever non-null value is stored.
        /// </summary>
        public static bool? GetBoolean(this MessageHeaders headers, string key)
        {
            return (bool?)( headers.TryGetValue(key, out var value) ? value as JsonBoolean : null );
        }

        public static bool TryGetBoolean(this MessageHeaders headers, string key, out bool value)
        {
            if (headers.TryGetValue(key, out var jsonValue) && jsonValue != null)
            {
                value = jsonValue.ToBoolean();
                return true;
            }

            value = default(bool);
            return false;
        }

        public static void SetBoolean(this MessageHeaders headers, string key, bool? value)
        {
            if (value.HasValue)
            {
                headers[key] = new JsonBoolean(value.Value);
            }
            else
            {
                headers.Remove(key);
            }
        }

        /// <summary>
        /// The message type, app id, method, bearer token and fail helpers below are plain string
        /// accessors on fixed keys, so a null argument clears that header.
        /// </summary>
        public static void SetMessageType(this MessageHeaders headers, string messageType)
        {
            headers.SetString(MessageHeaderKeys.Type, messageType);
        }

        public static string GetMessageType(this MessageHeaders headers)
        {
            return headers.GetString(MessageHeaderKeys.Type);
        }

        public static void SetAppId(this MessageHeaders headers, string appId)
        {
            headers.SetString(MessageHeaderKeys.AppId, appId);
        }

        public static string GetAppId(this MessageHeaders headers)
        {
            return headers.GetString(MessageHeaderKeys.AppId);
        }

        /// <summary>
        /// Uses the indexer, so passing null removes the app context header.
        /// </summary>
        public static void SetAppContext(this MessageHeaders headers, JsonObject appContext)
        {
            headers[MessageHeaderKeys.AppContext] = appContext;
        }

        /// <summary>
        /// Hard cast: gives null when the header is absent, but throws InvalidCastException if the
        /// stored value is some other JSON type.
        /// </summary>
        public static JsonObject GetAppContext(this MessageHeaders headers)
        {
            return (JsonObject)headers[MessageHeaderKeys.AppContext];
        }

        /// <summary>
        /// The user info is stored as a JSON value produced by ToJsonValue; GetUserInfo maps it
        /// back with MapTo.
        /// </summary>
        public static void SetUserInfo(this MessageHeaders headers, UserInfo userInfo)
        {
            headers[MessageHeaderKeys.UserInfo] = userInfo.ToJsonValue();
        }

        public static UserInfo GetUserInfo(this MessageHeaders headers)
        {
            var value = headers[MessageHeaderKeys.UserInfo];
            return value?.MapTo<UserInfo>();
        }

        /// <summary>
        /// False when the header is missing or null, so the out value is then null.
        /// </summary>
        public static bool TryGetUserInfo(this MessageHeaders headers, out UserInfo userInfo)
        {
            if (headers.TryGetValue(MessageHeaderKeys.UserInfo, out var value) && value != null)
            {
                userInfo = value.MapTo<UserInfo>();
                return true;
            }

            userInfo = null;
            return false;
        }

        /// <summary>
        /// The whole list is stored as one JSON value under the Attachments key.
        /// </summary>
        public static void SetAttachments(this MessageHeaders headers, List<AttachmentInfo> attachments)
        {
            headers[MessageHeaderKeys.Attachments] = attachments.ToJsonValue();
        }

        public static List<AttachmentInfo> GetAttachments(this MessageHeaders headers)
        {
            var value = headers[MessageHeaderKeys.Attachments];
            return value?.MapTo<List<AttachmentInfo>>();
        }

        public static bool TryGetAttachments(this MessageHeaders headers, out List<AttachmentInfo> attachments)
        {
            if (headers.TryGetValue(MessageHeaderKeys.Attachments, out var value) && value != null)
            {
                attachments = value.MapTo<List<AttachmentInfo>>();
                return true;
            }

            attachments = null;
            return false;
        }

        public static void SetMethodName(this MessageHeaders headers, string methodName)
        {
            headers.SetString(MessageHeaderKeys.Method, methodName);
        }

        public static string GetMethodName(this MessageHeaders headers)
        {
            return headers.GetString(MessageHeaderKeys.Method);
        }

        public static void SetBearerToken(this MessageHeaders headers, string bearerToken)
        {
            headers.SetString(MessageHeaderKeys.BearerToken, bearerToken);
        }

        public static string GetBearerToken(this MessageHeaders headers)
        {
            return headers.GetString(MessageHeaderKeys.BearerToken);
        }

        public static bool TryGetBearerToken(this MessageHeaders headers, out string bearerToken)
        {
            return headers.TryGetString(MessageHeaderKeys.BearerToken, out bearerToken);
        }

        public static void SetFailReason(this MessageHeaders headers, string failReason)
        {
            headers.SetString(MessageHeaderKeys.FailReason, failReason);
        }

        public static string GetFailReason(this MessageHeaders headers)
        {
            return headers.GetString(MessageHeaderKeys.FailReason);
        }

        public static void SetFailMessage(this MessageHeaders headers, string failMessage)
        {
            headers.SetString(MessageHeaderKeys.FailMessage, failMessage);
        }

        public static string GetFailMessage(this MessageHeaders headers)
        {
            return headers.GetString(MessageHeaderKeys.FailMessage);
        }

        public static void SetExceptionType(this MessageHeaders headers, string exceptionType)
        {
            headers.SetString(MessageHeaderKeys.ExceptionType, exceptionType);
        }

        public static string GetExceptionType(this MessageHeaders headers)
        {
            return headers.GetString(MessageHeaderKeys.ExceptionType);
        }

        /// <summary>
        /// The code is stored as a JSON number and read back with ToInt32; GetHttpStatusCode gives
        /// null if the header is absent or null.
        /// </summary>
        public static void SetHttpStatusCode(this MessageHeaders headers, int httpStatusCode)
        {
            headers[MessageHeaderKeys.HttpStatusCode] = new JsonNumber(httpStatusCode);
        }

        public static int? GetHttpStatusCode(this MessageHeaders headers)
        {
            return headers.TryGetValue(MessageHeaderKeys.HttpStatusCode, out var value)
                ? value?.ToInt32()
                : null;
        }
    }
}
