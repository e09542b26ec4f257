/*
 * A 401 whose message ends ": Entered wrong credentials too many times."
 */
namespace LorleRix.Backend.Exceptions
{
    public class TooManyFailedLoginAttemptsException : UnauthenticatedException
    {
        public TooManyFailedLoginAttemptsException() : base("Entered wrong credentials too many times.")
        {
        }
    }
}
