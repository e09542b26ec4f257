/*
 * Builds a custom form view model through a fluent API whose calls must come in order. The With
 * calls record the app id, intent, parameters, event handlers, style, a primary context item and
 * header or toolbar widgets, and Construct turns them into a form definition with a single Read
 * state and hands it to the form view model factory. Widget trees are built by nested callbacks: a
 * stack of add actions decides where AddWidget puts each definition, and each container method
 * pushes a target for its children and pops it afterwards. Existing widget view models are wrapped
 * as placeholder definitions, which the nested factory unwraps again when the form creates its
 * widgets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Form.Event;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.Framework.Form.Custom
{
  internal class CustomFormConfigurator : ICustomFormConfigurator
  {
    private readonly IFormViewModelFactory _formViewModelFactory;
    private readonly ICrossControlFactory _crossControlFactory;

    /// <summary>
    /// Created lazily by the first parameter or event handler call; if neither is ever called it
    /// stays null and is passed to the factory as null.
    /// </summary>
    private FormParameters _formParameters;

    private ContextItemImport _primaryContextItemImport;
    private IntentDefinition _intentDefinition;

    /// <summary>
    /// The only state of the built form; header and content are filled into it as widgets are
    /// added, so all configuration ends up in Read mode.
    /// </summary>
    private readonly StateDefinition _stateDefinition = new StateDefinition {Mode = FormState.Read};

    private string _appId;
    private FormStyle? _formStyle;

    private readonly ExistingWidgetFactory _existingWidgetFactory = new ExistingWidgetFactory();
    /// <summary>
    /// The top of the stack is the current insertion target for AddWidget. The stack only holds a
    /// target inside the callbacks of WithRootWidget, WithWidgetsInToolbar or a container method,
    /// so AddWidget works only there.
    /// </summary>
    private Stack<Action<IBaseWidgetDefinition>> _addWidgetActionStack;
    /// <summary>
    /// Non-null only while AddControlContainerWidget runs its control actions, which routes
    /// AddControl into that container instead of into a new single-control widget.
    /// </summary>
    private ControlContainerViewModel _currentControlContainer;

    public CustomFormConfigurator(IFormViewModelFactory formViewModelFactory, ICrossControlFactory crossControlFactory)
    {
      _formViewModelFactory = formViewModelFactory;
      _crossControlFactory = crossControlFactory;
    }

    public ICustomFormConfigurator WithAppId(string appId)
    {
      _appId = appId;
      return this;
    }

    public ICustomFormConfigurator WithIntentDefinition(IntentDefinition intentDefinition)
    {
      _intentDefinition = intentDefinition;
      return this;
    }

    /// <summary>
    /// Repeated calls add to the same FormParameters instance, so parameters accumulate rather than
    /// replace each other.
    /// </summary>
    public ICustomFormConfigurator WithFormParameter(IFormParameter formParameter)
    {
      if (_formParameters == null)
        _formParameters = new FormParameters();

      _formParameters.WithParameter(formParameter);
      return this;
    }

    public ICustomFormConfigurator WithEventHandler<TFormEvent>(FormEventHandler<TFormEvent> eventHandler) where TFormEvent : FormEvent
    {
      if (_formParameters == null)
        _formParameters = new FormParameters();

      _formParameters.WithEventHandler(eventHandler);
      return this;
    }

    /// <summary>
    /// A later call replaces the earlier import; only one primary context item is kept.
    /// </summary>
    public ICustomFormConfigurator WithPrimaryContextItem(string name, IContextItem contextItem)
    {
      _primaryContextItemImport = new ContextItemImport(name, contextItem);
      return this;
    }

    public ICustomFormConfigurator WithStyle(FormStyle formStyle)
    {
      _formStyle = formStyle;
      return this;
    }

    public ICustomFormConfigurator WithWidgetInHeader(IBaseWidgetDefinition widgetDefinition)
    {
      GetHeader().Children.Add(widgetDefinition);
      return this;
    }

    public ICustomFormConfigurator WithWidgetInHeader(WidgetViewModel widgetViewModel)
    {
      return WithWidgetInHeader(WrapExistingWidget(widgetViewModel));
    }

    public ICustomFormConfigurator WithWidgetInToolbar(Alignment alignment, IBaseWidgetDefinition widgetDefinition)
    {
      var header = GetHeader();
      // Reuses the first header toolbar with the same alignment, so two calls with the same
      // alignment append to one toolbar; a new toolbar is appended to the header's children only
      // when none matches.
      var toolbar = header.Children.OfType<ToolbarDefinition>().FirstOrDefault(child => child.Alignment == alignment);
      if (toolbar == null)
      {
        toolbar = new ToolbarDefinition {Alignment = alignment};
        header.Children.Add(toolbar);
      }
      toolbar.Children.Add(widgetDefinition);
      return this;
    }

    public ICustomFormConfigurator WithWidgetInToolbar(Alignment alignment, WidgetViewModel widgetViewModel)
    {
      return WithWidgetInToolbar(alignment, WrapExistingWidget(widgetViewModel));
    }

    public ICustomFormConfigurator WithWidgetsInToolbar<T>(Alignment alignment, T childOwnerWidgetDefinition, params Action[] childWidgetActions) where T : IBaseWidgetDefinition, IMultipleChildOwnerWidgetDefinition
    {
      WithWidgetInToolbar(alignment, childOwnerWidgetDefinition);
      // Replaces any existing stack with a fresh one whose only target is the owner's children, so
      // AddWidget calls made by the child actions land inside it; after the Pop the stack is left
      // empty, not null.
      _addWidgetActionStack = new Stack<Action<IBaseWidgetDefinition>>();
      _addWidgetActionStack.Push(widgetDefinition => childOwnerWidgetDefinition.Children.Add(widgetDefinition));
      foreach (var childWidgetAction in childWidgetActions)
      {
        childWidgetAction();
      }
      _addWidgetActionStack.Pop();
      return this;
    }

    /// <summary>
    /// Creates the header on first use; the cast holds because this class only ever assigns a
    /// ConfigurableFormHeaderDefinition to it.
    /// </summary>
    private ConfigurableFormHeaderDefinition GetHeader()
    {
      if (_stateDefinition.Header == null)
        _stateDefinition.Header = new ConfigurableFormHeaderDefinition();
      return ((ConfigurableFormHeaderDefinition) _stateDefinition.Header);
    }

    public ICustomFormConfigurator WithRootWidget(Action rootWidgetAction)
    {
      _addWidgetActionStack = new Stack<Action<IBaseWidgetDefinition>>();
      // The root target assigns Content, so if the root action adds two widgets directly, the
      // second replaces the first; containers are needed to hold several.
      _addWidgetActionStack.Push(widgetDefinition => _stateDefinition.Content = widgetDefinition);
      rootWidgetAction();
      _addWidgetActionStack = null;
      return this;
    }

    public void AddContainerWidget(IContainerDefinition containerDefinition, params Action[] childWidgetActions)
    {
      // The container goes into the current target before its own children target is pushed. Each
      // child action then adds into the container, and the Pop restores the parent target so that
      // later siblings land beside the container.
      AddWidget(containerDefinition);
      _addWidgetActionStack.Push(widgetDefinition => containerDefinition.Children.Add(widgetDefinition));
      foreach (var childWidgetAction in childWidgetActions)
      {
        childWidgetAction();
      }
      _addWidgetActionStack.Pop();
    }

    public void AddContainerWidget<TContainerDefinition>(ContainerViewModel<TContainerDefinition> containerViewModel, params Action[] childWidgetActions) where TContainerDefinition : IContainerDefinition
    {
      // The wrapper's Children list collects the definitions added by the child actions, while the
      // wrapped container view model itself stays unchanged.
      var wrappedContainerDefinition = WrapExistingContainerWidget(containerViewModel);
      AddWidget(wrappedContainerDefinition);
      _addWidgetActionStack.Push(widgetDefinition => wrappedContainerDefinition.Children.Add(widgetDefinition));
      foreach (var childWidgetAction in childWidgetActions)
      {
        childWidgetAction();
      }
      _addWidgetActionStack.Pop();
    }

    public void AddWidget(IBaseWidgetDefinition widgetDefinition)
    {
      _addWidgetActionStack.Peek()(widgetDefinition);
    }

    public void AddWidget(WidgetViewModel widgetViewModel)
    {
      AddWidget(WrapExistingWidget(widgetViewModel));
    }

    public void AddControlContainerWidget(params Action[] controlActions)
    {
      // The control container is wrapped and added at the current target first; controls added by
      // the following actions become factories inside it, and the field is reset to null
      // afterwards.
      _currentControlContainer = new ControlContainerViewModel();
      var widgetDefinition = WrapExistingWidget(_currentControlContainer);
      AddWidget(widgetDefinition);
      foreach (var controlAction in controlActions)
      {
        controlAction();
      }
      _currentControlContainer = null;
    }

    public void AddControl(Func<ICrossControlFactory, ICrossControl> controlFunc)
    {
      // Defers the call: controlFunc receives the configurator's cross control factory only when
      // the resulting factory is invoked, not at configuration time.
      AddControl(() => controlFunc(_crossControlFactory));
    }

    public void AddControl(Func<ICrossControl> controlFunc)
    {
      // Inside AddControlContainerWidget the factory joins the current container; otherwise each
      // control gets its own SingleControlContainerViewModel widget at the current target.
      if (_currentControlContainer != null)
      {
        _currentControlContainer.ControlFactories.Add(controlFunc);
        return;
      }

      AddWidget(new SingleControlContainerViewModel(controlFunc));
    }

    private IBaseWidgetDefinition WrapExistingWidget(WidgetViewModel widgetViewModel)
    {
      return _existingWidgetFactory.CreateDefinitionForWidget(widgetViewModel);
    }

    private IContainerDefinition WrapExistingContainerWidget<T>(ContainerViewModel<T> containerViewModel) where T : IContainerDefinition
    {
      return _existingWidgetFactory.CreateDefinitionForContainerWidget(containerViewModel);
    }

    internal IFormViewModel Construct()
    {
      // Without an app id, "dorvalin.internal" is used, giving the form id
      // "dorvalin.internal.CustomForm" and the default intent "dorvalin.internal.ShowCustomForm".
      var trimmedAppId = string.IsNullOrEmpty(_appId) ? "dorvalin.internal" : _appId;
      // The form gets an empty events definition and exactly one state, Read, which carries all
      // header and content configured above.
      var formDefinition = new FormDefinition($"{trimmedAppId}.CustomForm", trimmedAppId)
      {
        Context = ConstructContext(),
        Events = new FormEventsDefinition(),
        States = new Dictionary<FormState, StateDefinition>
        {
          {FormState.Read, _stateDefinition}
        }
      };

      // An intent set with WithIntentDefinition wins; only the default intent is derived from the
      // app id.
      var intentDefinition = _intentDefinition ?? new IntentDefinition($"{trimmedAppId}.ShowCustomForm");

      // The existing widget factory is passed along so the form can turn wrapper definitions back
      // into the original view models.
      var customFormViewModel = _formViewModelFactory.CreateCustomForm(formDefinition, intentDefinition, _primaryContextItemImport, _formParameters, _existingWidgetFactory);
      // The style is overridden only when WithStyle was called; otherwise whatever the factory set
      // is kept.
      if (_formStyle.HasValue)
        customFormViewModel.Style = _formStyle.Value;

      return customFormViewModel;
    }

    private ContextDefinition ConstructContext()
    {
      var result = new ContextDefinition();
      // With no primary context item the context stays empty; otherwise the item's definition is
      // registered under its import name.
      if (_primaryContextItemImport != null)
      {
        result.Add(_primaryContextItemImport.ImportName, _primaryContextItemImport.ContextItem.Definition, true, true);
      }

      return result;
    }

    /// <summary>
    /// Reports precedence over default widget creation. TryCreate accepts only wrapper definitions
    /// and returns the wrapped view model as is; for any other definition it returns false with a
    /// null widget.
    /// </summary>
    private class ExistingWidgetFactory : ICustomWidgetFactory
    {
      public bool HasPrecedenceOverDefaultWidgetCreation => true;

      public bool TryCreate<TWidgetDefinition>(TWidgetDefinition widgetDefinition, IFormViewModel formViewModel, out WidgetViewModel widgetViewModel) where TWidgetDefinition : class, IBaseWidgetDefinition
      {
        if (widgetDefinition is ExistingWidgetDefinition existingWidgetDefinition)
        {
          widgetViewModel = existingWidgetDefinition.WidgetViewModel;
          return true;
        }

        widgetViewModel = null;
        return false;
      }

      public IBaseWidgetDefinition CreateDefinitionForWidget(WidgetViewModel widgetViewModel)
      {
        return new ExistingWidgetDefinition(widgetViewModel);
      }

      public IContainerDefinition CreateDefinitionForContainerWidget<T>(ContainerViewModel<T> containerViewModel) where T : IContainerDefinition
      {
        return new ExistingContainerWidgetDefinition(containerViewModel);
      }

      private class ExistingWidgetDefinition : IBaseWidgetDefinition
      {
        public ExistingWidgetDefinition(WidgetViewModel widgetViewModel)
        {
          WidgetViewModel = widgetViewModel;
        }

        public string Name { get; set; }
        public WidgetViewModel WidgetViewModel { get; }
      }

      /// <summary>
      /// Takes any WidgetViewModel through the base constructor; its Children list starts empty and
      /// collects the definitions added while the container's child actions run.
      /// </summary>
      private class ExistingContainerWidgetDefinition : ExistingWidgetDefinition, IContainerDefinition
      {
        public ExistingContainerWidgetDefinition(WidgetViewModel widgetViewModel) : base(widgetViewModel)
        {
        }

        public ConditionProperty Visibility { get; set; }
        public ConditionProperty Enablement { get; set; }
        public ConditionProperty ReadOnly { get; set; }
        public bool Focus { get; set; }

        public IList<IBaseWidgetDefinition> Children { get; set; } = new List<IBaseWidgetDefinition>();
      }
    }
  }
}
