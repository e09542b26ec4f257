/*
 * Handles server redirections for the given login data and returns the dialog result.
 */
using System.Threading.Tasks;
using VelreRa.Http;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public interface IServerRedirectHandler
    {
        Task<RedirectDialogResult> HandleRedirections(LoginData loginData);
    }
}
