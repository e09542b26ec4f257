/*
 * Internal HTTP and REST session controller that adds a server password verifier, authentication
 * revocation and an authentication upgrade check.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest;

namespace DorvaLin.CrossApp.Core.Session
{
    internal interface IAppHttpSessionController : IHttpSessionController, IRestSessionController
    {
        ISessionServerPasswordVerifier ServerPasswordVerifier { get; }

        Task RevokeAuthenticationAsync();

        Task CheckAuthUpgradeAsync();
    }
}
