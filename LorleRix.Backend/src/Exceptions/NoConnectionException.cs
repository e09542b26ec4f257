/*
 * Wraps the cause under a fixed message when the device can't reach the server.
 */
using System;

namespace LorleRix.Backend.Exceptions
{
    public class NoConnectionException : BackendException
    {
        public NoConnectionException(Exception innerException)
            : base("The device is not connected to the server.", innerException)
        {
        }
    }
}
