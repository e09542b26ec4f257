/*
 * Lets the user type a server host, an optional port and an SSL flag, builds an http or https
 * address from them and starts a login with login data for that address. The fields are prefilled
 * by parsing the last login's server address. When it doesn't parse as an absolute URI, the raw
 * text goes into the server field instead. Tenant and username from the last login are passed on
 * only when the newly built address equals the stored one, ignoring case. The continue command
 * runs exclusively through the base class, so repeated taps during a login are dropped.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.CrossApp.Core.Login.Fragments
{
    /// <summary>
    /// Asks for a server (host, port and whether SSL is used), prefilled from the last login, and
    /// continues the login with the address built from them.
    /// </summary>
    public class LoginCustomServerFragmentViewModel : LoginFragmentViewModel
    {
        /// <summary>
        /// May be null. Kept so the built address can be compared with the last one when the user
        /// continues.
        /// </summary>
        private readonly LoginData _lastLoginData;

        private string _server;
        private string _port;
        /// <summary>
        /// True by default, so without a parsable last address the form proposes https.
        /// </summary>
        private bool _ssl = true;

        public override string Title => Strings.LoginFragmentTypeSelectionLogonData;

        public string ServerInputLabel => Strings.LoginScreenServerLabel;
        public string PortInputLabel => Strings.LoginScreenPortLabel;
        public string SslInputLabel => "SSL";

        public string Server
        {
            get => _server;
            set
            {
                _server = value;
                OnPropertyChanged(nameof(Server));
            }
        }

        public string Port
        {
            get => _port;
            set
            {
                _port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        public bool Ssl
        {
            get => _ssl;
            set
            {
                _ssl = value;
                OnPropertyChanged(nameof(Ssl));
            }
        }

        public LabeledCommand ContinueLoginCommand { get; }

        public LoginCustomServerFragmentViewModel(ILoginFragmentController loginFragmentController, LoginData lastLoginData)
            : base(loginFragmentController)
        {
            _lastLoginData = lastLoginData;

            // The last session's address is stored as scheme, host and port.
            if (lastLoginData != null && Uri.TryCreate(lastLoginData.ServerAddress, UriKind.Absolute, out var lastServer))
            {
                _server = lastServer.Host;
                _ssl = lastServer.Scheme == Uri.UriSchemeHttps;
                _port = lastServer.IsDefaultPort ? string.Empty : lastServer.Port.ToString();
            }
            else
            {
                // Text that isn't an absolute URI, such as a host without a scheme, is shown as
                // stored; the port stays empty and SSL keeps its default of true.
                _server = lastLoginData?.ServerAddress ?? string.Empty;
                _port = string.Empty;
            }

            ContinueLoginCommand = new LabeledCommand(Strings.LoginFragmentQrCodeContinueButton, new AsyncCommand(() => ExecuteExclusiveAsync(ContinueLoginAsync)));
        }

        private async Task ContinueLoginAsync()
        {
            var server = (Server ?? string.Empty).Trim();
            var port = (Port ?? string.Empty).Trim();
            var serverAddress = (Ssl ? "https://" : "http://") + server + (string.IsNullOrEmpty(port) ? string.Empty : ":" + port);

            var loginDataBuilder = new LoginData.Builder(serverAddress);
            // Tenant and username of the last login are kept when it was on the same server.
            if (_lastLoginData != null && string.Equals(_lastLoginData.ServerAddress, serverAddress, StringComparison.OrdinalIgnoreCase))
            {
                loginDataBuilder.WithTenant(_lastLoginData.Tenant).WithUsername(_lastLoginData.Username);
            }

            await ExecuteWithProgressAsync(async cancellationToken =>
            {
                // Build copies the builder's values, so the login data handed on is fixed at this
                // point.
                await LoginAsync(loginDataBuilder.Build(), cancellationToken);
            }, LoginErrorResolution.NoAction);
        }
    }
}
