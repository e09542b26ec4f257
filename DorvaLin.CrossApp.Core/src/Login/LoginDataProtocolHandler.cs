/*
 * Turns a "login" protocol activation's parameters into a login preset and registers it, without
 * needing a session. Only serverAddress is required. Tenant, username and password are copied when
 * present, and the two flags are set only when their value equals "true" ignoring case. The work
 * is synchronous and an already completed task is returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation;

namespace DorvaLin.CrossApp.Core.Login
{
    /// <summary>
    /// Handles protocol activation login request
    /// </summary>
    [ProtocolHandler("login", RequiresSession = false)]
    public class LoginDataProtocolHandler : IProtocolHandler
    {
        private const string SERVER_ADDRESS_PARAMETER_KEY = "serverAddress";
        private const string TENANT_PARAMETER_KEY = "tenant";
        private const string USERNAME_PARAMETER_KEY = "username";
        private const string PASSWORD_PARAMETER_KEY = "password";
        private const string SKIP_SECURITY_PARAMETER_KEY = "skipSecurity";
        private const string TEMPORARY = "temporary";

        private readonly ILoginPresetService _loginPresetService;

        /// <summary>
        /// Contructor setting the loginService to save a given preset in
        /// </summary>
        /// <param name="loginPresetService">The loginPresetService to save the preset in</param>
        public LoginDataProtocolHandler(ILoginPresetService loginPresetService)
        {
            _loginPresetService = loginPresetService;
        }

        /// <inheritdoc />
        public Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
        {
            // Without serverAddress nothing is registered and the call still completes normally,
            // even if other parameters are present.
            if (!parameters.TryGetValue(SERVER_ADDRESS_PARAMETER_KEY, out string serverAddress))
            {
                // No Serveraddress is given, a xMD could not be determined, skipping login.
                return Task.CompletedTask;
            }
            var builder = new LoginData.Builder(serverAddress);
            if (parameters.TryGetValue(TENANT_PARAMETER_KEY, out string tenant))
            {
                builder.WithTenant(tenant);
            }
            if (parameters.TryGetValue(USERNAME_PARAMETER_KEY, out string username))
            {
                builder.WithUsername(username);
            }
            if (parameters.TryGetValue(PASSWORD_PARAMETER_KEY, out string password))
            {
                builder.WithPassword(password);
            }
            // Any other value, such as "1" or "yes", leaves security in place. Because case is
            // ignored, "TRUE" and "True" count.
            if (parameters.TryGetValue(SKIP_SECURITY_PARAMETER_KEY, out string skipSecurityString)
                        && skipSecurityString.Equals("true", System.StringComparison.OrdinalIgnoreCase))
            {
                builder.SkipLoginSecurity();
            }

            // The same rule as skipSecurity applies: only "true" in any case marks the preset as
            // temporary.
            if (parameters.TryGetValue(TEMPORARY, out string temporaryString)
                && temporaryString.Equals("true", System.StringComparison.OrdinalIgnoreCase))
            {
                builder.MakeTemporary();
            }

            // Build runs after every optional setter, so the preset carries all parameters given.
            // It is registered under the Activation source.
            _loginPresetService.RegisterPreset(LoginPresetSource.Activation, builder.Build(), true);
            return Task.CompletedTask;
        }
    }
}
