using VelreRa.Http;

namespace LorleRix.Backend.Rest.Common.Http
{
    /// <summary>
    /// Hands out a fresh TortaVelWebService per call, so callers never share one.
    /// </summary>
    public class TortaVelWebServiceProvider : IWebServiceProvider
    {
        public IWebService CreateDefault()
        {
            return new TortaVelWebService();
        }
    }
}
