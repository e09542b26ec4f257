/*
 * Backend error raised with the fixed message "Bad Request" and no inner cause.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class BadRequestException : BackendException
    {
        public BadRequestException() : base("Bad Request")
        {
        }
    }
}
