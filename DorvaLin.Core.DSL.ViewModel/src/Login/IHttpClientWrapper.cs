/*
 * Abstracts sending one HttpRequestMessage and receiving its HttpResponseMessage;
 * IFollowRedirectionMethod sends through it.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public interface IHttpClientWrapper
    {
        Task<System.Net.Http.HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request);
    }
}
