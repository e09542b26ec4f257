/*
 * UnauthenticatedException variant that passes a fixed message about too many failed login
 * attempts to its base.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class TooManyFailedLoginAttemptsException : UnauthenticatedException
    {
        public TooManyFailedLoginAttemptsException() :
            base("The user failed the login too many times")
        {
        }
    }
}
