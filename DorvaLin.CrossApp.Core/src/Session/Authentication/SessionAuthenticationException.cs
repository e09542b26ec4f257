/*
 * Authentication failure with the fixed message "Authentication failed.", optionally wrapping the
 * exception that caused it.
 */
using System;

namespace DorvaLin.CrossApp.Core.Session.Authentication
{
    public class SessionAuthenticationException: Exception
    {
        public SessionAuthenticationException(): base("Authentication failed.")
        {
        }

        public SessionAuthenticationException(Exception innerException) : base("Authentication failed.", innerException)
        {
        }
    }
}
