/*
 * Runs a multi-step login flow as a page that stacks fragment view models, resolves a server
 * endpoint and authenticator, authenticates, optionally sets up session security and closes with a
 * LoginResult. NavigateAsync pushes the outgoing fragment onto a back stack once the next fragment
 * has initialized, and Back pops it again. Fragments run their work through
 * ExecuteWithProgressAsync, which shares a lock-guarded list of cancellation sources with
 * CancelOperation, shows progress, reveals a cancel button from a timer and turns failures into
 * error dialogs. Flags set at the start of each login attempt decide later whether security setup
 * is skipped and whether the result is temporary. Preset change events are forwarded to
 * type-selection fragments or reported to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using DorvaLin.CrossApp.Core.Login.Fragments;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.CrossApp.Core.Login.QrCode;
using DorvaLin.CrossApp.Core.Session;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Authentication.Basic;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Security.Configurator;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.ViewModel.Service;
using LorleRix.Backend.Exceptions;

namespace DorvaLin.CrossApp.Core.Login
{
	/// <summary>
	/// Implements ILoginFragmentController, so fragments call back into this page to navigate, log
	/// in, finish or run guarded work.
	/// </summary>
	public class LoginPage : CrossPage<LoginResult>, ILoginFragmentController
	{
		private static readonly ILogger Logger = LogManager.Get<LoginPage>();

		private readonly IDialogManager _dialogManager;
		private readonly ISessionEndpointResolver _sessionEndpointResolver;
		private readonly ISessionAuthenticatorFactory _sessionAuthenticatorFactory;
		private readonly ILoginPresetService _loginPresetService;
		private readonly ILoginQrCodeService _loginQrCodeService;
		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly ITimerFactory _timerFactory;
		private readonly IAppSpecificStrings _appSpecificStrings;
		private readonly ISessionSecurityConfigurator _sessionSecurityConfigurator;
		private readonly ISystemServices _systemServices;
		private readonly IStorageProvider _storageProvider;
		private readonly IAppSessionParameterStorage _appSessionParameterStorage;
		private readonly ICrossDispatcher _crossDispatcher;

		/// <summary>
		/// Set at the start of each LoginAsync attempt and read later by the authenticating
		/// LoginAsync overload and by Finish, so they always reflect the most recent attempt.
		/// </summary>
		private bool _demoLogin;
		private bool _temporary;
		private bool _skipLoginSecurity;

		/// <summary>
		/// The first navigation pushes the then-null CurrentFragment, so the bottom entry is null
		/// and is never popped because Back requires more than one entry.
		/// </summary>
		private readonly Stack<LoginFragmentViewModel> _backStack = new Stack<LoginFragmentViewModel>();

		private LoginFragmentViewModel _currentFragment;
		private bool _navigatedForwardToCurrentFragment;
		private bool _canNavigateBack;

		private bool _operationProgressVisible;
		private bool _cancelOperationButtonVisible;

		public override CrossPageTransition Transition => CrossPageTransition.Slide;

		internal LoginPage(
			IDialogManager dialogManager,
			ISessionEndpointResolver sessionEndpointResolver,
			ISessionAuthenticatorFactory sessionAuthenticatorFactory,
			ILoginPresetService loginPresetService,
			ILoginQrCodeService loginQrCodeService,
			IMainThreadDispatcher mainThreadDispatcher,
			ITimerFactory timerFactory,
			IAppSpecificStrings appSpecificStrings,
			ISessionSecurityConfigurator sessionSecurityConfigurator,
			ISystemServices systemServices,
			IStorageProvider storageProvider,
			IAppSessionParameterStorage appSessionParameterStorage,
			ICrossDispatcher crossDispatcher)
		{
			_dialogManager = dialogManager;
			_sessionEndpointResolver = sessionEndpointResolver;
			_sessionAuthenticatorFactory = sessionAuthenticatorFactory;
			_loginPresetService = loginPresetService;
			_loginQrCodeService = loginQrCodeService;
			_mainThreadDispatcher = mainThreadDispatcher;
			_timerFactory = timerFactory;
			_appSpecificStrings = appSpecificStrings;
			_sessionSecurityConfigurator = sessionSecurityConfigurator;
			_systemServices = systemServices;
			_storageProvider = storageProvider;
			_appSessionParameterStorage = appSessionParameterStorage;
			_crossDispatcher = crossDispatcher;

			BackCommand = new SimpleCommand(Back);
			CancelOperationCommand = new LabeledCommand(Strings.CancelButtonCaption, new SimpleCommand(CancelOperation));
			// Paired with the unsubscribe in OnUnload; events that arrive before the first
			// fragment exists are ignored in OnPresetsChanged.
			_loginPresetService.PresetsChanged += OnPresetsChanged;
		}

		public async Task InitializeAsync()
		{
			// If no host was stored, loginData stays null and the type-selection fragment starts
			// without prefilled values.
			var (lastHost, lastTenant, lastUsername) = _appSessionParameterStorage.LoadLastSession();
			var loginData = !string.IsNullOrEmpty(lastHost)
				? new LoginData.Builder(lastHost)
					.WithTenant(lastTenant)
					.WithUsername(lastUsername)
					.Build()
				: null;

			await NavigateAsync(
				new LoginTypeSelectionFragmentViewModel(
					this,
					_loginPresetService,
					_loginQrCodeService,
					_mainThreadDispatcher,
					_appSpecificStrings,
					_systemServices,
					_dialogManager,
					loginData));
		}

		public LoginFragmentViewModel CurrentFragment
		{
			get => _currentFragment;
			private set
			{
				_currentFragment = value;
				OnPropertyChanged(nameof(CurrentFragment));
			}
		}

		public bool NavigatedForwardToCurrentFragment
		{
			get => _navigatedForwardToCurrentFragment;
			private set
			{
				_navigatedForwardToCurrentFragment = value;
				OnPropertyChanged(nameof(NavigatedForwardToCurrentFragment));
			}
		}

		public ICommand BackCommand { get; }

		public bool CanNavigateBack
		{
			get => _canNavigateBack;
			private set
			{
				_canNavigateBack = value;
				OnPropertyChanged(nameof(CanNavigateBack));
			}
		}

		/// <summary>
		/// Awaits the fragment's initialization before touching the stack, so a failing
		/// InitializeAsync leaves both the stack and the current fragment unchanged.
		/// </summary>
		public async Task NavigateAsync(LoginFragmentViewModel nextFragment, CancellationToken cancellationToken = default)
		{
			try
			{
				await nextFragment.InitializeAsync(cancellationToken);

				_backStack.Push(CurrentFragment);
				ReplaceCurrentFragment(nextFragment, true);
			}
			catch (Exception e)
			{
				// All exceptions, cancellation included, are logged and swallowed here, so callers
				// never see a failed navigation.
				Logger.Error("Navigation on LoginPage failed: ", e);
			}
		}

		public async Task LoginAsync(LoginPreset loginPreset, CancellationToken cancellationToken = default)
		{
			await LoginAsync(loginPreset.Source, loginPreset.LoginData, cancellationToken);
		}

		public async Task LoginAsync(LoginData loginData, CancellationToken cancellationToken = default)
		{
			await LoginAsync(null, loginData, cancellationToken);
		}

		private async Task LoginAsync(LoginPresetSource? source, LoginData loginData, CancellationToken cancellationToken = default)
		{
			// A demo login forces temporary, and temporary forces skipping security. Example: Demo
			// source with SkipLoginSecurity and Temporary both false gives _demoLogin true,
			// _temporary true and _skipLoginSecurity true.
			_demoLogin = source == LoginPresetSource.Demo;
			_temporary = _demoLogin || loginData.Temporary;
			_skipLoginSecurity = loginData.SkipLoginSecurity || _temporary;

			var (endpoint, authenticator) = await ResolveEndpointAsync(loginData.ServerAddress, _demoLogin, cancellationToken);
			// When no authenticator is available, the attempt ends silently without navigation or
			// an error dialog.
			if (authenticator != null)
			{
				// Only Basic authentication with a stored password logs in directly; in every
				// other case a fragment is shown to collect credentials or run OAuth.
				if (authenticator.AuthenticationType == SessionAuthenticationType.Basic && loginData.ContainsPassword)
				{
					await LoginAsync(endpoint, authenticator, new BasicSessionAuthenticationData(loginData.Tenant, loginData.Username, loginData.Password), cancellationToken);
				}
				else
				{
					await NavigateToAuthFragmentAsync(endpoint, authenticator, loginData);
				}
			}
		}

		private async Task<(ISessionEndpoint endpoint, ISessionAuthenticator authenticator)> ResolveEndpointAsync(string server, bool preferBasicAuth, CancellationToken cancellationToken)
		{
			var sessionEndpoint = await _sessionEndpointResolver.ResolveAsync(server, false, cancellationToken);
			var authenticators = await _sessionAuthenticatorFactory.CreateAsync(sessionEndpoint, cancellationToken);
			// Defaults to the first authenticator offered, or null when the list is null or empty.
			var authenticator = authenticators?.FirstOrDefault();

			// Demo logins switch to a Basic authenticator when one exists, so stored demo
			// credentials can be used directly; otherwise the first choice stands.
			if (preferBasicAuth)
			{
				var basicAuthenticator = authenticators?.FirstOrDefault(auth => auth.AuthenticationType == SessionAuthenticationType.Basic);
				if (basicAuthenticator != null)
				{
					authenticator = basicAuthenticator;
				}
			}

			return (sessionEndpoint, authenticator);
		}

		public async Task LoginAsync(ISessionEndpoint endpoint, ISessionAuthenticator authenticator, ISessionAuthenticationData authenticationData, CancellationToken cancellationToken = default)
		{
			// Authentication failures propagate to the caller, normally ExecuteWithProgressAsync,
			// which maps them to an error dialog.
			var authentication = await authenticator.AuthenticateAsync(authenticationData, cancellationToken);
			if (_skipLoginSecurity)
			{
				// Finish runs on the main thread because it closes the page; NoSessionSecurity
				// stands in for the skipped security step.
				_mainThreadDispatcher.Invoke(() => Finish(endpoint, authentication, new NoSessionSecurity()));
			}
			else
			{
				await NavigateAsync(new LoginSecurityFragmentViewModel(this, _mainThreadDispatcher, endpoint, authentication, _sessionSecurityConfigurator), cancellationToken);
			}
		}

		/// <summary>
		/// Unwraps a SessionAuthenticationException's inner exception once, so the specific cause
		/// picks the message. AllowReport decides whether the error dialog offers sending logs.
		/// </summary>
		private LoginException WrapException(Exception exception)
		{
			if (exception is SessionAuthenticationException && exception.InnerException != null)
			{
				exception = exception.InnerException;
			}

			switch (exception)
			{
				case NoConnectionException _:
					return new LoginException("No connection.", exception)
					{
						DisplayMessage = Strings.ErrorMessageLoginNoConnection,
						AllowReport = false
					};
				case SessionEndpointResolvingException _:
					return new LoginException("Could not resolve endpoint.", exception)
					{
						DisplayMessage = Strings.ErrorMessageLoginInvalidServerAddress,
						AllowReport = true
					};
				case TooManyFailedLoginAttemptsException _:
					return new LoginException("Too many failed login attempts.", exception)
					{
						DisplayMessage = Strings.TooManyLoginAttemptsError,
						AllowReport = false
					};
				case UnauthenticatedException _:
					return new LoginException("Error on authentication.", exception)
					{
						DisplayMessage = Strings.ErrorMessageLoginIncorrectLoginData,
						AllowReport = false
					};
				case MissingLicenseException _:
					return new LoginException("No mobile apps license.", exception)
					{
						DisplayMessage = Strings.ErrorMessageLoginNoMobileAppsLicense,
						AllowReport = false
					};
				case ConnectionSecurityException _:
					return new LoginException("Error on SSL connection.", exception)
					{
						DisplayMessage = Strings.ErrorMessageLoginSSLGenericException,
						AllowReport = true
					};
				default:
					return new LoginException("Login failed.", exception)
					{
						DisplayMessage = Strings.ErrorMessageLoginUnknownError,
						AllowReport = true
					};
			}
		}

		public void Finish(ISessionEndpoint endpoint, ISessionAuthentication authentication, ISessionSecurity security)
		{
			// The temporary flag comes from the most recent LoginAsync call, not from the
			// arguments.
			RequestCloseWithResult(new LoginResult(endpoint, authentication, security, _temporary));
		}

		private async Task NavigateToAuthFragmentAsync(ISessionEndpoint endpoint, ISessionAuthenticator authenticator, LoginData loginData)
		{
			// Authentication types other than Basic and OAuth lead to no navigation.
			switch (authenticator.AuthenticationType)
			{
				case SessionAuthenticationType.Basic:
					await NavigateAsync(new LoginCredentialsFragmentViewModel(this, endpoint, authenticator, loginData, _appSpecificStrings));
					break;
				case SessionAuthenticationType.OAuth:
					await NavigateAsync(new LoginOAuthFragmentViewModel(this, endpoint, authenticator, _dialogManager, _crossDispatcher, loginData));
					break;
			}
		}

		public void Back()
		{
			// With one entry left only the null placeholder remains, so going back would leave no
			// fragment.
			if (_backStack.Count <= 1)
			{
				return;
			}

			ReplaceCurrentFragment(_backStack.Pop(), false);
		}

		private void ReplaceCurrentFragment(LoginFragmentViewModel fragment, bool isForwardNavigation)
		{
			// The field is set directly and the change notification is raised on the main thread
			// together with the other navigation properties, so UI observers see all three updates
			// there.
			_currentFragment = fragment;
			_mainThreadDispatcher.Invoke(() =>
			{
				NavigatedForwardToCurrentFragment = isForwardNavigation;
				OnPropertyChanged(nameof(CurrentFragment));
				// Example: after two navigations the stack holds [null, type selection], so Count
				// is 2 and back navigation is enabled.
				CanNavigateBack = _backStack.Count > 1;
			});
		}

		public bool OperationProgressVisible
		{
			get => _operationProgressVisible;
			set
			{
				_operationProgressVisible = value;
				OnPropertyChanged(nameof(OperationProgressVisible));
			}
		}

		public bool CancelOperationButtonVisible
		{
			get => _cancelOperationButtonVisible;
			set
			{
				_cancelOperationButtonVisible = value;
				OnPropertyChanged(nameof(CancelOperationButtonVisible));
			}
		}
		public LabeledCommand CancelOperationCommand { get; }

		/// <summary>
		/// Guards _cancellableOperations, which is changed by ExecuteWithProgressAsync and
		/// CancelOperation from different threads.
		/// </summary>
		private readonly object _cancellableOperationsLock = new object();
		private readonly List<CancellationTokenSource> _cancellableOperations = new List<CancellationTokenSource>();

		public async Task ExecuteWithProgressAsync(Func<CancellationToken, Task> action, LoginErrorResolution errorResolution = LoginErrorResolution.NoAction)
		{
			var cancellationTokenSource = new CancellationTokenSource();
			// Registering the source before any work starts lets CancelOperation reach this
			// operation at once.
			lock (_cancellableOperationsLock)
			{
				_cancellableOperations.Add(cancellationTokenSource);
			}

			ShowOperationProgress();
			// The cancel button appears only if the timer fires before the finally block stops it,
			// so quick operations never show it.
			var showCancelOperationButtonTimer = _timerFactory.CreateTimer(ShowCancelOperationButton, 1000, false);
			showCancelOperationButtonTimer.Start();

			try
			{
				// The token also goes to Task.Run, so a cancellation before the delegate starts
				// raises OperationCanceledException without running the action.
				await Task.Run(async () => await action(cancellationTokenSource.Token), cancellationTokenSource.Token);
			}
			catch (OperationCanceledException)
			{
				// Cancellation shows no dialog; only NavigateBack causes a step back.
				if (errorResolution == LoginErrorResolution.NavigateBack)
				{
					Back();
				}
			}
			catch (Exception e)
			{
				await HandleExceptionAsync(e, errorResolution);
			}
			finally
			{
				showCancelOperationButtonTimer.Stop();
				// Progress is hidden only when the last tracked operation ends, so overlapping
				// operations keep the indicator visible.
				lock (_cancellableOperationsLock)
				{
					_cancellableOperations.Remove(cancellationTokenSource);

					if (!_cancellableOperations.Any())
					{
						HideCancelOperationButton();
						HideOperationProgress();
					}
				}
			}
		}

		private async Task HandleExceptionAsync(Exception exception, LoginErrorResolution errorResolution)
		{
			// Cancellation-type exceptions are dropped without a dialog.
			switch (exception)
			{
				case RequestCanceledException _:
				case OperationCanceledException _:
					break;
				default:
					// A LoginException thrown by a fragment keeps its own message and report
					// setting; anything else is mapped by WrapException.
					var loginException = exception as LoginException ?? WrapException(exception);
					await ShowErrorDialogAsync(loginException, errorResolution);
					break;
			}
		}

		private async Task ShowErrorDialogAsync(LoginException loginException, LoginErrorResolution loginErrorResolution)
		{
			// OK is always offered; the neutral send-logs button only when the exception allows a
			// report.
			var dialogSettingsBuilder = DialogBuilder.CreateDialog(Strings.ErrorTitle, loginException.DisplayMessage)
				.WithPositiveAction(Strings.DialogOkButtonText);
			if (loginException.AllowReport)
			{
				dialogSettingsBuilder = dialogSettingsBuilder.WithNeutralAction(
					Strings.LogsSendButton);
			}

			var loginErrorDialogResult = await _dialogManager.ShowDialogAsync(dialogSettingsBuilder.Build());
			if (loginErrorDialogResult == DialogResult.Neutral)
			{
				await SendLogsAsync();
			}

			// Navigating back happens after the dialog closes, whichever button was pressed.
			if (loginErrorResolution == LoginErrorResolution.NavigateBack)
			{
				Back();
			}
		}

		private async Task SendLogsAsync()
		{
			try
			{
				// Export failures are only logged, so the login flow continues without another
				// dialog.
				await LogManager.ExportLogsAsync(_storageProvider);
			}
			catch (Exception e)
			{
				Logger.Error("Failed to send logs.", e);
			}
		}

		/// <summary>
		/// Cancels every tracked operation and clears the list; each operation's finally block then
		/// finds the list empty and hides the progress indicator.
		/// </summary>
		private void CancelOperation()
		{
			lock (_cancellableOperationsLock)
			{
				foreach (var cancellationTokenSource in _cancellableOperations)
				{
					try
					{
						// An exception from one Cancel call is logged so the remaining sources are
						// still cancelled.
						cancellationTokenSource.Cancel();
					}
					catch (Exception e)
					{
						Logger.Error("Failed to cancel execution", e);
					}
				}

				_cancellableOperations.Clear();
			}

			HideCancelOperationButton();
		}

		private void ShowCancelOperationButton()
		{
			_mainThreadDispatcher.Invoke(() => CancelOperationButtonVisible = true);
		}

		private void HideCancelOperationButton()
		{
			_mainThreadDispatcher.Invoke(() => CancelOperationButtonVisible = false);
		}

		private void ShowOperationProgress()
		{
			_mainThreadDispatcher.Invoke(() => OperationProgressVisible = true);
		}

		private void HideOperationProgress()
		{
			_mainThreadDispatcher.Invoke(() => OperationProgressVisible = false);
		}

		/// <summary>
		/// Type-selection fragments, on the stack and current, refresh their presets; other current
		/// fragments only get a hint dialog for Activation or AppConfig changes.
		/// </summary>
		private void OnPresetsChanged(object sender, LoginPresetsChangedEventArgs eventArgs)
		{
			if (CurrentFragment == null)
			{
				return;
			}

			// OfType also skips the null placeholder at the bottom of the back stack.
			foreach (var fragment in _backStack.OfType<LoginTypeSelectionFragmentViewModel>())
			{
				fragment.PresetsChanged(eventArgs.ChangedPresetSource);
			}

			if (CurrentFragment is LoginTypeSelectionFragmentViewModel loginTypeSelectionFragment)
			{
				loginTypeSelectionFragment.PresetsChanged(eventArgs.ChangedPresetSource);
				return;
			}

			if (eventArgs.ChangedPresetSource != LoginPresetSource.Activation && eventArgs.ChangedPresetSource != LoginPresetSource.AppConfig)
			{
				return;
			}

			string dialogText = eventArgs.ChangedPresetSource == LoginPresetSource.Activation ? Strings.ActivationChangedOnLoginPageDialogText : Strings.AppConfigChangedOnLoginPageDialogText;
			_dialogManager.ShowDialog(Strings.DialogHintTitle, dialogText);
		}

		public override void OnUnload()
		{
			// Detaches from the preset service so it no longer calls into this page after unload.
			_loginPresetService.PresetsChanged -= OnPresetsChanged;
			base.OnUnload();
		}
	}
}
