/*
 * Signals a server-side failure, with either a caller's message or fixed default text, optionally
 * wrapping the exception that caused it.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class InternalServerErrorException : BackendException
    {
        /// <summary>
        /// Only code in the same assembly can assign this, and none of these constructors sets it.
        /// </summary>
        public string ExceptionCode { get; internal set; }

        public InternalServerErrorException(string message) : base(message, null)
        {
        }

        public InternalServerErrorException(System.Exception innerException) : base("An internal server exception occured", innerException)
        {
        }

        public InternalServerErrorException() : base("An internal server exception occured", null)
        {
        }
    }
}
