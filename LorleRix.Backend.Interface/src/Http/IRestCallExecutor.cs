using System.Threading;
using System.Threading.Tasks;
using VelreRa.Http;
using VelreRa.Rest;

namespace LorleRix.Backend.Interface.Http
{
    /// <summary>
    /// Sends a rest call to the server of one login and reads the answer into the call's response.
    /// </summary>
    public interface IRestCallExecutor
    {
        ILoginData LoginData { get; }

        Task<TRestResponse> ExecuteAsync<TRestResponse>(RestCallBase<TRestResponse> restCall, CancellationToken? cancellationToken = default(CancellationToken?));
    }
}
