/*
 * Specialises InternalServerErrorException for offline use. Each of its three constructors passes
 * a custom message, a wrapped inner exception or nothing straight to the matching base
 * constructor.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class OfflineInternalServerException : InternalServerErrorException
    {
        public OfflineInternalServerException(string message) : base(message)
        {
        }

        public OfflineInternalServerException(System.Exception innerException) : base(innerException)
        {
        }

        public OfflineInternalServerException()
        {
        }
    }
}
