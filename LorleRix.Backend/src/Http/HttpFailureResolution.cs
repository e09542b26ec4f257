/*
 * Lists the two outcomes a failure callback can return, either giving up or retrying.
 */
namespace LorleRix.Backend.Http
{
    public enum HttpFailureResolution
    {
        Fail,
        Retry
    }
}
