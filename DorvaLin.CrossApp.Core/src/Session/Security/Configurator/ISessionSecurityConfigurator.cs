/*
 * Declares the contract for choosing a session's security: one method lists the security types
 * that can be offered, and another turns a chosen type into an ISessionSecurity. Each step has two
 * overloads. One works from an endpoint plus authentication, and the other from a session owner
 * plus a server password verifier.
 */
namespace DorvaLin.CrossApp.Core.Session.Security.Configurator
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using DorvaLin.Core.Base.Session;
    using DorvaLin.CrossApp.Core.Session.Authentication;
    using DorvaLin.CrossApp.Core.Session.Endpoint;
    using DorvaLin.CrossApp.Core.Session.Security;

    public interface ISessionSecurityConfigurator
    {
        Task<IReadOnlyCollection<SessionSecurityType>> GetAvailableTypesAsync
        (
            ISessionEndpoint endpoint,
            ISessionAuthentication authentication,
            CancellationToken cancellationToken = default(CancellationToken)
        );

        Task<IReadOnlyCollection<SessionSecurityType>> GetAvailableTypesAsync
        (
            ISessionOwner sessionOwner,
            ISessionServerPasswordVerifier serverPasswordVerifier,
            CancellationToken cancellationToken = default(CancellationToken)
        );

        /// <summary>
        /// Unlike the GetAvailableTypesAsync overloads, neither ConfigureAsync overload accepts a
        /// cancellation token, so a configuration call cannot be cancelled through this interface.
        /// </summary>
        Task<ISessionSecurity> ConfigureAsync(
            SessionSecurityType securityType,
            ISessionAuthentication sessionAuthentication);

        Task<ISessionSecurity> ConfigureAsync(
            SessionSecurityType securityType,
            ISessionServerPasswordVerifier serverPasswordVerifier);
    }
}
