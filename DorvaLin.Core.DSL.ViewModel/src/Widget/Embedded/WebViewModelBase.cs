/*
 * Base view model for a web-view widget. It tracks the page URL and security settings, holds the
 * HTML frame contents the view attaches (the last one attached is the current one), queues actions
 * until a content exists, and injects registered user scripts and styles once each page finishes
 * loading. The view drives it through the attach/detach commands and the four commands in
 * Notifiers, which route to the private page and progress handlers. ApplyContext applies the base
 * context first and then runs the subclass's InitializeContentAsync inside
 * ExecuteWithProgressAsync. Two flags, _pageInitialized and _pageLoading, decide whether newly
 * registered user content is injected at once or waits for the next page finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Web;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    public abstract class WebViewModelBase<TWidgetDefinitionType> : WidgetViewModel<TWidgetDefinitionType>, IWebViewModel
        where TWidgetDefinitionType : IBaseWidgetDefinition
    {
        private static readonly ILogger Logger = LogManager.Get("WebViewModel");

        protected readonly IWebViewSecurityProvider WebViewSecurityProvider;
        protected readonly IMainThreadDispatcher MainThreadDispatcher;

        private string _url;
        private IWebViewSecurity _security;
        /// <summary>
        /// Set on the first page start and never reset here. Until it is true, newly registered
        /// user content waits for a page-finished event.
        /// </summary>
        private bool _pageInitialized;
        private bool _pageLoading;
        /// <summary>
        /// Pairs Start and Finish on the owner form's progress tracker. Repeated starts are ignored
        /// until a finish, and stray finishes are ignored.
        /// </summary>
        private bool _hasProgress;
        /// <summary>
        /// Created lazily on the first queued action and stays null until then.
        /// </summary>
        private IList<Action<IHtmlFrameContent>> _queuedContentActions;
        /// <summary>
        /// Ordered and free of duplicates, because AttachContent removes an item before adding it.
        /// The last item is the current Content.
        /// </summary>
        private readonly List<IHtmlFrameContent> _attachedContents = new List<IHtmlFrameContent>();
        private readonly List<IWebUserContent> _userContents = new List<IWebUserContent>();

        protected WebViewModelBase(
            IWebViewSecurityProvider webViewSecurityProvider,
            IMainThreadDispatcher mainThreadDispatcher
        )
        {
            WebViewSecurityProvider = webViewSecurityProvider;
            MainThreadDispatcher = mainThreadDispatcher;

            Notifiers = new WebViewNotifiers(
                new SimpleCommand(OnPageStarted),
                new AsyncCommand(OnPageFinishedAsync),
                new SimpleCommand(OnProgressStarted),
                new SimpleCommand(OnProgressFinished)
            );

            // Runs during construction, so Security holds the provider default before any context
            // is applied.
            InitializeSecurity();
        }

        public override sealed async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            // Subclass content setup sees the context only after the base class has applied it.
            await ExecuteWithProgressAsync(async () => await InitializeContentAsync(context));
        }

        protected abstract Task InitializeContentAsync(IContext context);

        public override async Task ReloadAsync()
        {
            await base.ReloadAsync();
            Content?.Reload();
        }

        public string Url
        {
            get => _url;
            private set
            {
                _url = value;
                OnPropertyChanged();
            }
        }

        public bool UrlValid => Uri.IsWellFormedUriString(Url, UriKind.Absolute);

        protected void SetUrl(string newUrl)
        {
            // Null or empty values are ignored, so SetUrl can never clear Url.
            if (string.IsNullOrEmpty(newUrl))
            {
                return;
            }

            // The assignment is marshalled to the main thread because the setter raises
            // PropertyChanged. Exceptions from the setter or its handlers are logged and not
            // rethrown.
            MainThreadDispatcher.Invoke(
                () =>
                {
                    try { Url = newUrl; }
                    catch (Exception ex) { Logger.Error($"Error setting web frame url to \"{newUrl}\".", ex); }
                }
            );
        }

        /// <summary>
        /// Writes the backing field without raising PropertyChanged, so Url can follow the page's
        /// own navigation without notifying bindings.
        /// </summary>
        protected void OnUrlChange(string newUrl)
        {
            _url = newUrl;
        }

        public IWebViewSecurity Security
        {
            get => _security;
            protected set
            {
                _security = value;
                OnPropertyChanged();
            }
        }

        private void InitializeSecurity()
        {
            Security = WebViewSecurityProvider.Default;
        }

        protected string ReplaceInputFieldsInUrl(string url, IList<string> inputFields, IContext context)
        {
            if (inputFields == null || !inputFields.Any() || context == null || string.IsNullOrEmpty(url))
            {
                return url;
            }

            if (!context.TryGetPrimary(out IContextItemWithDataObject contextItem) || contextItem?.DataObject == null)
            {
                return url;
            }

            var inputFieldNames = inputFields.Select(inputField => (FieldName)inputField);
            var inputFieldValues = GetInputFieldValues(contextItem.DataObject, inputFieldNames);

            return string.Format(url, inputFieldValues.Cast<object>().ToArray());
        }

        protected virtual IEnumerable<string> GetInputFieldValues(ICoreDataObject coreDataObject,
            IEnumerable<FieldName> inputFieldNames)
        {
            return inputFieldNames.
                Select(inputFieldName => GetInputFieldValue(coreDataObject, inputFieldName));
        }

        protected string GetInputFieldValue(ICoreDataObject coreDataObject, FieldName inputFieldName)
        {
            // Non-empty values are escaped so they are valid inside a URL. Null or empty values
            // pass through, and string.Format renders null as empty text.
            var value = coreDataObject[inputFieldName].GetValue<string>();

            if (!string.IsNullOrEmpty(value))
            {
                value = Uri.EscapeDataString(value);
            }

            return value;
        }

        public IHtmlFrameContent Content => _attachedContents.LastOrDefault();

        public ICommand<IHtmlFrameContent> AttachContentCommand =>
            new SimpleCommand<IHtmlFrameContent>(AttachContent);

        public ICommand<IHtmlFrameContent> DetachContentCommand =>
            new SimpleCommand<IHtmlFrameContent>(DetachContent);

        public WebViewNotifiers Notifiers { get; }

        private void AttachContent(IHtmlFrameContent content)
        {
            if (content == null)
            {
                return;
            }

            // Captured before the list changes, so OnContentSet fires only on the change from no
            // content to some content.
            var wasAttached = Content != null;

            // Re-attaching an already attached content moves it to the end, making it current
            // again.
            _attachedContents.RemoveAll(attachedContent => attachedContent == content);
            _attachedContents.Add(content);

            if (!wasAttached)
            {
                OnContentSet();
            }
        }

        private void DetachContent(IHtmlFrameContent content)
        {
            if (content == null)
            {
                return;
            }

            _attachedContents.RemoveAll(attachedContent => attachedContent == content);

            // The cleared hook fires only when no content remains. Detaching the current content
            // while others remain makes the previous one current without calling OnContentSet.
            if (Content == null)
            {
                OnContentCleared();
            }
        }

        protected virtual void OnContentSet()
        {
            if (_queuedContentActions == null)
            {
                return;
            }

            // Queued actions run in order against the newly current content, and the queue is then
            // emptied.
            foreach (var queuedContentAction in _queuedContentActions)
            {
                queuedContentAction?.Invoke(Content);
            }

            _queuedContentActions.Clear();
        }

        protected virtual void OnContentCleared()
        {
        }

        private void OnPageStarted()
        {
            Content?.LoadingStarted();
            _pageInitialized = true;
            _pageLoading = true;
        }

        private async Task OnPageFinishedAsync()
        {
            Content?.LoadingFinished();
            // Injection happens before _pageLoading is cleared. Content registered during this
            // await is therefore only added to the list, and the index loop still picks it up.
            await InjectUserContentsAsync();
            _pageLoading = false;
        }

        public void ScheduleContentAction(Action<IHtmlFrameContent> contentAction)
        {
            // With a content present the action runs at once. Otherwise it is queued. A null
            // action is queued too and later skipped by the null-conditional invoke.
            if (Content != null)
            {
                contentAction?.Invoke(Content);
                return;
            }

            if (_queuedContentActions == null)
            {
                _queuedContentActions = new List<Action<IHtmlFrameContent>>();
            }

            _queuedContentActions.Add(contentAction);
        }

        private void OnProgressStarted()
        {
            if (_hasProgress)
            {
                return;
            }

            // The flag is set even when OwnerForm is null, so a later finish is accepted.
            OwnerForm?.ProgressTracker.Start();
            _hasProgress = true;
        }

        private void OnProgressFinished()
        {
            if (!_hasProgress)
            {
                return;
            }

            OwnerForm?.ProgressTracker.Finish();
            _hasProgress = false;
        }

        public WebUserContentToken RegisterUserScript(string script)
        {
            var webUserScript = new WebUserScript(script);
            return RegisterUserContent(webUserScript);
        }

        public WebUserContentToken RegisterUserStyle(string style)
        {
            var webUserStyle = new WebUserStyle(style);
            return RegisterUserContent(webUserStyle);
        }

        public WebUserContentToken RegisterUserContent(IWebUserContent userContent)
        {
            _userContents.Add(userContent);

            // Immediate injection happens only between a finished page and the next start.
            // Otherwise OnPageFinishedAsync injects it. The call is fire-and-forget, and its
            // failures are logged inside InjectUserContentAsync.
            if (_pageInitialized && !_pageLoading)
            {
                InjectUserContentAsync(userContent).Forget();
            }

            return userContent.Token;
        }

        public void UnregisterUserContent(WebUserContentToken userContentToken)
        {
            // Removes every entry carrying this token. It only keeps them out of later page loads.
            _userContents.RemoveAll(userContent => userContent.Token == userContentToken);
        }

        private async Task InjectUserContentsAsync()
        {
            // Indexes against the live Count, so items added during an await are still injected.
            for (var i = 0; i < _userContents.Count; i++)
            {
                await InjectUserContentAsync(_userContents[i]);
            }
        }

        private async Task InjectUserContentAsync(IWebUserContent userContent)
        {
            try
            {
                await userContent.InjectAsync(this);
            }
            catch (Exception ex)
            {
                // Failures are logged at info level and swallowed, so one failing item does not
                // stop the rest.
                Logger.Info("Cannot inject user content", ex);
            }
        }

        public override void OnUnload()
        {
            // Both lists are emptied without calling OnContentCleared. Queued content actions are
            // kept.
            _userContents.Clear();
            _attachedContents.Clear();

            base.OnUnload();
        }
    }

    /// <summary>
    /// Bundles the four commands the view invokes to report page-load and progress events back to
    /// the view model.
    /// </summary>
    public class WebViewNotifiers
    {
        public ICommand PageStartedCommand { get; }
        public IAsyncCommand PageFinishedCommand { get; }
        public ICommand ProgressStartedCommand { get; }
        public ICommand ProgressFinishedCommand { get; }

        public WebViewNotifiers(
            ICommand pageStartedCommand,
            IAsyncCommand pageFinishedCommand,
            ICommand progressStartedCommand,
            ICommand progressFinishedCommand
        )
        {
            PageStartedCommand = pageStartedCommand;
            PageFinishedCommand = pageFinishedCommand;
            ProgressStartedCommand = progressStartedCommand;
            ProgressFinishedCommand = progressFinishedCommand;
        }
    }
}
