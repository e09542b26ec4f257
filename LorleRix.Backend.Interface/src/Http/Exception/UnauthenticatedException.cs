/*
 * Reports a user who is not correctly logged in.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class UnauthenticatedException : BackendException
    {
        public UnauthenticatedException() : base("The user is not logged in correctly.", null)
        {
        }

        /// <summary>
        /// Protected, so only derived types can replace the default message.
        /// </summary>
        protected UnauthenticatedException(string message) : base(message, null)
        {
        }
    }
}
