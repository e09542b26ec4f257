/*
 * Collects tenant, username and password for one fixed session endpoint and authenticator, then
 * logs in with them as basic authentication data. The constructor prefills the three fields from
 * the login data and falls back to empty strings. It locks tenant or username only when the login
 * data is immutable and carries that value. The login command goes through the base class's
 * exclusive runner, so a second tap while a login runs is dropped. The login itself runs under the
 * fragment controller's progress handling.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Authentication.Basic;
using DorvaLin.CrossApp.Core.Session.Endpoint;

namespace DorvaLin.CrossApp.Core.Login.Fragments
{
    /// <summary>
    /// Asks for tenant, username and password for a server with basic authentication. Values the
    /// login data brings are filled in; immutable ones cannot be edited.
    /// </summary>
    public class LoginCredentialsFragmentViewModel : LoginFragmentViewModel
    {
        /// <summary>
        /// Both are set once in the constructor, and every login attempt from this fragment goes to
        /// this endpoint with this authenticator.
        /// </summary>
        private readonly ISessionEndpoint _sessionEndpoint;
        private readonly ISessionAuthenticator _sessionAuthenticator;

        /// <summary>
        /// Bound to the inputs. After construction they start as strings, never null, but the
        /// setters accept whatever the view writes, null included.
        /// </summary>
        private string _tenant;
        private string _username;
        private string _password;

        public override string Title => Strings.IntroductionPageEnterLoginDataCaption;

        /// <summary>
        /// Read from the endpoint on each access, so there is no copy here to keep in step.
        /// </summary>
        public string Server => _sessionEndpoint.OriginalAddress;

        public string TenantInputLabel { get; }
        public string UsernameInputLabel => Strings.LoginScreenUserNameLabel;
        public string PasswordInputLabel => Strings.LoginScreenPasswordLabel;
        public string ShowPasswordLabel => Strings.PasswordToggleVisibilityCheckboxLabel;

        public bool TenantEditable { get; }
        public bool UsernameEditable { get; }

        public string Tenant
        {
            get => _tenant;
            set
            {
                _tenant = value;
                OnPropertyChanged(nameof(Tenant));
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public LabeledCommand LoginCommand { get; }

        public LoginCredentialsFragmentViewModel(
            ILoginFragmentController loginFragmentController,
            ISessionEndpoint sessionEndpoint,
            ISessionAuthenticator sessionAuthenticator,
            LoginData loginData,
            IAppSpecificStrings appSpecificStrings)
            : base(loginFragmentController)
        {
            _sessionEndpoint = sessionEndpoint;
            _sessionAuthenticator = sessionAuthenticator;

            TenantInputLabel = appSpecificStrings.DatabaseTenantLabel;

            // A null login data, or a value it does not carry, gives an empty field. For example,
            // login data with only a username shows an empty tenant and password.
            _tenant = loginData?.Tenant ?? string.Empty;
            _username = loginData?.Username ?? string.Empty;
            _password = loginData?.Password ?? string.Empty;

            // Editable unless all three hold: there is login data, it is immutable, and it carries
            // a tenant. Immutable data without a tenant still leaves the tenant field editable,
            // since it brings no value to keep.
            TenantEditable = !(loginData != null && loginData.Immutable && loginData.ContainsTenant);
            UsernameEditable = !(loginData != null && loginData.Immutable && loginData.ContainsUsername);

            // The async command calls ExecuteExclusiveAsync, so while one login runs, further
            // executions return at once instead of starting a parallel attempt.
            LoginCommand = new LabeledCommand(Strings.UpgradeAuthenticationPageLoginButtonLabel, new AsyncCommand(() => ExecuteExclusiveAsync(LoginWithCredentialsAsync)));
        }

        private async Task LoginWithCredentialsAsync()
        {
            // The three values are captured before the progress action starts, so edits made while
            // it runs don't change this attempt.
            var authenticationData = new BasicSessionAuthenticationData(Tenant, Username, Password);

            await ExecuteWithProgressAsync(async cancellationToken =>
            {
                await LoginAsync(_sessionEndpoint, _sessionAuthenticator, authenticationData, cancellationToken);
            }, LoginErrorResolution.NoAction);
        }
    }
}
