/*
 * Carries no data; its object identity alone marks one registered handler.
 */
namespace VelreRa.Util.Event
{
    public class AsyncEventToken
    {
    }
}
