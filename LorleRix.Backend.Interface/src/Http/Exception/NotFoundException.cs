/*
 * Reports that a requested object was not found; the parameterless form chains to the other with a
 * default message and no cause.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class NotFoundException : BackendException
    {
        public NotFoundException() : this("The requested object was not found", null) { }
        public NotFoundException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
