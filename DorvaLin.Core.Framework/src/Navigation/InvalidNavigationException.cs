using System;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// Raised when a navigation cannot be built, for example when no form can be reached for an
    /// intent.
    /// </summary>
    public class InvalidNavigationException : Exception
    {
        public InvalidNavigationException(string message) : base(message)
        {
        }
    }
}
