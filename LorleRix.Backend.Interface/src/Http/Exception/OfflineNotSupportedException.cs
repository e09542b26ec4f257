/*
 * Rejects an action attempted offline; neither constructor takes an inner exception, so the base
 * always receives null.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class OfflineNotSupportedException : BackendException
    {
        public OfflineNotSupportedException() : base("This action is not supported during offline usage", null) { }

        public OfflineNotSupportedException(string message) : base(message, null) { }
    }
}
