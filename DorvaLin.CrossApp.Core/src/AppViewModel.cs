/*
 * Hosts the app's root UI state, switching between a progress indicator, a login page, pages shown
 * on request and a session window. ShowSessionAsync subscribes to the session's logout request,
 * tells the lifecycle service of login and sets up a window from the hosted window manager. It
 * then waits on a TaskCompletionSource that FinishSessionAsync and Close complete. When that wait
 * ends, it detaches the handler, clears the window, resets the hosted manager and runs the
 * lifecycle's logout work only for a Logout reason. Suspend and resume reach the lifecycle service
 * only while IsSessionShown is true.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.CrossApp.Core.Lifecycle;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.CrossApp.Core.Session;

namespace DorvaLin.CrossApp.Core
{
    /// <summary>
    /// The root view model the app's activity binds to: shows progress, the login page, the pages
    /// the session asks for and, while a session runs, its main window. It hosts the window
    /// manager's pages and tells the lifecycle service of login, main window start, background,
    /// foreground and logout.
    /// </summary>
    internal class AppViewModel : BaseViewModel, IInternalAppViewModel
    {
        /// <summary>
        /// Returned by InitializeWindowHost in the constructor; ShowSessionAsync calls Setup on it
        /// for each session and Reset when that session ends.
        /// </summary>
        private readonly IHostedWindowManager _hostedWindowManager;
        private readonly IApplicationLifecycleService _applicationLifecycleService;
        private readonly ICustomizationsService _customizationsService;
        private readonly IWindowManager _windowManager;
        private readonly INavigationDecisionService _navigationDecisionService;

        private IWindow _window;
        private bool _progressVisible;
        private ICrossPage _currentPage;
        /// <summary>
        /// Holds the source of the latest session; it is null before the first session, so
        /// FinishSessionAsync does nothing until then.
        /// </summary>
        private TaskCompletionSource<AppSessionFinishReason> _sessionFinishSource;

        public event EventHandler SessionShown;

        public IWindow Window
        {
            get => _window;
            private set
            {
                _window = value;
                OnPropertyChanged(nameof(Window));
            }
        }

        public bool ProgressVisible
        {
            get => _progressVisible;
            private set
            {
                _progressVisible = value;
                OnPropertyChanged(nameof(ProgressVisible));
            }
        }

        public ICrossImage? Logo => _customizationsService.Logo;

        public ICrossPage CurrentPage
        {
            get => _currentPage;
            private set
            {
                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        public ICommand ResetCurrentPageCommand { get; }

        public IFunction<bool> GoBackCommand { get; }

        public bool IsSessionShown { get; private set; }

        public AppViewModel(IWindowManager windowManager, IApplicationLifecycleService applicationLifecycleService, ICustomizationsService customizationsService, INavigationDecisionService navigationDecisionService)
        {
            _windowManager = windowManager;
            _navigationDecisionService = navigationDecisionService;
            _applicationLifecycleService = applicationLifecycleService;
            _customizationsService = customizationsService;

            // The window manager shows its pages through this view model.
            _hostedWindowManager = windowManager.InitializeWindowHost(this);

            // Logo has no field of its own and reads through the customizations service, so its
            // change is re-raised here for bindings.
            _customizationsService.LogoChanged += (sender, args) => OnPropertyChanged(nameof(Logo));

            ResetCurrentPageCommand = new SimpleCommand(() => CurrentPage = null);
            GoBackCommand = new Function<bool>(GoBack);
        }

        public void ShowProgress()
        {
            ProgressVisible = true;
        }

        public async Task<LoginResult> ShowLoginPageAsync()
        {
            // A new login page is built for each login; progress stays visible during
            // InitializeAsync and is hidden only afterwards.
            var loginPage = IOC.Construct<LoginPage>();
            await loginPage.InitializeAsync();

            ProgressVisible = false;

            return await ShowModalPageAsync(loginPage);
        }

        public async Task<AppSessionFinishReason> ShowSessionAsync(IAppSession appSession)
        {
            // Kept in a local as well as the field, so this call awaits its own session's source
            // even if a later call replaces the field.
            var sessionFinishSource = new TaskCompletionSource<AppSessionFinishReason>();
            _sessionFinishSource = sessionFinishSource;

            // Held in a variable so the finally block can unsubscribe the same delegate; the
            // returned task is ignored.
            EventHandler onLogoutRequested = (sender, args) => FinishSessionAsync(AppSessionFinishReason.Logout);
            appSession.LogoutRequested += onLogoutRequested;

            _applicationLifecycleService.OnLogin();

            var window = _hostedWindowManager.Setup(new WindowParameters());
            // A window that already has its size starts navigation at once; otherwise a one-shot
            // handler removes itself before running, so startup navigation happens once per
            // window.
            if (window.IsInitialized)
            {
                OnWindowInitialized();
            }
            else
            {
                EventHandler onWindowInitialized = null;
                onWindowInitialized = (sender, args) =>
                {
                    window.Initialized -= onWindowInitialized;
                    OnWindowInitialized();
                };
                window.Initialized += onWindowInitialized;
            }

            // Published only after the initialization handler is attached, so bindings see a
            // window whose start is already arranged.
            Window = window;
            ProgressVisible = false;
            IsSessionShown = true;
            SessionShown?.Invoke(this, EventArgs.Empty);

            AppSessionFinishReason finishReason;
            try
            {
                finishReason = await sessionFinishSource.Task;
            }
            finally
            {
                // Cleanup runs in the finally block, so the window and hosted manager are released
                // even if the awaited task faults.
                appSession.LogoutRequested -= onLogoutRequested;
                IsSessionShown = false;
                Window = null;
                _hostedWindowManager.Reset();
            }

            // The handlers end their session work (sync, push registration...) while the session
            // is still attached; the caller finishes the session afterwards.
            if (finishReason == AppSessionFinishReason.Logout)
            {
                await _applicationLifecycleService.OnLogoutAsync();
            }

            return finishReason;
        }

        /// <summary>
        /// The main window opens at the startup target (the app selection) once it has its size.
        /// </summary>
        private void OnWindowInitialized()
        {
            if (_navigationDecisionService.StartupNavigationAvailable())
            {
                _windowManager.Navigate(_navigationDecisionService.CreateStartupNavigationRequest());
            }

            _applicationLifecycleService.OnAppMainStarted();
        }

        public Task FinishSessionAsync(AppSessionFinishReason reason)
        {
            // TrySetResult keeps the first reason, so after a Restart a later Logout call changes
            // nothing. A call made after the session ended finds the source already completed and
            // has no effect.
            _sessionFinishSource?.TrySetResult(reason);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The window manager closes the session window on logout (IWindowManager.Close): the
        /// session finishes with Logout, so CrossApplication removes it and shows the login page.
        /// </summary>
        public void Close()
        {
            FinishSessionAsync(AppSessionFinishReason.Logout);
        }

        public void OnAppSuspending()
        {
            // While the login page shows, no session is running, so background and foreground
            // changes are not forwarded to the lifecycle handlers.
            if (IsSessionShown)
            {
                _applicationLifecycleService.OnAppMainGetIntoBackground();
            }
        }

        public void OnAppResumed()
        {
            if (IsSessionShown)
            {
                _applicationLifecycleService.OnAppMainGetIntoForeground();
            }
        }

        public void ShowPage(ICrossPage page)
        {
            CurrentPage = page;
        }

        public async Task<T> ShowModalPageAsync<T>(ICrossPage<T> page)
        {
            // The page stays current after its result arrives; the caller replaces it with the
            // next page, as ShowSessionAsync does by hiding progress and showing the window.
            CurrentPage = page;
            return await page.GetResultAsync();
        }

        /// <summary>
        /// Back goes through the session window's navigation; true when it was handled there.
        /// </summary>
        private bool GoBack()
        {
            // Read once into a local so the null check and the navigation use the same window,
            // even if a session ends meanwhile.
            var window = Window;
            if (window == null || !window.CanNavigateBack)
            {
                return false;
            }

            window.NavigateBackCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// Wraps a delegate as an IFunction so GoBack can be exposed as GoBackCommand with a bool
        /// result.
        /// </summary>
        private sealed class Function<T> : IFunction<T>
        {
            private readonly Func<T> _function;

            public Function(Func<T> function)
            {
                _function = function;
            }

            public T Execute()
            {
                return _function();
            }
        }
    }
}
