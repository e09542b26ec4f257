/*
 * Base view model for a widget that hosts a web frame. After a context is applied, it loads the
 * user's certificates, builds a startup URL from a subclass template filled with escaped data
 * object fields, and assigns it on the main thread. It tracks the frame's content object and
 * loading state. Actions scheduled before the content exists are queued, and the owner form's
 * progress tracker is started when loading begins and finished when it ends. Registered user
 * scripts and styles are injected at once when no load is running, and again after every finished
 * load, until they are unregistered or the view model is unloaded.
 */
using System;
using VelreRa.Logging;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Web;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
  public abstract class WebFrameViewModelBase<TWidgetDefinitionType> : WidgetViewModel<TWidgetDefinitionType>
    where TWidgetDefinitionType : IBaseWidgetDefinition
  {
    private static readonly ILogger Logger = LogManager.Get<IWebFrameView>();

    protected readonly IMainThreadDispatcher MainThreadDispatcher;
    private            string                _url;
    private            bool                  _loadingInProgress;
    /// <summary>
    /// Holds actions scheduled before Content is set. It is created lazily and emptied after the
    /// actions run.
    /// </summary>
    private            IList<Action<IHtmlFrameContent>> _queuedContentActions;
    private IHtmlFrameContent _content;

    public IWebViewCertificateManager WebViewCertificateManager { get; }

    /// <summary>
    /// Holds the scripts and styles to reinject at the end of every load, in registration order.
    /// </summary>
    private readonly List<WebUserContent> _userContents = new List<WebUserContent>();

    protected WebFrameViewModelBase(IWebViewCertificateManager webViewCertificateManager,
      IMainThreadDispatcher mainThreadDispatcher)
    {
      WebViewCertificateManager = webViewCertificateManager;
      MainThreadDispatcher      = mainThreadDispatcher;
    }

    public override async Task ApplyContext(IContext context)
    {
      await base.ApplyContext(context);
      // Certificates are awaited before the startup URL is assigned, so they are ready before the
      // first navigation.
      await WebViewCertificateManager.InitializeCertificatesForCurrentUserAsync();
      await InitializeStartupUrl(context);
    }

    public string Url
    {
      get => _url;
      set
      {
        _url = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// True only for a well-formed absolute URI; a null or relative Url gives false.
    /// </summary>
    public bool UrlValid => Uri.IsWellFormedUriString(Url, UriKind.Absolute);

    protected virtual Task InitializeStartupUrl(IContext context)
    {
      var url = CreateStartupUrl(context);
      // A null or empty template leaves Url as it was.
      if (string.IsNullOrEmpty(url))
        return Task.FromResult(true);
      // Url raises a property change for bound views, so it is set through the dispatcher;
      // failures are logged, not rethrown.
      MainThreadDispatcher.Invoke(() =>
      {
        try
        {
          Url = url;
        }
        catch (Exception exception)
        {
          Logger.Error($"Error setting web frame url to \"{url}\".", exception);
        }
      });
      return Task.FromResult(true);
    }

    protected abstract string CreateStartupUrl(IContext context);

    /// <summary>
    /// Records a URL without raising a property change, so bound views are not notified.
    /// </summary>
    protected void OnUrlChange(string newUrl)
    {
      _url = newUrl;
    }

    protected string ReplaceInputFieldsInUrl(string url, IList<string> inputFields, IContext context)
    {
      if (inputFields == null ||
          !inputFields.Any() ||
          context == null ||
          string.IsNullOrEmpty(url))
        return url;

      IContextItemWithDataObject itemWithDataObject;
      try
      {
        // Reading Primary can throw for an invalid context item; that case returns the url
        // unchanged, the same as having no data object.
        itemWithDataObject = context.Primary as IContextItemWithDataObject;
      }
      catch (InvalidContextItemException)
      {
        return url;
      }

      if (itemWithDataObject?.DataObject == null)
        return url;

      var inputfieldNames = inputFields.Select(inputField => (FieldName) inputField);
      var fieldValues = GetInputFieldValues(itemWithDataObject.DataObject, inputfieldNames);
      return string.Format(url, fieldValues.Cast<object>().ToArray());
    }

    protected virtual IEnumerable<string> GetInputFieldValues(ICoreDataObject coreDataObject,
      IEnumerable<FieldName> inputFieldNames)
    {
      return inputFieldNames.Select(inputFieldName => GetInputFieldValue(coreDataObject, inputFieldName));
    }

    protected string GetInputFieldValue(ICoreDataObject coreDataObject, FieldName inputFieldName)
    {
      var fieldValue = coreDataObject[inputFieldName].GetValue<string>();
      // Null or empty values are passed through unescaped; string.Format renders null as empty
      // text.
      if (!string.IsNullOrEmpty(fieldValue))
        fieldValue = Uri.EscapeDataString(fieldValue);
      return fieldValue;
    }

    #region HtmlFrame

    public IHtmlFrameContent Content
    {
      get => _content;
      set
      {
        // Assigning the same instance again is ignored, so the set and cleared hooks do not run
        // twice.
        if (ReferenceEquals(_content, value))
          return;

        _content = value;
        OnContentChanged();
      }
    }

    /// <summary>
    /// A new command instance is created on each read.
    /// </summary>
    public ICommand OnLoadingStartedCommand => new SimpleCommand(OnLoadingStarted);
    public IAsyncCommand OnLoadingFinishedCommand => new AsyncCommand(OnLoadingFinishedAsync);

    private void OnContentChanged()
    {
      if (Content == null)
      {
        OnContentCleared();
        return;
      }

      OnContentSet();
    }

    /// <summary>
    /// Queued actions run once, in scheduling order, against the new content, and then the queue is
    /// emptied.
    /// </summary>
    protected virtual void OnContentSet()
    {
      if (_queuedContentActions == null)
        return;

      foreach (var contentAction in _queuedContentActions)
        contentAction?.Invoke(Content);
      _queuedContentActions.Clear();
    }

    protected virtual void OnContentCleared()
    {
    }

    protected virtual void OnLoadingStarted()
    {
      _content?.LoadingStarted();

      // The flag keeps repeated start notifications from starting the tracker again before a
      // finish.
      if (!_loadingInProgress)
        OwnerForm?.ProgressTracker.Start();

      _loadingInProgress = true;
    }

    protected virtual async Task OnLoadingFinishedAsync()
    {
      _content?.LoadingFinished();

      // Injection runs while the flag is still set. Content registered during this await is
      // therefore not injected immediately. The loop below also works on a snapshot, so such
      // content waits for the next finished load.
      await InjectUserContents();

      if (_loadingInProgress)
        OwnerForm?.ProgressTracker.Finish();

      _loadingInProgress = false;
    }

    /// <summary>
    /// Runs the action at once when content exists. Otherwise it queues the action, even a null
    /// one, for OnContentSet.
    /// </summary>
    public void ScheduleContentAction(Action<IHtmlFrameContent> contentAction)
    {
      if (Content != null)
      {
        contentAction?.Invoke(Content);
        return;
      }

      if (_queuedContentActions == null)
        _queuedContentActions = new List<Action<IHtmlFrameContent>>();

      _queuedContentActions.Add(contentAction);
    }

    public WebUserContentToken RegisterUserScript(string script)
    {
      var webUserScript = new WebUserScript(script);
      // The entry stays registered, so it is injected again after each later load.
      _userContents.Add(webUserScript);

      // If currently loading is not on-going, immediately inject
      if (!_loadingInProgress)
        InjectUserContent(webUserScript).Forget();

      return webUserScript.Token;
    }

    public WebUserContentToken RegisterUserStyle(string style)
    {
      var webUserStyle = new WebUserStyle(style);
      _userContents.Add(webUserStyle);

      // If currently loading is not on-going, immediately inject
      if (!_loadingInProgress)
        InjectUserContent(webUserStyle).Forget();

      return webUserStyle.Token;
    }

    public void UnregisterUserContent(WebUserContentToken userContentToken)
    {
      // Only stops future injections; this method does nothing to the page itself.
      _userContents.RemoveAll(userContent => userContent.Token == userContentToken);
    }

    private async Task InjectUserContents()
    {
      // Iterates over a copy, so registering or unregistering during an await cannot break the
      // enumeration.
      foreach (var userContent in _userContents.ToList())
        await InjectUserContent(userContent);
    }

    private async Task InjectUserContent(WebUserContent userContent)
    {
      // Without content nothing is injected, but the entry stays registered for the next finished
      // load.
      if (Content == null)
        return;

      try
      {
        switch (userContent)
        {
          case WebUserScript script:
            await Content.ExecuteJavaScript(script.Script, HtmlFrameContentExecutionTime.AfterLoadingFinished);
            break;
          case WebUserStyle style:
            await Content.InjectStyleAsync(style.Style);
            break;
        }
      }
      catch (Exception ex)
      {
        // Failures are logged at info level and swallowed, so one failing item does not stop the
        // rest of the loop.
        Logger.Info($"Cannot inject user content", ex);
      }
    }

    public override void OnUnload()
    {
      // Clears registrations, so nothing is reinjected after unload.
      _userContents.Clear();

      base.OnUnload();
    }

    #endregion
  }
}
