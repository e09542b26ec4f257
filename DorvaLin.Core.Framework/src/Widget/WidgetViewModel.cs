using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.Framework.Widget
{
    /// <summary>
    /// Carries the new visibility value to VisibilityChanged subscribers; the value is read from
    /// the condition change event that triggered it.
    /// </summary>
    public class VisibilityChangedArgs
    {
        public bool NewVisibility { get; }

        public VisibilityChangedArgs(bool newVisibility)
        {
            NewVisibility = newVisibility;
        }
    }

    /// <summary>
    /// Basis the widget's view model.
    /// </summary>
    /// <remarks>
    /// The widget's view model is bound directly to its view.
    /// </remarks>
    public abstract class WidgetViewModel : BaseViewModel, IWidgetViewModel, IViewModelWithVisibility
    {
        /// <summary>
        /// Exposes the element definition on which this ViewModel is based.
        /// </summary>
        public virtual IBaseWidgetDefinition BaseDefinition { get; protected set; }

        #region IWidgetViewModel Explicit Interface Implementation

        /// <summary>
        /// The interface sees the same definition as BaseDefinition, so an override of
        /// BaseDefinition also changes what the interface returns.
        /// </summary>
        IBaseWidgetDefinition IWidgetViewModel.Definition => BaseDefinition;

        private FormState? _modeOverride;

        /// <summary>
        /// Exposes the form state (e.g. create, view, edit) in which this widget is/will be shown.
        /// Defaults to the mode of <see cref="OwnerForm"/>, if assigned.
        /// Can be explicitly assigned from outside; this overrides the default.
        /// </summary>
        public FormState Mode
        {
            // An explicit override always wins over the owner form's mode; with neither present
            // the mode is Read.
            get =>
                _modeOverride ??
                OwnerForm?.Mode ??     // this can be null if the widget is not rendered within a form (e.g. widget toolbar button)
                FormState.Read; // the state is unknown here
            set =>
                _modeOverride = value;
        }

        /// <summary>
        /// Exposes the form view model that owns this widget view model.
        /// </summary>
        protected IFormViewModel OwnerForm
        {
            get;
            private set;
        }

        /// <summary>
        /// An identifier that can be used to locate or configure a widget view.
        /// For example, it is used as the accessibility ID in iOS, the @+id in Android,
        /// and the Accessibility.Name in Xamarin.Forms.
        /// The accessibility ID is built from the <see cref="FormAccessibilityId"/>, which is prepended by the
        /// class-specific <see cref="LocalAccessibilityId"/>.
        /// </summary>
        public string AccessibilityId => FormAccessibilityId + "_" + LocalAccessibilityId;

        /// <summary>
        /// Example: form id "order" in Edit mode gives "order_edit", so the full id becomes
        /// "order_edit_" followed by the local id.
        /// </summary>
        private string FormAccessibilityId =>
            (OwnerForm?.Definition?.Id ?? "unknown") + // should not happen, but just if the form is unknown here
            (Mode == FormState.Edit ? "_edit" : string.Empty);

        /// <summary>
        /// Example: a type named TextWidgetViewModel yields "TextWidget"; every occurrence of
        /// "ViewModel" in the type name is removed.
        /// </summary>
        protected virtual string LocalAccessibilityId => GetType().Name.Replace("ViewModel", "");

        /// <summary>
        /// An identifier that may be used for referencing this view model.
        /// For example, the resource editor widget can be accessed by the expression "Widgets.myResourceEditor.selectedEntity".
        /// </summary>
        public string Name { get; private set; } = $"widget_{Guid.NewGuid():N}";

        #endregion

        #region Common visibility, readonly and enabled behavior

        /// <summary>
        /// Visibility and enabled start true and combine their conditions with AND; read-only
        /// starts false and combines with OR, so any single condition can turn it on.
        /// </summary>
        private readonly ConditionAggregator _visibilityAggregator = new ConditionAndAggregator(true);
        protected IConditionAggregator VisibilityAggregator => _visibilityAggregator;

        private readonly ConditionAggregator _readonlyAggregator = new ConditionOrAggregator(false);

        protected IConditionAggregator ReadonlyAggregator => _readonlyAggregator;

        private readonly ConditionAggregator _enabledAggregator = new ConditionAndAggregator(true);

        protected IConditionAggregator EnabledAggregator => _enabledAggregator;

        #region Widget Visibility, Readonly and Disabled

        /// <summary>
        /// The setter only changes the base value, so while a condition handler is attached the
        /// getter can still return a different aggregated value.
        /// </summary>
        public virtual bool Visibility
        {
            get => _visibilityAggregator.Value;
            set => _visibilityAggregator.SetBaseValue(value);
        }

        public virtual bool Readonly
        {
            get => _readonlyAggregator.Value;
            set => _readonlyAggregator.SetBaseValue(value);
        }

        /// <summary>
        /// Stored inverted in the enabled aggregator, so setting Disabled to true sets the enabled
        /// base value to false.
        /// </summary>
        public virtual bool Disabled
        {
            get => !_enabledAggregator.Value;
            set => _enabledAggregator.SetBaseValue(!value);
        }

        #endregion

        /// <summary>
        /// Initializes the condition handlers for visibility, readonly and enabled
        /// and registers value change handlers.
        /// Must be called after the widget definition and widget view models have been created.
        /// </summary>
        public void InitializeConditions(IConditionHandlerRepository conditionHandlerRepository)
        {
            // Common aggregator mechanism, but the individual condition handler factories are different

            if (BaseDefinition is IWidgetDefinitionWithVisibility widgetDefinitionWithVisibility)
            {
                // Only definitions that expose visibility get a visibility condition; the others
                // keep the base value of true.
                InitializeConditionAggregator(_visibilityAggregator,
                    widgetDefinitionWithVisibility.Visibility,
                    conditionHandlerRepository);
            }

            // Read-only and enablement conditions need an IWidgetDefinition; a definition that
            // only has visibility skips both.
            if (BaseDefinition is IWidgetDefinition widgetDefinition)
            {
                InitializeConditionAggregator(_readonlyAggregator,
                    widgetDefinition.ReadOnly,
                    conditionHandlerRepository);

                InitializeConditionAggregator(_enabledAggregator,
                    widgetDefinition.Enablement,
                    conditionHandlerRepository);
            }
        }

        /// <summary>
        /// A null condition, or one the repository cannot handle, leaves the aggregator on its base
        /// value and without a source.
        /// </summary>
        private void InitializeConditionAggregator(ConditionAggregator conditionAggregator, ConditionProperty conditionProperty, IConditionHandlerRepository conditionHandlerRepository)
        {
            if (conditionProperty == null)
            {
                return;
            }

            var conditionHandler = conditionHandlerRepository.GetConditionHandler(conditionProperty);
            if (conditionHandler == null)
            {
                return;
            }

            // Uses OwnerForm, so Initialize must have run before this; otherwise the source would
            // get a null form.
            conditionAggregator.InitializeSource(this, OwnerForm);
            conditionAggregator.AddConditionHandler(conditionHandler, true);
        }

        public event VisibilityChangedEventHandler VisibilityChanged;

        protected void OnVisibilityChanged(object sender, ConditionValueChangedArgs eventArgs)
        {
            OnPropertyChanged(nameof(Visibility));
            VisibilityChanged?.Invoke(this, new VisibilityChangedArgs(eventArgs.NewValue));
        }

        private void OnReadonlyChanged(object sender, ConditionValueChangedArgs eventArgs)
        {
            OnPropertyChanged(nameof(Readonly));
        }

        private void OnEnabledChanged(object sender, ConditionValueChangedArgs eventArgs)
        {
            OnPropertyChanged(nameof(Disabled));
        }

        /// <summary>
        /// Change handlers are attached at construction so that base value changes raise property
        /// changes even before InitializeConditions runs.
        /// </summary>
        protected WidgetViewModel()
        {
            _visibilityAggregator.ValueChanged += OnVisibilityChanged;
            _readonlyAggregator.ValueChanged += OnReadonlyChanged;
            _enabledAggregator.ValueChanged += OnEnabledChanged;
        }

        /// <summary>
        /// Calling this a second time is passed on to each aggregator unchanged; this method does
        /// not guard against it.
        /// </summary>
        public void EnableDeferredConditionHandlers()
        {
            // we must only enable the deferred conditions when we can guarantee that the Visibility etc.
            // will be applied in the view (which will therefore explicitly show or hide the widget for its own)
            _visibilityAggregator.EnableDeferredConditions();
            _readonlyAggregator.EnableDeferredConditions();
            _enabledAggregator.EnableDeferredConditions();
        }

        /// <summary>
        /// Handlers are detached before the aggregators unload, so unloading does not raise
        /// property changes on a view model that is going away.
        /// </summary>
        private void UnloadConditions()
        {
            _visibilityAggregator.ValueChanged -= OnVisibilityChanged;
            _readonlyAggregator.ValueChanged -= OnReadonlyChanged;
            _enabledAggregator.ValueChanged -= OnEnabledChanged;

            // This ensures that the visibility conditions are properly removed from the form context manager
            // when the form is closed
            _visibilityAggregator.OnUnload();
            _readonlyAggregator.OnUnload();
            _enabledAggregator.OnUnload();
        }

        #endregion

        /// <summary>
        /// Gets the owning form's <see cref="FormStyle"/>.
        /// </summary>
        public FormStyle Style => OwnerForm?.Style ?? FormStyle.Default;

        private BlockStyle? _blockStyleOverride;

        /// <summary>
        /// Gets or sets the block style of the widget.
        /// Setting the block style overrides the default which is either inline or box (read only content).
        /// </summary>
        public BlockStyle BlockStyle
        {
            // Without an override, Content forms get Box and every other style gets Inline; the
            // default is recomputed whenever the form's style changes.
            get => _blockStyleOverride ?? ( Style == FormStyle.Content ?  BlockStyle.Box : BlockStyle.Inline);
            set => _blockStyleOverride = value;
        }

        protected bool IsUnloaded { get; private set; }
        internal event EventHandler Unloaded;

        /// <summary>
        /// Order: conditions unload while OwnerForm is still set, then the form reference is
        /// cleared, and IsUnloaded is true before Unloaded subscribers such as view caches run.
        /// </summary>
        public override void OnUnload()
        {
            UnloadConditions();

            OwnerForm = null;
            IsUnloaded = true;
            Unloaded?.Invoke(this, EventArgs.Empty);

            base.OnUnload();
        }

        public virtual void ResetAfterClosingKeptForm() { }

        public virtual void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass) { }
        public virtual void OnHidden() { }
        public virtual void OnShownAgain() { }

        public virtual void OnBeforeReload() { }

        /// <summary>
        /// Without an owner form, for example after unload, the function runs directly with no
        /// progress indication.
        /// </summary>
        protected internal async Task ExecuteWithProgressAsync(Func<Task> func)
        {
            if (OwnerForm != null)
            {
                await OwnerForm.ExecuteWithProgressAsync(func);
            }
            else
            {
                await func();
            }
        }

        /// <summary>
        /// Assigns the widget definition and the owning form, takes over the definition's name if given
        /// and runs the widget-specific initialization.
        /// </summary>
        public void Initialize(IBaseWidgetDefinition definition, IFormViewModel ownerForm)
        {
            // The form is assigned before the subclass Initialize runs, so overrides can already
            // use OwnerForm and Mode.
            BaseDefinition = definition;
            OwnerForm = ownerForm;

            // A definition without a name keeps the generated "widget_<guid>" name, which keeps
            // names unique.
            if (!string.IsNullOrEmpty(definition?.Name))
            {
                Name = definition.Name;
            }

            Initialize();
        }

        public virtual void Initialize() { }
        public virtual Task LoadInitialAsync(IContext context)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// This is the point at which deferred conditions are turned on; overrides that do not call
        /// base must enable them some other way.
        /// </summary>
        public virtual Task ApplyContext(IContext context)
        {
            EnableDeferredConditionHandlers();
            return Task.FromResult(true);
        }

        public virtual Task ReloadAsync()
        {
            return Task.FromResult(true);
        }

        protected internal IViewState ViewState => GetViewState();

        private IViewState _unassignedViewState; // used when the widget has been shown, but has no owner form

        private IViewState GetViewState()
        {
            var viewState = OwnerForm?.ViewState.GetWidgetViewState(this);
            if (viewState == null)
            {
                return _unassignedViewState ?? (_unassignedViewState = new ViewState());
            }

            _unassignedViewState = null;
            return viewState;
        }
    }

    /// <summary>
    /// Basis the widget's view model.
    /// </summary>
    /// <remarks>
    /// The widget's view model is bound directly to its view.
    /// </remarks>
    public abstract class WidgetViewModel<T> : WidgetViewModel where T : IBaseWidgetDefinition
    {
        /// <summary>
        /// Exposes the widget's <see cref="IBaseWidgetDefinition"/>.
        /// </summary>
        protected T Definition => (T)BaseDefinition;

    }
}
