using System;

namespace LorleRix.Backend.Rest
{
    /// <summary>
    /// Raised when the body of a REST answer cannot be read as the expected JSON.
    /// </summary>
    public class MalformedResponseException : Exception
    {
        public MalformedResponseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
