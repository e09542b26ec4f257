/*
 * Builds an IRestCallExecutor from the given login data.
 */
using VelreRa.Http;
using VelreRa.Rest;

namespace LorleRix.Backend.Interface.Http
{
    public interface IRestCallExecutorFactory
    {
        IRestCallExecutor Create(ILoginData loginData);
    }
}
