/*
 * Backend error with a fixed message saying the supplied e-tag was incorrect.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class IncorrectETagException : BackendException
    {
        public IncorrectETagException() : base("The e-tag was incorrect")
        {
        }
    }
}
