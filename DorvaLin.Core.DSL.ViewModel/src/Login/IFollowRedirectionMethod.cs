/*
 * Follows HTTP redirections from a start URI through a client wrapper and returns the resulting
 * URI.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public interface IFollowRedirectionMethod
    {
        Task<System.Uri> FollowRedirections(IHttpClientWrapper client, System.Uri startUri);
    }
}
