/*
 * Backend timeout with the same message whether or not a cause is given; its simple name matches
 * System.TimeoutException.
 */
using System;

namespace LorleRix.Backend.Exceptions
{
    public class TimeoutException : BackendException
    {
        public TimeoutException() : base("Request timed out.")
        {
        }

        public TimeoutException(Exception innerException)
            : base("Request timed out.", innerException)
        {
        }
    }
}
