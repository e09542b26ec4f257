using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.Field;

namespace DorvaLin.Core.Framework.Widget
{
    internal sealed class WidgetViewModelFactory : IWidgetViewModelFactory
    {
        private readonly IWidgetViewModelTypeResolver _widgetViewModelTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;
        private readonly IFieldWidgetViewModelFactory _fieldWidgetViewModelFactory;
        private readonly IContextMatcher _contextMatcher;
        private readonly IConditionHandlerRepository _conditionHandlerRepository;

        private static readonly ILogger Logger = LogManager.Get<WidgetViewModelFactory>();

        public WidgetViewModelFactory(
            IWidgetViewModelTypeResolver widgetViewModelTypeResolver,
            IAppConstructFactory appConstructFactory,
            IFieldWidgetViewModelFactory fieldWidgetViewModelFactory,
            IContextMatcher contextMatcher,
            IConditionHandlerRepository conditionHandlerRepository)
        {
            _widgetViewModelTypeResolver = widgetViewModelTypeResolver;
            _appConstructFactory = appConstructFactory;
            _conditionHandlerRepository = conditionHandlerRepository;
            _fieldWidgetViewModelFactory = fieldWidgetViewModelFactory;
            _contextMatcher = contextMatcher;
        }

        /// <summary>
        /// Creates a <see cref="WidgetViewModel"/> based on the specified widget definition.
        /// </summary>
        public WidgetViewModel CreateWidgetViewModel(IBaseWidgetDefinition widgetDefinition, IFormViewModel formViewModel, IContext customContext = null, FormState? modeOverride = null, ICustomWidgetFactory customWidgetFactory = null)
        {
            // An explicit context takes precedence over the form's context; both may be null when
            // there is no form.
            var context = customContext ?? formViewModel?.Context;
            return CreateWidgetViewModelInternal(widgetDefinition, formViewModel, context, modeOverride, customWidgetFactory);
        }

        private WidgetViewModel CreateWidgetViewModelInternal(IBaseWidgetDefinition widgetDefinition,
            IFormViewModel formViewModel, IContext context, FormState? modeOverride, ICustomWidgetFactory customWidgetFactory)
        {
            // Children are created before the parent, and a child that yields null is dropped, so
            // the parent only ever receives available children.
            IReadOnlyList<WidgetViewModel> childViewModels = CreateChildViewModels(widgetDefinition, formViewModel, context, modeOverride, customWidgetFactory);

            var widgetViewModel = CreateViewModel(widgetDefinition, formViewModel, context, customWidgetFactory);

            if (widgetViewModel == null)
            {
                // corresponds to WidgetDisplayClassMatcher.IsAvailable and the selection in cascade layer
                // where DefaultLayoutOptionSelectorFactory specifies elementDefinition as excludeDefinition for widget layout options
                return null;
            }

            // The mode is set before Initialize, so overrides of Initialize already see the
            // overridden mode.
            if (modeOverride.HasValue)
            {
                widgetViewModel.Mode = modeOverride.Value;
            }

            widgetViewModel.Initialize(widgetDefinition, formViewModel);

            // Must follow Initialize, because conditions need BaseDefinition and OwnerForm.
            widgetViewModel.InitializeConditions(_conditionHandlerRepository);

            // Children are created in every case but are attached only to parents that accept them
            // and only when there is at least one child.
            if (widgetViewModel is IAutoCreateChildrenWidgetViewModel autoCreateChildrenWidgetViewModel &&
                childViewModels.Any())
            {
                autoCreateChildrenWidgetViewModel.SetChildren(childViewModels);
            }

            return widgetViewModel;
        }

        private IReadOnlyList<WidgetViewModel> CreateChildViewModels(IBaseWidgetDefinition parentWidgetDefinition, IFormViewModel formViewModel, IContext context, FormState? modeOverride, ICustomWidgetFactory customWidgetFactory)
        {
            // If the children cannot be collected, the exception propagates to the caller; only
            // CreateMatchingViewModel logs and swallows errors.
            var childDefinitions = parentWidgetDefinition.CollectChildren();

            List<WidgetViewModel> childViewModels = null;
            foreach (var childDefinition in childDefinitions)
            {
                WidgetViewModel childViewModel = CreateWidgetViewModelInternal(childDefinition, formViewModel,
                    context, modeOverride, customWidgetFactory);
                if (childViewModel == null)
                {
                    continue;
                }

                if (childViewModels == null)
                {
                    childViewModels = new List<WidgetViewModel>();
                }

                childViewModels.Add(childViewModel);
            }

            // A shared empty array avoids allocating a list for the common case of a leaf widget.
            return childViewModels ?? (IReadOnlyList<WidgetViewModel>)Array.Empty<WidgetViewModel>();
        }

        private WidgetViewModel CreateViewModel(IBaseWidgetDefinition widgetDefinition,
            IFormViewModel formViewModel, IContext context, ICustomWidgetFactory customWidgetFactory)
        {
            // With precedence, the custom factory is tried first and the default creation is the
            // fallback; without it, the default is tried first and the custom factory only fills
            // in where the default yields null.
            if (customWidgetFactory != null)
            {
                if (customWidgetFactory.HasPrecedenceOverDefaultWidgetCreation)
                {
                    if (customWidgetFactory.TryCreate(widgetDefinition, formViewModel, out WidgetViewModel customWidgetViewModel)) 
                    {
                        return customWidgetViewModel;
                    }

                    return CreateMatchingViewModel(widgetDefinition, formViewModel, context);
                }
                else
                {
                    WidgetViewModel defaultWidgetViewModel = CreateMatchingViewModel(widgetDefinition, formViewModel,
                        context);
                    if (defaultWidgetViewModel == null)
                    {
                        if (customWidgetFactory.TryCreate(widgetDefinition, formViewModel, out WidgetViewModel customWidgetViewModel))
                        {
                            return customWidgetViewModel;
                        }
                    }
                    else
                    {
                        return defaultWidgetViewModel;
                    }
                }

                return null;
            }
            else
            {
                WidgetViewModel defaultWidgetViewModel = CreateMatchingViewModel(widgetDefinition, formViewModel,
                    context);
                return defaultWidgetViewModel;
            }
        }

        private WidgetViewModel CreateMatchingViewModel(
            IBaseWidgetDefinition widgetDefinition, IFormViewModel formViewModel, IContext context)
        {
            try
            {
                // Assumes all field widgets to be dynamically defined.
                if (widgetDefinition is IFieldWidgetDefinition fieldWidgetDefinition)
                {
                    // Uses formViewModel.Mode, not a mode override; a null form throws here, and
                    // that exception is logged and turns into null.
                    return _fieldWidgetViewModelFactory.Create(fieldWidgetDefinition, formViewModel.Mode, context);
                }

                if (widgetDefinition is IToolbarCommandButtonDefinition toolbarButtonDefinition)
                {
                    // A toolbar button whose command context does not match the form's context and
                    // mode is left out by returning null.
                    if (!_contextMatcher.Matches(context, formViewModel.Mode, toolbarButtonDefinition.Command?.Context))
                    {
                        return null;
                    }
                }

                var widgetViewModelType = _widgetViewModelTypeResolver.Resolve(widgetDefinition);
                return widgetViewModelType == null ? null : _appConstructFactory.Create<WidgetViewModel>(widgetViewModelType);
            }
            catch (Exception exception)
            {
                // Any creation failure is logged and treated as "no widget", so one bad definition
                // does not stop its siblings from being built.
                Logger.Error($"Failed to create widget {widgetDefinition.GetType().Name}.", exception);
                return null;
            }
        }
    }
}
