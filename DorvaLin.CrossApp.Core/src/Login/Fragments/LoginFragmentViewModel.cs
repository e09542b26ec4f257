using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;

namespace DorvaLin.CrossApp.Core.Login.Fragments
{
    /// <summary>
    /// Base of the login page's fragments: hands navigation, progress and the login itself to the
    /// fragment controller (the login page), and runs one exclusive action of the fragment at a
    /// time.
    /// </summary>
    public abstract class LoginFragmentViewModel : BaseViewModel
    {
        private readonly ILoginFragmentController _loginFragmentController;
        private int _exclusiveActionRunning;

        public virtual string Title => string.Empty;

        /// <summary>
        /// True where the fragment must not be left by the platform's back navigation.
        /// </summary>
        public virtual bool SuppressBackNavigation => false;

        public LabeledCommand BackCommand { get; }

        protected LoginFragmentViewModel(ILoginFragmentController loginFragmentController)
        {
            _loginFragmentController = loginFragmentController;
            BackCommand = new LabeledCommand(Strings.LoginBackToIntrodoctionPageCaption, new SimpleCommand(Back));
        }

        public virtual Task InitializeAsync(CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the action unless another exclusive action of this fragment is still running, in
        /// which case the call is dropped.
        /// </summary>
        protected async Task ExecuteExclusiveAsync(Func<Task> action)
        {
            if (Interlocked.CompareExchange(ref _exclusiveActionRunning, 1, 0) != 0)
            {
                return;
            }

            try
            {
                await action();
            }
            finally
            {
                Interlocked.Exchange(ref _exclusiveActionRunning, 0);
            }
        }

        protected Task NavigateAsync(Func<ILoginFragmentController, LoginFragmentViewModel> createNextFragment)
        {
            return _loginFragmentController.NavigateAsync(createNextFragment(_loginFragmentController));
        }

        protected Task ExecuteWithProgressAsync(Func<CancellationToken, Task> action, LoginErrorResolution errorResolution)
        {
            return _loginFragmentController.ExecuteWithProgressAsync(action, errorResolution);
        }

        protected Task LoginAsync(LoginPreset loginPreset, CancellationToken cancellationToken)
        {
            return _loginFragmentController.LoginAsync(loginPreset, cancellationToken);
        }

        protected Task LoginAsync(LoginData loginData, CancellationToken cancellationToken)
        {
            return _loginFragmentController.LoginAsync(loginData, cancellationToken);
        }

        protected Task LoginAsync(ISessionEndpoint endpoint, ISessionAuthenticator authenticator, ISessionAuthenticationData authenticationData, CancellationToken cancellationToken)
        {
            return _loginFragmentController.LoginAsync(endpoint, authenticator, authenticationData, cancellationToken);
        }

        protected void Back()
        {
            _loginFragmentController.Back();
        }
    }
}
