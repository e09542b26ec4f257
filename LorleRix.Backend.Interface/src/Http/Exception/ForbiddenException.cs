/*
 * Backend error with a fixed message saying the user lacks the required permissions.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class ForbiddenException : BackendException
    {
        public ForbiddenException() : base("The user does not have the requiered Permissions")
        {
        }
    }
}
