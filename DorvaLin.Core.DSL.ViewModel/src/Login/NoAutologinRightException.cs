/*
 * Exception thrown when a user lacks the right to log in automatically. It has a fixed message and
 * passes null as the second base argument.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login
{
    using RuntimeException;

    public class NoAutologinRightException : ApplicationRuntimeException
    {
        public NoAutologinRightException()
            : base("The user does not have rights for autologin.", null)
        {
        }
    }
}
