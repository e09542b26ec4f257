/*
 * Runs the login step where the user chooses how the session will be secured. InitializeAsync asks
 * the security configurator which security types the endpoint and authentication allow. It then
 * builds one labeled command for each offered type among biometrics, PIN and server password, plus
 * a separate no-security command. Each command runs through the base class's ExecuteExclusiveAsync
 * and asks the configurator to set up its type. A non-null result is passed, with the endpoint and
 * authentication given to the constructor, to the login controller to finish login.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.CrossApp.Core.Session.Security.Configurator;

namespace DorvaLin.CrossApp.Core.Login.Fragments
{
    public class LoginSecurityFragmentViewModel : LoginFragmentViewModel
    {
        private readonly ILoginFragmentController _loginFragmentController;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        private readonly ISessionEndpoint _endpoint;
        private readonly ISessionAuthentication _authentication;
        private readonly ISessionSecurityConfigurator _sessionSecurityConfigurator;

        /// <summary>
        /// Backing fields for the bound properties; they stay at their defaults until
        /// InitializeAsync's main-thread callback assigns them.
        /// </summary>
        private IReadOnlyList<LabeledAsyncCommand> _commands;
        private LabeledAsyncCommand _noSecurityCommand;
        private bool _noSecuritySupported;

        public override string Title => Strings.LoginFragmentSecurityTitle;

        public override bool SuppressBackNavigation => true;

        public string HintLabel { get; } = Strings.LoginFragmentSecurityHintText;
        public string RequestLabel { get; } = Strings.LoginFragmentSecurityRequestText;

        /// <summary>
        /// Assigned only in InitializeAsync, as a fully built array; the setter raises a change
        /// notification so a bound list refreshes.
        /// </summary>
        public IReadOnlyList<LabeledAsyncCommand> Commands
        {
            get => _commands;
            private set
            {
                _commands = value;
                OnPropertyChanged(nameof(Commands));
            }
        }

        public LabeledAsyncCommand NoSecurityCommand
        {
            get => _noSecurityCommand;
            set
            {
                _noSecurityCommand = value;
                OnPropertyChanged(nameof(NoSecurityCommand));
            }
        }

        public bool NoSecuritySupported
        {
            get => _noSecuritySupported;
            set
            {
                _noSecuritySupported = value;
                OnPropertyChanged(nameof(NoSecuritySupported));
            }
        }

        public LoginSecurityFragmentViewModel(
            ILoginFragmentController loginFragmentController,
            IMainThreadDispatcher mainThreadDispatcher,
            ISessionEndpoint endpoint,
            ISessionAuthentication authentication,
            ISessionSecurityConfigurator sessionSecurityConfigurator
        )
           : base(loginFragmentController)
        {
            _loginFragmentController = loginFragmentController;
            _mainThreadDispatcher = mainThreadDispatcher;

            _endpoint = endpoint;
            _authentication = authentication;
            _sessionSecurityConfigurator = sessionSecurityConfigurator;
        }

        public override async Task InitializeAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            await base.InitializeAsync(cancellationToken);

            // The returned set drives both the command list and the no-security option below; no
            // cancellation check follows this await.
            var authenticationTypes = await _sessionSecurityConfigurator.GetAvailableTypesAsync(_endpoint, _authentication, cancellationToken);

            // Property assignments are marshalled to the main thread because each raises a change
            // notification that bound views may handle.
            _mainThreadDispatcher.Invoke(() =>
            {
                // ToArray runs the lazy iterator once, so every property read sees the same
                // command instances. For example, types {None, Pin} give a one-element array
                // holding the PIN command, and None is handled just below.
                Commands = CreateSecurityConfigCommands(authenticationTypes).ToArray();

                var supportNoSecurity = authenticationTypes.Contains(SessionSecurityType.None);
                if (supportNoSecurity)
                {
                    NoSecurityCommand = new LabeledAsyncCommand(Strings.SessionSecurityConfigureNoSecurity, new AsyncCommand(() => ExecuteExclusiveAsync(ConfigureNoSecurityAsync)));
                }

                NoSecuritySupported = supportNoSecurity;
            });
        }

        /// <summary>
        /// Yields commands in a fixed order, biometrics then PIN then password, whatever the input
        /// order. None is never yielded here, and an empty input yields no commands.
        /// </summary>
        private IEnumerable<LabeledAsyncCommand> CreateSecurityConfigCommands(IReadOnlyCollection<SessionSecurityType> authenticationTypes)
        {
            if (authenticationTypes.Contains(SessionSecurityType.Biometrics))
            {
                yield return new LabeledAsyncCommand(
                    Strings.SessionSecurityConfigureBiometrics,
                    new AsyncCommand(() => ExecuteExclusiveAsync(UseBiometricLogin)));
            }

            if (authenticationTypes.Contains(SessionSecurityType.Pin))
            {
                yield return new LabeledAsyncCommand(
                    Strings.SessionSecurityConfigurePin,
                    new AsyncCommand(() => ExecuteExclusiveAsync(SetPin)));
            }

            if (authenticationTypes.Contains(SessionSecurityType.ServerPassword))
            {
                yield return new LabeledAsyncCommand(
                    Strings.SessionSecurityConfigurePassword,
                    new AsyncCommand(() => ExecuteExclusiveAsync(AlwaysUsePassword)));
            }
        }

        /// <summary>
        /// No cancellation token is passed to ConfigureAsync. A null result leaves the user on this
        /// fragment, where another command can be chosen.
        /// </summary>
        private async Task SetPin()
        {
            var securityState = await _sessionSecurityConfigurator.ConfigureAsync(SessionSecurityType.Pin, _authentication);
            if (securityState != null)
            {
                FinishLogin(securityState);
            }
        }

        /// <summary>
        /// Same flow as SetPin, but for biometrics; FinishLogin runs only when the configurator
        /// returns a security object.
        /// </summary>
        private async Task UseBiometricLogin()
        {
            var securityState = await _sessionSecurityConfigurator.ConfigureAsync(SessionSecurityType.Biometrics, _authentication);
            if (securityState != null)
            {
                FinishLogin(securityState);
            }
        }

        /// <summary>
        /// Same flow for server-password security; a null result again leaves login unfinished.
        /// </summary>
        private async Task AlwaysUsePassword()
        {
            var securityState = await _sessionSecurityConfigurator.ConfigureAsync(SessionSecurityType.ServerPassword, _authentication);
            if (securityState != null)
            {
                FinishLogin(securityState);
            }
        }

        private async Task ConfigureNoSecurityAsync()
        {
            var securityState = await _sessionSecurityConfigurator.ConfigureAsync(SessionSecurityType.None, _authentication);
            if (securityState != null)
            {
                FinishLogin(securityState);
            }
        }

        /// <summary>
        /// The single exit of this step: the endpoint and authentication captured at construction
        /// are passed on with the chosen security.
        /// </summary>
        private void FinishLogin(ISessionSecurity security)
        {
            _loginFragmentController.Finish(_endpoint, _authentication, security);
        }
    }
}
