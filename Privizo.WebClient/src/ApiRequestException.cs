/*
 * Exception that carries the HTTP status code of a failed API call. The single-argument
 * constructor uses the status code's enum name as the message.
 */
using System;
using System.Net;

namespace Privizo.WebClient
{
    public class ApiRequestException : Exception
    {
        public HttpStatusCode StatusCode { get; }

        public ApiRequestException(HttpStatusCode statusCode)
            : base(statusCode.ToString())
        {
            this.StatusCode = statusCode;
        }

        public ApiRequestException(string message, HttpStatusCode statusCode) : base(message)
        {
            this.StatusCode = statusCode;
        }
    }
}
