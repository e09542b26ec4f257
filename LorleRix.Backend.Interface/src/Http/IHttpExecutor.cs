using System.Threading;
using System.Threading.Tasks;
using VelreRa.Http;

namespace LorleRix.Backend.Interface.Http
{
    /// <summary>
    /// Sends requests to the server of one login.
    /// </summary>
    public interface IHttpExecutor
    {
        ILoginData LoginData { get; }

        Task<HttpResponse> ExecuteAsync(HttpRequest request, CancellationToken? cancellationToken = default(CancellationToken?));
    }
}
