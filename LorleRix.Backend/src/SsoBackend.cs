/*
 * Single sign-on backend built on RestBackend for the Sso REST API. Clone returns a new instance
 * over the same backend session. LoginAsync sends an SsoLoginRestCall with the given database name
 * and language code and returns the call's string result.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls.Sso;
using LorleRix.Backend.Session;

namespace LorleRix.Backend
{
    public class SsoBackend : RestBackend<ISsoBackend>, ISsoBackend
    {
        protected override RestApi RestApi => RestApi.Sso;

        public SsoBackend(IBackendSession backendSession)
            : base(backendSession)
        {
        }

        protected override ISsoBackend Clone()
        {
            return new SsoBackend(BackendSession);
        }

        public async Task<string> LoginAsync(string databaseName = "", string languageCode = "", CancellationToken cancellationToken = default(CancellationToken))
        {
            var restCall = new SsoLoginRestCall { DatabaseName = databaseName, LanguageCode = languageCode };
            return await ExecuteCallAsync(restCall, cancellationToken: cancellationToken);
        }
    }
}
