using VelreRa.Extensions;
using VelreRa.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Auth;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.SessionList
{
	public partial class SessionListPage : CrossPage, ICrossPageWithControlContent
	{
		private static readonly ILogger Logger = LogManager.Get<SessionListPage>();

		private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
		private readonly IWebHostingSessionFactory _webHostingSessionFactory;
		private readonly ICrossControlFactory _crossControlFactory;

		private readonly IAuthBackend _authBackend;

		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly IWindowManager _windowManager;

		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly IDateFormatter _dateFormatter;

		/// <summary>
		/// Assigned once the hosting session has been created in HostSessionListAsync, and disposed
		/// in OnUnload.
		/// </summary>
		private IWebHostingSession _webHostingSession;
		/// <summary>
		/// Null until HostSessionListAsync builds it and again after OnUnload; Reload relies on
		/// that null to post nothing.
		/// </summary>
		private IBridgedWebViewChannel _channel;
		/// <summary>
		/// Kept so that OnProgressBarChanged can hand a replaced progress bar to the header; it is
		/// null before CreateHeader runs and after unload.
		/// </summary>
		private ICrossHeaderControl _header;

		public SessionListPage(
			IWebViewChannelBuilderFactory webViewChannelBuilderFactory,
			IWebHostingSessionFactory webHostingSessionFactory,
			ICrossControlFactory crossControlFactory,
			IAuthBackend authBackend,
			IPopupViewModelFactory popupViewModelFactory,
			IWindowManager windowManager,
			IMainThreadDispatcher mainThreadDispatcher,
			IDateFormatter dateFormatter)
		{
			_webViewChannelBuilderFactory = webViewChannelBuilderFactory;
			_webHostingSessionFactory = webHostingSessionFactory;
			_crossControlFactory = crossControlFactory;

			_authBackend = authBackend;

			_popupViewModelFactory = popupViewModelFactory;
			_windowManager = windowManager;

			_mainThreadDispatcher = mainThreadDispatcher;
			_dateFormatter = dateFormatter;
		}

		/// <summary>
		/// The elements are built lazily as the caller enumerates, so enumerating twice would
		/// create a second header, a second web view and a second hosting session, and each would
		/// overwrite the fields. The header takes its natural height and the web view fills the
		/// rest.
		/// </summary>
		public IEnumerable<CrossPageElement> CreateContent()
		{
			yield return new CrossPageElement(CreateHeader(), CrossPageElementSizing.Wrap);
			yield return new CrossPageElement(CreateWebView(), CrossPageElementSizing.Fill);
		}

		private ICrossHeaderControl CreateHeader()
		{
			_header = _crossControlFactory.CreateHeader();
			_header.Title = Strings.SessionListCaption;

			_header.LeftActions = new ICrossHeaderActionItem[]
			{
				new StandardHeaderTextActionItem(Strings.DialogClose, RequestClose)
			};

			_header.RightActions = new ICrossHeaderActionItem[]
			{
				new StandardHeaderIconActionItem(CrossImage.FromResource("menu_icon_overflow"), DisplayOverflowMenu)
			};

			// This only passes the progress bar that exists now; later replacements reach the
			// header through OnProgressBarChanged.
			_header.ProgressBar = ProgressBar;

			return _header;
		}

		/// <summary>
		/// The header's overflow menu: logging off all sessions, after the confirmation.
		/// </summary>
		private void DisplayOverflowMenu()
		{
			// The menu has a single command, and its action starts the confirmation prompt without
			// awaiting it.
			var commandList = new CommandListViewModel(new ICommandItem[]
			{
				new CustomToolbarButtonViewModel(Strings.SessionListLogOffAllSessionsCommandLabel,
					new SimpleCommand(() => PromptLogoffAllSessionsAsync().Forget()))
			});

			var popup = _popupViewModelFactory.CreateFromWidget(commandList, null, Strings.DialogOverflowMenuTitle,
				new DialogPopupButton[] { new DialogPopupCloseButton() });

			_windowManager.ShowPopup(popup);
		}

		private async Task PromptLogoffAllSessionsAsync()
		{
			// LogoffAllSessionsAsync catches BackendException, so this Reload runs whether or not
			// logging off succeeded.
			var confirmationViewModel = DialogBuilder
				.CreateDialog(Strings.DeleteDataObjectConfirmationDialogTitle, Strings.SessionListLogOffAllSessionsQuestion)
				.WithPositiveAction(Strings.LogoutButtonLabel, async () =>
				{
					await LogoffAllSessionsAsync();
					Reload();
				})
				.WithNegativeAction(Strings.CancelButtonCaption)
				.Build();

			await _windowManager.ShowDialogAsync(confirmationViewModel);
		}

		private ICrossWebViewControl CreateWebView()
		{
			var webViewControl = _crossControlFactory.CreateWebView();

			// Hosting is started without awaiting it, so the control can be returned at once. Its
			// Channel and Uri are filled in later, once the hosting session exists.
			HostSessionListAsync(webViewControl).Forget();

			return webViewControl;
		}

		private async Task HostSessionListAsync(ICrossWebViewControl webView)
		{
			// ProgressTracker is null-checked here, unlike in the later request and log-off paths.
			ProgressTracker?.Start();

			try
			{
				_webHostingSession = await _webHostingSessionFactory.CreateSessionAsync();

				// The channel is bridged to this page object, which carries the
				// HandlesWebInvocation method LogoffSession and the InvokesWebMethod method
				// Reload.
				_channel = _webViewChannelBuilderFactory.CreateBridged(this)
					.AttachedToHostingSession(_webHostingSession)
					.WithProgressTracker(ProgressTracker)
					.Build();

				webView.Channel = _channel;

				// Requests under the root are served from resources in the "WebContent" folder
				// relative to this type's location.
				_webHostingSession.MapFolder(WebPath.Root, new ResourceFolderWebRequestHandler(GetType(), "WebContent"));

				// The "sessions" route is registered before the Uri is set below, so index.html
				// can fetch the list as soon as it loads.
				_webHostingSession.RegisterHandler("GET", WebPath.FromPathSegments("sessions"), WebDynamicRouteType.ExactPath, new SessionListWebRequestHandler(GetSessionsAsync));

				webView.Uri = _webHostingSession.ComposeUri(WebPath.FromPathSegments("index.html"));
			}
			finally
			{
				// The tracker is finished even if creating the session or building the channel
				// throws.
				ProgressTracker?.Finish();
			}
		}

		/// <summary>
		/// Builds the JSON the page fetches from "sessions". A BackendException is logged and
		/// rethrown, and SessionListWebRequestHandler then turns it into an internal server error.
		/// </summary>
		private async Task<JObject> GetSessionsAsync()
		{
			try
			{
				ProgressTracker.Start();

				var sessions = await _authBackend.GetSessionsAsync();

				// For example, two backend sessions give an "entries" array of two objects next to
				// one shared "translations" object.
				return new JObject
				{
					["entries"] = new JArray(sessions.Select(CreateSessionListEntry)),
					["translations"] = GetSessionListTranslations(),
				};
			}
			catch (BackendException e)
			{
				Logger.Error("Failed getting active auth sessions.", e);
				throw;
			}
			finally
			{
				ProgressTracker.Finish();
			}
		}

		private JObject CreateSessionListEntry(LorleRix.DomainEntity.Auth.AuthSessionInfo session)
		{
			// Scopes are flattened into one display string, so ["read", "write"] becomes "read |
			// write". Both timestamps use the same complete short date-time format.
			var entry = new JObject
			{
				["id"] = session.Id,
				["displayName"] = session.ClientDisplayName,
				["currentSession"] = session.CurrentSession,
				["scopes"] = string.Join(" | ", session.Scopes),
				["firstAccess"] = _dateFormatter.FormatDateTime(session.FirstAccess, DateTimeFormatOption.Complete, DateTimeFormatLength.Short),
				["lastRefresh"] = _dateFormatter.FormatDateTime(session.LastRefresh, DateTimeFormatOption.Complete, DateTimeFormatLength.Short),
				["externalProvider"] = session.ExternalProvider,
			};

			// A metadata key is copied only when it is present. A missing key leaves the field off
			// the entry instead of setting it to null.
			void AddMetadata(string key)
			{
				if (session.Metadata != null && session.Metadata.TryGetValue(key, out var value))
				{
					entry[key] = value;
				}
			}

			AddMetadata("os");
			AddMetadata("device");
			AddMetadata("browser");

			return entry;
		}

		/// <summary>
		/// The keys match the entry field names plus "logoff", so the page can label each field and
		/// the per-session button from one lookup.
		/// </summary>
		private JObject GetSessionListTranslations()
		{
			return new JObject
			{
				["currentSession"] = Strings.SessionListEntryCurrentSession,
				["scopes"] = Strings.SessionListEntryScopes,
				["firstAccess"] = Strings.SessionListEntryFirstAccess,
				["lastRefresh"] = Strings.SessionListEntryLastRenewal,
				["os"] = Strings.SessionListEntryOperatingSystem,
				["device"] = Strings.SessionListEntryDevice,
				["browser"] = Strings.SessionListEntryBrowser,
				["logoff"] = Strings.SessionListEntryLogoffButtonLabel,
				["externalProvider"] = Strings.SessionListEntryExternalProvider
			};
		}

		/// <summary>
		/// This is called from the page script with the id of the session to end. It returns at
		/// once, and the work continues in LogoffSessionAsync.
		/// </summary>
		[HandlesWebInvocation("logoffSession")]
		public void LogoffSession(string sessionId)
		{
			LogoffSessionAsync(sessionId).Forget();
		}

		/// <summary>
		/// Failures are only logged. The finally block reloads either way, so the page re-fetches
		/// whatever the backend now reports.
		/// </summary>
		private async Task LogoffSessionAsync(string sessionId)
		{
			try
			{
				ProgressTracker.Start();

				await _authBackend.LogoffSessionAsync(sessionId);
			}
			catch (BackendException e)
			{
				Logger.Error("Failed logging off session.", e);
			}
			finally
			{
				Reload();
				ProgressTracker.Finish();
			}
		}

		/// <summary>
		/// Unlike LogoffSessionAsync, this reloads only on success. The error is swallowed, so the
		/// dialog action that awaits it still continues.
		/// </summary>
		private async Task LogoffAllSessionsAsync()
		{
			try
			{
				ProgressTracker.Start();

				await _authBackend.LogoffAllSessionsAsync();
				Reload();
			}
			catch (BackendException e)
			{
				Logger.Error("Failed logging off all sessions.", e);
			}
			finally
			{
				ProgressTracker.Finish();
			}
		}

		[InvokesWebMethod("reload")]
		private void Reload()
		{
			// Bridge posts are dispatched to the main thread because callers arrive from async
			// continuations. Nothing is posted while _channel is null, which it is before hosting
			// finishes and after unload.
			_mainThreadDispatcher.Invoke(() => _channel?.WebBridge.PostAsync(null, "Reload"));
		}

		/// <summary>
		/// Before CreateHeader runs or after unload, _header is null and only the base class is
		/// notified.
		/// </summary>
		protected override void OnProgressBarChanged()
		{
			if (_header != null)
			{
				_header.ProgressBar = ProgressBar;
			}
			base.OnProgressBarChanged();
		}

		public override void OnUnload()
		{
			// The hosting session is disposed first. Nulling _channel afterwards stops any Reload
			// that a pending log-off still triggers.
			_webHostingSession?.Dispose();
			_channel?.Dispose();
			_channel = null;
			_header = null;
			base.OnUnload();
		}

		/// <summary>
		/// Adapts a session-producing delegate to the hosting server's handler interface, so the
		/// page's data request runs GetSessionsAsync.
		/// </summary>
		private class SessionListWebRequestHandler : IWebRequestHandler
		{
			private readonly Func<Task<JObject>> _getSessionsFunc;

			public SessionListWebRequestHandler(Func<Task<JObject>> getSessionsFunc)
			{
				_getSessionsFunc = getSessionsFunc;
			}

			public async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
			{
				try
				{
					// relevantPath is empty when the request targets "sessions" itself. Any other
					// method or sub-path gets a not-found response.
					if (request.Method.Equals("GET") && relevantPath.Length == 0)
					{
						var result = await _getSessionsFunc();
						return WebResponse.CreateSuccess(new JsonWebResponseContent(result));
					}
					return WebResponse.CreateNotFound();
				}
				catch
				{
					// Any exception from the delegate, including the rethrown BackendException,
					// becomes a 500 response instead of failing the request pipeline.
					return WebResponse.CreateInternalServerError();
				}
			}
		}
	}
}
