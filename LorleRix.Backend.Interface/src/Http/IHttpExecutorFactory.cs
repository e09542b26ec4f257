/*
 * Builds an IHttpExecutor from the given login data.
 */
using VelreRa.Http;

namespace LorleRix.Backend.Interface.Http
{
    public interface IHttpExecutorFactory
    {
        IHttpExecutor Create(ILoginData loginData);
    }
}
