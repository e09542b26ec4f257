using System;

namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// Thrown by the session repository when no session is stored, so the app starts a login.
    /// </summary>
    public class NoAppSessionException : Exception
    {
        public NoAppSessionException(string message)
            : base(message)
        {
        }
    }
}
