using System;

namespace DorvaLin.CrossApp.Core.Login
{
    /// <summary>
    /// A failed login with the message shown to the user and whether sending logs is offered.
    /// </summary>
    public class LoginException : Exception
    {
        public string DisplayMessage { get; set; }

        public bool AllowReport { get; set; }

        public LoginException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
