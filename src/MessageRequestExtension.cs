/*
 * Builds MessageResponse objects from a request, either as success content or as failures. A
 * failure is marked by the FailReason and FailMessage headers, which IsFailure reads. The error,
 * HTTP-error and exception variants all build on ResponseWithFailure. Each then adds headers or
 * replaces the content with a more specific JSON body.
 */
using System;
using WELTERIA.Core.Net;
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core
{
    public static class MessageRequestExtension
    {
        public static MessageResponse ResponseWith(this MessageRequest request, IJsonValue jsonValue)
        {
            return new MessageResponse
                   {
                       Content = jsonValue
                   };
        }

        public static MessageResponse ResponseWith(this MessageRequest request, string stringContent)
        {
            return new MessageResponse
                   {
                       Content = new JsonString(stringContent)
                   };
        }

        /// <summary>
        /// Sets only headers and leaves Content null. Because SetString removes a key on null, a
        /// null failReason leaves no FailReason header, and IsFailure then reports false.
        /// </summary>
        public static MessageResponse ResponseWithFailure(this MessageRequest request, string failReason, string failMessage)
        {
            var response = new MessageResponse();
            response.Headers.SetFailReason(failReason);
            response.Headers.SetFailMessage(failMessage);
            return response;
        }

        /// <summary>
        /// Content becomes an object with FailMessage and FailDetails properties.
        /// </summary>
        public static MessageResponse ResponseWithFailure(this MessageRequest request, string failReason, string failMessage, string failDetails)
        {
            var response = request.ResponseWithFailure(failReason, failMessage);
            response.Content = new
                               {
                                   FailMessage = failMessage,
                                   FailDetails = failDetails
                               }.ToJsonValue();
            return response;
        }

        public static MessageResponse ResponseWithError(this MessageRequest request, string error)
        {
            return request.ResponseWithError(error, null);
        }

        /// <summary>
        /// The error text is used as FailMessage with reason Error, and the FailMessage/FailDetails
        /// body is then replaced. For example, ("Timeout", null) gives a response whose content is
        /// built from Error "Timeout" and a null ErrorDetails.
        /// </summary>
        public static MessageResponse ResponseWithError(this MessageRequest request, string error, string errorDetails)
        {
            var response = request.ResponseWithFailure(MessageResponseFailReasons.Error, error, errorDetails);
            response.Content = new
                               {
                                   Error = error,
                                   ErrorDetails = errorDetails
                               }.ToJsonValue();
            return response;
        }

        /// <summary>
        /// Sets reason HttpError, the exception's full type name and its numeric status code as
        /// headers.
        /// </summary>
        public static MessageResponse ResponseWith(this MessageRequest request, HttpErrorStatusCodeException httpError, string errorMessage)
        {
            var response = request.ResponseWithFailure(MessageResponseFailReasons.HttpError, errorMessage);
            response.Headers.SetExceptionType(httpError.GetType().FullName);
            response.Headers.SetHttpStatusCode((int)httpError.StatusCode);

            // Details may actually not be a json value, hence just put it in raw as string
            try
            {
                response.Content = httpError.Details.DeserializeToJsonValue();
            }
            catch
            {
                response.Content = new JsonString(httpError.Details);
            }

            return response;
        }

        /// <summary>
        /// The type tests check the runtime object, so an exception passed in as a general type
        /// still takes a failure branch. The HTTP error test comes first, so such an object gets
        /// the status code headers and not the generic exception response.
        /// </summary>
        public static MessageResponse ResponseWith<TResponse>(this MessageRequest request, TResponse responseObject)
        {
            if (responseObject is HttpErrorStatusCodeException httpError)
            {
                return request.ResponseWith(httpError, httpError.Message);
            }

            if (responseObject is Exception e)
            {
                var response = request.ResponseWithFailure(MessageResponseFailReasons.Exception, e.Message);
                response.Headers.SetExceptionType(e.GetType().FullName);
                response.Content = e.ToJsonValue();
                return response;
            }

            return new MessageResponse
                   {
                       Content = responseObject.ToJsonValue()
                   };
        }
    }
}
