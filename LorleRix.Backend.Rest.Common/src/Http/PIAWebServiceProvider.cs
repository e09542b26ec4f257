/*
 * Factory whose CreateDefault builds a new PIAWebService on every call, never reusing an instance.
 */
using VelreRa.Http;

namespace LorleRix.Backend.Rest.Common.Http
{
    public class PIAWebServiceProvider : IWebServiceProvider
    {
        public IWebService CreateDefault()
        {
            return new PIAWebService();
        }
    }
}
