/*
 * Holds the shared fingerprint login logic, while platform subclasses supply the biometric prompt,
 * the availability check and the device settings screen. Toggling FingerprintLoginEnabled copies
 * the current session's server and credential details into the stored login information, or wipes
 * them. The password goes to secure storage and the other fields to plain value holders. After a
 * successful prompt, AuthenticateAsync rebuilds a web service and credentials from those stored
 * details. Each prompt gets its own cancellation source, which CancelFingerprintAuthentication
 * cancels.
 */
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Http;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Login;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Service.Fingerprint
{
    public abstract class FingerprintServiceBase : IFingerprintService
    {
        private readonly IWebServiceProvider _webServiceProvider;
        private readonly ISettings _settings;
        private readonly ISession _session;
        private readonly IFingerprintLoginInformation _fingerprintLoginInformation;

        /// <summary>
        /// This is replaced on every AuthenticateAsync call, so only the latest prompt can be
        /// cancelled.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        
        protected FingerprintServiceBase(IWebServiceProvider webServiceProvider, ISettings settings, ISession session, IFingerprintLoginInformation fingerprintLoginInformation)
        {
            _webServiceProvider = webServiceProvider;
            _settings = settings;
            _session = session;
            _fingerprintLoginInformation = fingerprintLoginInformation;

            // Each construction with the setting already on moves the password into secure
            // storage.
            if (FingerprintLoginEnabled)
            {
                _fingerprintLoginInformation.MigratePasswordToSecureStorage();
            }
        }

        /// <summary>
        /// Subclasses run the platform prompt and should observe the token so that cancelling can
        /// end it.
        /// </summary>
        protected abstract Task<FingerprintAuthenticationResult> GetAuthentificationResult(string message, CancellationToken cancellationToken = default(CancellationToken), bool needBlur = false);
        public abstract Task<FingerprintAvailabilityResult> GetAvailabilityAsync();

        public async Task<FingerprintAuthenticationData> AuthenticateAsync(string message, bool needBlur = false)
        {
            // A new source overwrites the previous one without cancelling it.
            _cancellationTokenSource = new CancellationTokenSource();

            var fingerprintAuthenticationData = new FingerprintAuthenticationData();

            var authenticationResult = await GetAuthentificationResult(message, _cancellationTokenSource.Token, needBlur);
            fingerprintAuthenticationData.FingerprintAuthenticationResult = authenticationResult;
            // Any result other than Succeeded returns data whose LoginData stays null.
            if (authenticationResult == FingerprintAuthenticationResult.Succeeded)
            {
                // Host, port and SSL come from the saved fingerprint details, not from the current
                // session.
                var webservice = _webServiceProvider.CreateDefault();
                webservice.Host = _fingerprintLoginInformation.Host.Value;
                webservice.Port = _fingerprintLoginInformation.Port.Value;
                webservice.Ssl = _fingerprintLoginInformation.Ssl.Value;
                var credentials = new Credentials
                {
                    UserName = _fingerprintLoginInformation.UserName.Value,
                    Password = await _fingerprintLoginInformation.GetPasswordFromSecureStorage(),
                    Tenant = _fingerprintLoginInformation.Tenant.Value
                };

                var loginData = new LoginData(webservice, credentials);
                fingerprintAuthenticationData.LoginData = loginData;
            }

            return fingerprintAuthenticationData;
        }

        public bool FingerprintLoginEnabled
        {
            get => _settings.FingerprintLoginEnabled.Value;
            // Saving or clearing runs before the setting is written. Enabling reads
            // _session.LoginData, so if there is no logged-in session it fails before the flag
            // changes.
            set
            {
                if (value)
                {
                    SaveFingerprintLoginData();
                }
                else
                {
                    ClearFingerprintLoginData();
                }
                _settings.FingerprintLoginEnabled.Value = value;
            }
        }

        public bool FingerprintLoginEnabledForUser()
        {
            // With no session or no login data these are null. Credentials and WebService
            // themselves are accessed without a null check.
            var userName = _session?.LoginData?.Credentials.UserName;
            var tenant = _session?.LoginData?.Credentials.Tenant;
            var host = _session?.LoginData?.WebService.Host;

            return HasSavedFingerprintLoginInformation(userName, tenant, host);
        }

        public bool FingerprintLoginEnabledForUser(string userName, string tenant, string host)
        {
            return HasSavedFingerprintLoginInformation(userName, tenant, host);
        }

        private bool HasSavedFingerprintLoginInformation(string userName, string tenant, string host)
        {
            // If any of the stored value holders is missing, the answer is no, whatever is passed
            // in.
            if (_fingerprintLoginInformation?.UserName == null || 
                _fingerprintLoginInformation.Tenant == null || 
                _fingerprintLoginInformation.Host == null)
            {
                return false;
            }

            // Only user name, tenant and host are compared, ignoring case; port and SSL do not
            // take part.
            return _fingerprintLoginInformation.UserName.Value.EqualsIgnoreCase(userName) && 
                   _fingerprintLoginInformation.Tenant.Value.EqualsIgnoreCase(tenant) && 
                   _fingerprintLoginInformation.Host.Value.EqualsIgnoreCase(host);
        }

        /// <summary>
        /// The base never reports a lockout; subclasses override this when the platform needs a
        /// delay.
        /// </summary>
        public virtual bool IsLockedOutWithDelayNeeded()
        {
            return false;
        }

        public abstract Task OpenFingerprintDeviceSettings();

        public void UpdateFingerprintPassword()
        {
            // Needs a logged-in session, and stores its current password over the saved one.
            _fingerprintLoginInformation.SavePasswordToSecureStorage(_session.LoginData.Credentials.Password);
        }

        private void SaveFingerprintLoginData()
        {
            _fingerprintLoginInformation.UserName.Value = _session.LoginData.Credentials.UserName;
            _fingerprintLoginInformation.Host.Value = _session.LoginData.WebService.Host;
            _fingerprintLoginInformation.Port.Value = _session.LoginData.WebService.Port;
            _fingerprintLoginInformation.Tenant.Value = _session.LoginData.Credentials.Tenant;
            _fingerprintLoginInformation.Ssl.Value = _session.LoginData.WebService.Ssl;
            _fingerprintLoginInformation.SavePasswordToSecureStorage(_session.LoginData.Credentials.Password);
        }

        private void ClearFingerprintLoginData()
        {
            // The secure password is deleted first. Then every other field is reset to empty, zero
            // or false, so a later match against any real user fails.
            _fingerprintLoginInformation.DeletePasswordFromSecureStorage();
            _fingerprintLoginInformation.UserName.Value = string.Empty;
            _fingerprintLoginInformation.Host.Value = string.Empty;
            _fingerprintLoginInformation.Port.Value = 0;
            _fingerprintLoginInformation.Tenant.Value = string.Empty;
            _fingerprintLoginInformation.Ssl.Value = false;
        }

        public void CancelFingerprintAuthentication()
        {
            try
            {
                // The source is set to null after cancelling, so a second call does nothing. Any
                // exception from Cancel is ignored.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = null;
            }
            catch (System.Exception)
            {
                // bury exception
            }
        }
    }
}
