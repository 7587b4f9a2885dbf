/*
 * Holds the message fields of an error body and wraps them in an exception, so a failed call can
 * be thrown with its parsed details attached.
 */
using System;
namespace Ellalia.Mobile.AppXF.Services
{
    public class MyServiceErrorResponse
    {
        public string Message { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionType { get; set; }
    }

    public class NetworkErrorResponseException : Exception
    {
        /// <summary>
        /// Set only by the constructor; it is null if null is passed.
        /// </summary>
        public MyServiceErrorResponse Response { get; }

        public NetworkErrorResponseException(string message, MyServiceErrorResponse response)
            : base(message)
        {
            Response = response;
        }
    }
}
