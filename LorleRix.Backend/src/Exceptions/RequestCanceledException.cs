/*
 * Wraps the cause of a canceled request under the fixed message "The request was canceled."
 */
using System;

namespace LorleRix.Backend.Exceptions
{
    public class RequestCanceledException : BackendException
    {
        public RequestCanceledException(Exception innerException)
            : base("The request was canceled.", innerException)
        {
        }
    }
}
