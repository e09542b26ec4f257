/*
 * Holds the state of one shown form and drives its life cycle. The definition and navigation
 * source come first, then the context, header and root widget, then loading, reloading, visibility
 * changes, validation, dismissal and unloading. Loading and reloading handle the context before
 * the header and root widget, inside a progress tracker that has the context's tracker registered
 * as a sub-tracker. Form events go out through the form parameters and through a FormEventExecutor
 * that holds this instance, and dismissal goes through the attached parents. Unloading runs once
 * and tears things down in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Form
{
    /// <summary>
    /// A form: its definition, the context it works on, its header and widgets, and the parent
    /// (frame or popup) that shows it. Initialize must run before anything else; the form factory
    /// then sets the context and the contents.
    /// </summary>
    public class FormViewModel : BaseViewModel, IInternalFormViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IScriptContextRepository _scriptContextRepository;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IWindowManager _windowManager;
        private readonly FormEventExecutor _formEventExecutor;
        /// <summary>
        /// Exposed read-only through IFormViewModel.ViewState and disposed near the end of
        /// OnUnload.
        /// </summary>
        private readonly FormViewState _viewState = new FormViewState();
        /// <summary>
        /// Kept in attach order without duplicates; DismissAsync uses the first parent in this
        /// order that allows dismissal.
        /// </summary>
        private readonly List<IFormParent> _parents = new List<IFormParent>();
        /// <summary>
        /// Forms unloaded together with this one; the list is emptied during OnUnload.
        /// </summary>
        private readonly List<IFormViewModel> _extensionForms = new List<IFormViewModel>();
        private FormNavigationSource _source;
        /// <summary>
        /// Null means no explicit style, so Style falls back to the form parameters.
        /// </summary>
        private FormStyle? _style;
        private Color? _backgroundColor;
        private PopupStyle? _popupStyle;
        /// <summary>
        /// Filled lazily on the first read of ScriptContext and kept after that, so a later change
        /// of Context does not replace it.
        /// </summary>
        private IScriptContext _scriptContext;

        public FormViewModel(
            INavigationService navigationService,
            IScriptContextRepository scriptContextRepository,
            ICrossDispatcher crossDispatcher,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager,
            IProgressTracker progressTracker = null)
        {
            _navigationService = navigationService;
            _scriptContextRepository = scriptContextRepository;
            _crossDispatcher = crossDispatcher;
            _mainThreadDispatcher = mainThreadDispatcher;
            _windowManager = windowManager;
            // Without an injected tracker the form gets its own ProgressTracker.
            ProgressTracker = progressTracker ?? new ProgressTracker();
            // The executor receives this form, so form load, apply, finish and unload events all
            // run against this instance.
            _formEventExecutor = new FormEventExecutor(windowManager, this);
        }

        #region Definition and source

        public FormDefinition Definition { get; private set; }

        /// <summary>
        /// This and the next three properties are null or default until Initialize has set the
        /// definition and source; Mode falls back to default(FormState) when there is no source
        /// intent.
        /// </summary>
        public string InAppId => Definition?.InAppId;

        public IntentDefinition SourceIntent => _source?.IntentDefinition;

        public IFormParameters Parameters => _source?.FormParameters;

        public FormState Mode => SourceIntent?.Mode ?? default(FormState);

        FormNavigationSource IInternalFormViewModel.Source => _source;

        FormNavigationSource IFormViewModel.Source => _source;

        IFormViewState IFormViewModel.ViewState => _viewState;

        /// <summary>
        /// Both interface versions of Initialize lead to the same private method, so either one
        /// sets the same state.
        /// </summary>
        void IFormViewModel.Initialize(FormDefinition formDefinition, FormNavigationSource source)
        {
            Initialize(formDefinition, source);
        }

        void IInternalFormViewModel.Initialize(FormDefinition formDefinition, FormNavigationSource source)
        {
            Initialize(formDefinition, source);
        }

        private void Initialize(FormDefinition formDefinition, FormNavigationSource source)
        {
            Definition = formDefinition;
            _source = source;
        }

        #endregion

        #region Appearance

        /// <summary>
        /// Without a value of its own, the style given by the form parameters, else Default.
        /// </summary>
        public virtual FormStyle Style
        {
            // Example: with _style null and Parameters.Style null the result is FormStyle.Default;
            // setting Style to a value overrides whatever the parameters give.
            get { return _style ?? Parameters?.Style ?? FormStyle.Default; }
            set
            {
                _style = value;
                // Notifies on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(Style));
            }
        }

        public Color? BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public PopupStyle? PopupStyle
        {
            get { return _popupStyle; }
            set
            {
                _popupStyle = value;
                OnPropertyChanged(nameof(PopupStyle));
            }
        }

        #endregion

        #region Contents

        public WidgetViewModel RootWidget { get; private set; }

        public HeaderViewModel Header { get; private set; }

        public IContext Context { get; internal set; }

        IContext IFormViewModel.Context
        {
            get { return Context; }
            set { Context = value; }
        }

        void IFormViewModel.SetContents(HeaderViewModel header, WidgetViewModel rootWidget)
        {
            SetContents(header, rootWidget);
        }

        void IInternalFormViewModel.SetContents(HeaderViewModel header, WidgetViewModel rootWidget)
        {
            SetContents(header, rootWidget);
        }

        private void SetContents(HeaderViewModel header, WidgetViewModel rootWidget)
        {
            Header = header;
            RootWidget = rootWidget;
            OnPropertyChanged(nameof(Header));
            OnPropertyChanged(nameof(RootWidget));
        }

        /// <summary>
        /// Header first, then the root widget, with null entries dropped; the header is cast so
        /// both fit in one WidgetViewModel array, which is built anew on each read.
        /// </summary>
        private IEnumerable<WidgetViewModel> TopWidgets => new[] { (WidgetViewModel) Header, RootWidget }.Where(widget => widget != null);

        #endregion

        #region Loading

        async Task IFormViewModel.LoadAsync(bool loadContents, bool loadContentsDeferred)
        {
            // Parameters is read here without a null check, so the form needs a source with form
            // parameters before loading.
            await Parameters.ExecuteEventAsync(new FormLoadingEvent(this));

            if (Context != null)
            {
                // From here on the form's progress includes the context's own loading work;
                // OnUnload removes the registration.
                ProgressTracker.RegisterSubTracker(Context.ProgressTracker);
            }

            // With loadContents false, only the loading event and the tracker registration happen.
            if (!loadContents)
            {
                return;
            }

            if (loadContentsDeferred)
            {
                // When deferred, the content load runs through the cross dispatcher in a new task
                // instead of inline.
                await _crossDispatcher.ExecuteInNewTaskAsync(LoadContentsAsync);
            }
            else
            {
                await LoadContentsAsync();
            }
        }

        /// <summary>
        /// The context loads first; the widgets then load from it and take it over, and the form's
        /// events run last.
        /// </summary>
        private async Task LoadContentsAsync()
        {
            await ExecuteWithProgressAsync(async () =>
            {
                if (Context != null)
                {
                    await Context.LoadInitialAsync();
                }

                // Takes the header and root widget as they are when the loop starts; each one
                // loads from the context before it applies it.
                foreach (var widget in TopWidgets.ToList())
                {
                    await widget.LoadInitialAsync(Context);
                    await widget.ApplyContext(Context);
                }
            });

            // When the form was unloaded during the load, its load handlers and the loaded event
            // are skipped.
            if (Unloaded)
            {
                return;
            }

            // The form's own load events run before the loaded event goes to the parameters.
            await _formEventExecutor.OnLoadAsync();
            await Parameters.ExecuteEventAsync(new FormLoadedEvent(this));
        }

        public async Task ReloadAsync()
        {
            // Same order as the first load, but no events run and Unloaded is not checked.
            await ExecuteWithProgressAsync(async () =>
            {
                if (Context != null)
                {
                    await Context.ReloadAsync();
                }

                foreach (var widget in TopWidgets.ToList())
                {
                    await widget.ReloadAsync();
                }
            });
        }

        public IProgressTracker ProgressTracker { get; }

        public Task ExecuteWithProgressAsync(Func<Task> action)
        {
            return ProgressTracker.ExecuteAsync(action);
        }

        #endregion

        #region Parents

        private event FormParentEventHandler AttachedToParent;

        private event FormParentEventHandler DetachedFromParent;

        event FormParentEventHandler IFormViewModel.AttachedToParent
        {
            add { AttachedToParent += value; }
            remove { AttachedToParent -= value; }
        }

        event FormParentEventHandler IFormViewModel.DetachedFromParent
        {
            add { DetachedFromParent += value; }
            remove { DetachedFromParent -= value; }
        }

        void IFormViewModel.AttachToParent(IFormParent formParent)
        {
            // Null and already attached parents are ignored, so AttachedToParent fires once for
            // each parent.
            if (formParent == null || _parents.Contains(formParent))
            {
                return;
            }

            _parents.Add(formParent);
            AttachedToParent?.Invoke(this, formParent);
        }

        void IFormViewModel.DetachFromParent(IFormParent formParent)
        {
            // Remove returns false for a parent that was never attached, and then no detached
            // event is raised.
            if (!_parents.Remove(formParent))
            {
                return;
            }

            DetachedFromParent?.Invoke(this, formParent);
        }

        void IFormViewModel.AttachExtensionForm(IFormViewModel extensionFormViewModel)
        {
            // Null and duplicate extension forms are ignored.
            if (extensionFormViewModel != null && !_extensionForms.Contains(extensionFormViewModel))
            {
                _extensionForms.Add(extensionFormViewModel);
            }
        }

        /// <summary>
        /// True when at least one attached parent allows dismissal; with no parents it is false.
        /// </summary>
        public bool IsDismissable => _parents.Any(parent => parent.IsDismissable(this));

        public Task DismissAsync()
        {
            // A dismissal without an explicit result reports Negative.
            return DismissAsync(new ModalFormResult(ModalFormResultType.Negative));
        }

        public Task DismissAsync(ModalFormResultType modalFormResultType)
        {
            return DismissAsync(new ModalFormResult(modalFormResultType));
        }

        /// <summary>
        /// A dismissing handler may cancel; otherwise the first parent that allows it dismisses the
        /// form and the dismissed handlers get the result.
        /// </summary>
        public async Task DismissAsync(ModalFormResult modalFormResult)
        {
            var dismissingEvent = new FormDismissingEvent(this, modalFormResult);
            await Parameters.ExecuteEventAsync(dismissingEvent);
            // A cancelling handler stops the dismissal before any parent is asked.
            if (dismissingEvent.Cancelled)
            {
                return;
            }

            // Example: with parents A (not dismissable) and B (dismissable), B dismisses the form.
            var parent = _parents.FirstOrDefault(formParent => formParent.IsDismissable(this));
            if (parent == null)
            {
                // With no dismissable parent the method returns quietly and no dismissed event is
                // raised.
                return;
            }

            // The parent's Dismiss runs through the main thread dispatcher.
            _mainThreadDispatcher.Invoke(() => parent.Dismiss(this));

            // The dismissed handlers receive the same result object as the dismissing handlers.
            await Parameters.ExecuteEventAsync(new FormDismissedEvent(this, modalFormResult));
        }

        #endregion

        #region Scripting and events

        // The form's scripts see its context items (as $name); a form without a context gets the app's context.
        public IScriptContext ScriptContext => _scriptContext ?? (_scriptContext = Context == null ? _scriptContextRepository.GetContext(InAppId) : _scriptContextRepository.GetContext(this));

        public Task FinishEventsAsync()
        {
            return _formEventExecutor.FinishEventsAsync();
        }

        public Task<FormEventExecutionResult> ExecuteApplyEventsAsync()
        {
            return _formEventExecutor.ExecuteApplyEventsAsync();
        }

        public void ShowErrorMessage(string errorMessage)
        {
            // The notification uses the error icon resource with the given text.
            _windowManager.ShowNotification(new NotificationViewModel(errorMessage, "notification_icon_error"));
        }

        #endregion

        #region Navigation

        public void Navigate(IntentProperty intentProperty, IContextItem exportedContextItem)
        {
            var navigationOptions = new NavigationOptions();
            // An exported context is added only when an item is given, and that item becomes the
            // main exported item.
            if (exportedContextItem != null)
            {
                navigationOptions.WithExportedContext(context => context.ExportMain(exportedContextItem));
            }

            Navigate(intentProperty, navigationOptions);
        }

        public void Navigate(IntentProperty intentProperty, INavigationOptions navigationOptions)
        {
            // The navigation service gets this form as the source of the navigation.
            _navigationService.Navigate(this, intentProperty, navigationOptions);
        }

        #endregion

        #region Visibility and display class

        public event EventHandler Hidden;

        public event EventHandler ShownAgain;

        public void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            // Display class changes reach only the header and the root widget; those pass them on.
            foreach (var widget in TopWidgets)
            {
                widget.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            }
        }

        public void OnHidden()
        {
            foreach (var widget in TopWidgets)
            {
                widget.OnHidden();
            }

            // Subscribers hear of Hidden only after every top widget has been told.
            Hidden?.Invoke(this, EventArgs.Empty);
        }

        public void OnShownAgain()
        {
            // What changed while the form was hidden (a record saved by its edit form) is loaded again.
            Context?.CheckForChangesAsync().Forget();
            // The widgets are told right away, without waiting for the change check started just
            // above.
            foreach (var widget in TopWidgets)
            {
                widget.OnShownAgain();
            }

            ShownAgain?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Collects the issues of every visible validatable widget of the form, depth first.
        /// </summary>
        public async Task<IEnumerable<ValidationIssue>> ValidateAsync()
        {
            // Widgets are validated one after another; the header is not searched, only the root
            // widget's tree.
            var issues = new List<ValidationIssue>();
            foreach (var validatable in GetValidatableWidgets(RootWidget))
            {
                var widgetIssues = await validatable.ValidateAsync();
                // A widget that returns null adds no issues.
                if (widgetIssues != null)
                {
                    issues.AddRange(widgetIssues);
                }
            }

            return issues;
        }

        private static IEnumerable<IValidatableViewModel> GetValidatableWidgets(IWidgetViewModel widget)
        {
            if (widget == null)
            {
                yield break;
            }

            // A hidden validatable widget is skipped, but its children are still visited and
            // checked on their own visibility.
            if (widget is IValidatableViewModel validatable && validatable.Visibility)
            {
                yield return validatable;
            }

            // A child owner whose Children is null counts as having no children.
            if (widget is IChildOwnerWidgetViewModel childOwner && childOwner.Children != null)
            {
                foreach (var child in childOwner.Children)
                {
                    foreach (var childValidatable in GetValidatableWidgets(child))
                    {
                        yield return childValidatable;
                    }
                }
            }
        }

        #endregion

        #region Unloading

        public bool Unloaded { get; private set; }

        private event EventHandler Unloading;

        event EventHandler IFormViewModel.Unloading
        {
            add { Unloading += value; }
            remove { Unloading -= value; }
        }

        public override void OnUnload()
        {
            // A second call does nothing, so unloading happens once.
            if (Unloaded)
            {
                return;
            }

            // Unloading handlers run while Unloaded is still false.
            Unloading?.Invoke(this, EventArgs.Empty);
            // Set early so that a content load still in progress sees it and skips the form's load
            // events.
            Unloaded = true;

            _formEventExecutor.OnUnload();

            // Iterates over a copy, then clears the list, so extension forms are not unloaded
            // twice.
            foreach (var extensionForm in _extensionForms.ToList())
            {
                extensionForm.OnUnload();
            }

            _extensionForms.Clear();

            foreach (var widget in TopWidgets.ToList())
            {
                widget.OnUnload();
            }

            if (Context != null)
            {
                // Loading is aborted before the context's tracker is unregistered and the context
                // itself is unloaded.
                Context.AbortLoading();
                ProgressTracker.UnregisterSubTracker(Context.ProgressTracker);
                Context.OnUnload();
            }

            // The view state and the form's tracker are released last, just before the base
            // unload.
            _viewState.Dispose();
            ProgressTracker.OnUnload();

            base.OnUnload();
        }

        #endregion
    }
}
