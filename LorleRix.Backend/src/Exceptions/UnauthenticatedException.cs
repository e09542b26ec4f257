/*
 * Signals an HTTP 401 reply; subclasses can add text to the message.
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class UnauthenticatedException : BackendHttpException
    {
        public UnauthenticatedException() : base(HttpStatusCode.Unauthorized)
        {
        }

        /// <summary>
        /// Protected, so only subclasses can put extra text after the 401 message.
        /// </summary>
        protected UnauthenticatedException(string message) : base(HttpStatusCode.Unauthorized, message)
        {
        }
    }
}
