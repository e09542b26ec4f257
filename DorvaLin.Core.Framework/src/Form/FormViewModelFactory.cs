/*
 * Builds form view models from form definitions for navigation targets, nested forms, standalone
 * forms, error forms and empty forms. Each entry point first constructs and initializes a view
 * model with a definition and a navigation source. PopulateForm then creates the form's context
 * and the widget tree for the state keyed by the source intent's mode. Extension points inside a
 * form are resolved through a private custom widget factory that calls back into this class. It
 * turns matching contributions into extension forms, populates each one the same way, and wraps
 * them in an ExtensionPointViewModel. Form modifiers run after the widgets are assigned and before
 * the header's inner content is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Extensions;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Extension;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.Framework.Form {
    internal class FormViewModelFactory : IFormViewModelFactory {
        private readonly IContextFactory _contextFactory;
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly IFormModifierService _formModifierService;
        private readonly IContextMatcher _contextMatcher;
        /// <summary>
        /// Built once in the constructor and shared by navigation targets and extension forms, so
        /// extension points in those forms become nested extension forms produced by this same
        /// factory.
        /// </summary>
        private readonly ICustomWidgetFactory _customWidgetFactory;

        public FormViewModelFactory(IContextFactory contextFactory,
                                    IWidgetViewModelFactory widgetViewModelFactory,
                                    IInAppDefinitionRepository inAppDefinitionRepository,
                                    IFormModifierService formModifierService,
                                    IContextMatcher contextMatcher) {
            _contextFactory = contextFactory;
            _widgetViewModelFactory = widgetViewModelFactory;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _formModifierService = formModifierService;
            _contextMatcher = contextMatcher;

            // The delegate is bound to this instance, so extension forms use the same repository,
            // context matcher and modifier service as their host form.
            _customWidgetFactory = new ExtensionPointCustomWidgetFactory(CreateFormExtensionPointWidget);
        }

        // For normal navigation process
        IFormViewModel IFormViewModelFactory.CreateNavigationTargetForm(Transition transition, ContextMatch contextMatch,
                                                                        IFormParameters parameters) {
            // contextMatch may be null; then no exported context reaches the navigation source,
            // and the null match is also handed on to the context factory.
            var formViewModel = ConstructForm(transition.FormDefinition, transition.Intent,
                                              contextMatch?.ExportedContext, parameters);
            // Passing _customWidgetFactory enables extension points for navigation targets; the
            // id-based CreateCustomForm passes null instead.
            PopulateForm(formViewModel, contextMatch, _customWidgetFactory);

            return formViewModel;
        }

        public IFormViewModel CreateNestedForm(IFormViewModel parentForm,
                                               IFormHeaderDefinition headerDefinition,
                                               IBaseWidgetDefinition rootWidgetDefinition,
                                               IntentType? intentTypeOverride = null) {
            // The new GUID is appended to both the parent intent id and the parent form definition
            // id, so each nested form gets ids distinct from its parent and from its siblings.
            var symbolicFormId = Guid.NewGuid().ToString();

            // The mode always comes from the parent; the type comes from intentTypeOverride when
            // it has a value, otherwise from the parent's source intent.
            var intent = new IntentDefinition(parentForm.SourceIntent.Id + symbolicFormId) {
                Mode = parentForm.Mode,
                Type = intentTypeOverride ?? parentForm.SourceIntent.Type
            };

            var formDefinition = new FormDefinition(parentForm.Definition.Id + symbolicFormId, parentForm.InAppId);
            var stateDefinition = new StateDefinition {
                Mode = intent.Mode,
                Header = headerDefinition,
                Content = rootWidgetDefinition
            };
            // The single state is keyed by the intent's mode, which is the key PopulateFormWidgets
            // later reads through SourceIntent.Mode.
            formDefinition.States.Add(stateDefinition.Mode, stateDefinition);
            formDefinition.Context = parentForm.Definition.Context;

            // No exported context or parameters are passed; the context is copied from the parent
            // below rather than built by PopulateFormContext.
            var result = ConstructForm(formDefinition, intent, null, parceled: null);

            // The fallback keeps the key comparison below defined when the parent context has no
            // primary name.
            if (!parentForm.Context.TryGetPrimaryName(out var parentPrimaryName)) {
                parentPrimaryName = string.Empty;
            }

            // Every parent entry is copied by key and value, and the entry whose key equals the
            // parent's primary name is marked primary in the new context.
            var items = parentForm.Context.Select(
                item => new ContextEntry(item.Key, item.Value, item.Key == parentPrimaryName));

            result.Context = _contextFactory.CreateContext(items);

            // No custom widget factory is passed, so extension point definitions in nested content
            // are not handled by this class, and no additional extension content is added.
            PopulateFormWidgets(result, null, false);

            return result;
        }

        // For custom navigation process
        public IFormViewModel CreateCustomForm(string inAppId, string formId,
                                               ContextItemImport contextItemImport = null,
                                               IStandaloneFormContext standaloneFormContext = null) {
            // Both lookups use indexers with no fallback here, so ids that are not found are left
            // to the repository and the Forms collection.
            var formDefinition = _inAppDefinitionRepository[inAppId].Forms[formId];
            // The intent carries the standalone context; its mode and type are whatever
            // IntentDefinition assigns from an id alone.
            var intentDefinition = new StandaloneFormIntentDefinition("dorvalin.internal.OpenStandaloneForm",
                                                                      standaloneFormContext);

            var formViewModel = ConstructForm(formDefinition, intentDefinition, null, parceled: null);
            // With an import, the match has a null exported context, so only the imported items
            // feed context creation; without an import, the context factory receives null.
            var contextMatch = contextItemImport
                == null ? null
                    : ContextMatch.CreateWithImport(exportedContext: null, contextItemImport: contextItemImport);
            // A null custom widget factory means extension points in this form are not resolved
            // into extension forms.
            PopulateForm(formViewModel, contextMatch, null);

            return formViewModel;
        }

        /// <summary>
        /// Unlike the id-based overload, the caller supplies the definition, the intent, the
        /// parameters and any custom widget factory.
        /// </summary>
        public IFormViewModel CreateCustomForm(FormDefinition formDefinition, IntentDefinition sourceIntent,
                                               ContextItemImport contextItemImport = null,
                                               IFormParameters formParameters = null,
                                               ICustomWidgetFactory customWidgetFactory = null) {
            var contextMatch = contextItemImport
                == null ? null
                    : ContextMatch.CreateWithImport(exportedContext: null, contextItemImport: contextItemImport);
            var formViewModel = ConstructForm(formDefinition, sourceIntent, contextMatch?.ExportedContext,
                                              formParameters);

            PopulateForm(formViewModel, contextMatch, customWidgetFactory);

            return formViewModel;
        }

        IFormViewModel IFormViewModelFactory.CreateErrorForm(string errorMessage, IntentDefinition intent) {
            // Error forms always use the fixed ids "error" and "dorvalin" and show only a label
            // with the message inside a frame layout.
            var formDefinition = new FormDefinition(id: "error", inAppId: "dorvalin");

            var stateDefinition = new StateDefinition();

            var frameLayoutDefinition = new FrameLayoutDefinition();
            frameLayoutDefinition.Children.Add(new LabelDefinition { Caption = errorMessage });

            stateDefinition.Content = frameLayoutDefinition;
            // The state is keyed by intent.Mode so PopulateFormWidgets finds it; intent is read
            // here without a null check.
            formDefinition.States.Add(intent.Mode, stateDefinition);

            var formViewModel = ConstructForm(formDefinition, intent, null, parceled: null);

            PopulateForm(formViewModel, contextMatch: null, customWidgetFactory: null);

            return formViewModel;
        }

        IFormViewModel IFormViewModelFactory.CreateEmptyForm() {
            // The form is only constructed and initialized with nulls; no context or widgets are
            // populated.
            return ConstructForm(null, null, null, parceled: null);
        }

        private IFormViewModel ConstructForm(FormDefinition formDefinition,
                                              IntentDefinition sourceIntentDefinition,
                                              IExportedContext exportedContext,
                                              IFormParameters parceled) {
            return ConstructForm<FormViewModel>(formDefinition, sourceIntentDefinition, exportedContext, parceled);
        }

        private TFormViewModel ConstructForm<TFormViewModel>(FormDefinition formDefinition,
                                                             IntentDefinition sourceIntentDefinition,
                                                             IExportedContext exportedContext,
                                                             IFormParameters parceled)
            where TFormViewModel : FormViewModel {
            // The view model is resolved from the IOC container, then initialized with the
            // definition and a FormNavigationSource that bundles intent, exported context and
            // parameters.
            var formViewModel = IOC.Construct<TFormViewModel>();
            var formSource = new FormNavigationSource(sourceIntentDefinition, exportedContext, parceled);
            ((IFormViewModel)formViewModel).Initialize(formDefinition, formSource);

            return formViewModel;
        }

        private void PopulateForm(IFormViewModel formViewModel, ContextMatch contextMatch,
                                  ICustomWidgetFactory customWidgetFactory,
                                  bool isExtensionForm = false) {
            // The context is set first because widget creation can create extension forms, and
            // their context matching reads the host's Context.
            PopulateFormContext(formViewModel, contextMatch);
            PopulateFormWidgets(formViewModel, customWidgetFactory, isExtensionForm);
        }

        private void PopulateFormContext(IFormViewModel formViewModel, ContextMatch contextMatch) {
            var context = _contextFactory.CreateContext(formViewModel.Definition.Context, formViewModel.Mode,
                                                        contextMatch);
            formViewModel.Context = context;
        }

        private void PopulateFormWidgets(IFormViewModel formViewModel, ICustomWidgetFactory customWidgetFactory,
                                         bool isExtensionForm) {
            // Without a source intent the default FormState is the key; States is read with an
            // indexer, so the definition needs a state under that key.
            var formState = formViewModel.SourceIntent?.Mode ?? default(FormState);
            var stateDefinition = formViewModel.Definition.States[formState];

            var rootWidgetViewModel
                = _widgetViewModelFactory.CreateWidgetViewModel(stateDefinition.Content, formViewModel, null, null,
                                                                customWidgetFactory);

            // Fixed content is placed in front of the main content.
            if (stateDefinition.FixedContent != null) {
                rootWidgetViewModel = PopulateFixedFormWidgets(rootWidgetViewModel, stateDefinition.FixedContent,
                                                               formViewModel, customWidgetFactory);
            }

            // Only extension forms get their AdditionalContent, and it is wrapped around the root
            // that already includes any fixed content.
            if (isExtensionForm) {
                rootWidgetViewModel = PopulateAdditionalExtensionFormWidgets(rootWidgetViewModel, stateDefinition,
                                                                              formViewModel, customWidgetFactory);
            }

            // The cast yields null when the header definition produces no HeaderViewModel, which
            // the null-conditional call below allows for.
            var headerWidgetViewModel
                = _widgetViewModelFactory.CreateWidgetViewModel(stateDefinition.Header, formViewModel, null, null,
                                                                customWidgetFactory)
                    as HeaderViewModel;

            formViewModel.SetContents(headerWidgetViewModel, rootWidgetViewModel);

            // FormModifierService has to be called when the widgets are assigned on FormViewModel object
            _formModifierService.OnAfterFormCreated(formViewModel);

            // Note: Inner header must be populated after the modifiers are applied to IHostedHeaderViewModel.
            headerWidgetViewModel?.InitializeContent();
        }

        /// <summary>
        /// Puts fixed content into the root widget when the root supports it; otherwise both go
        /// into a new vertical layout, with the fixed widget added first.
        /// </summary>
        private WidgetViewModel PopulateFixedFormWidgets(WidgetViewModel rootWidgetViewModel,
                                                          IBaseWidgetDefinition fixedWidgetDefinition,
                                                          IFormViewModel formViewModel,
                                                          ICustomWidgetFactory customWidgetFactory) {
            var fixedWidgetViewModel
                = _widgetViewModelFactory.CreateWidgetViewModel(fixedWidgetDefinition, formViewModel, null, null,
                                                                customWidgetFactory);

            // When no widget is created for the fixed definition, the form keeps its original
            // root.
            if (fixedWidgetViewModel == null) {
                return rootWidgetViewModel;
            }

            // A root that owns fixed content takes the widget directly, and the tree shape stays
            // unchanged.
            if (rootWidgetViewModel is IFixedContentOwnerRootWidgetViewModel specialRootWidgetViewModel) {
                specialRootWidgetViewModel.FixedContent = fixedWidgetViewModel;

                return rootWidgetViewModel;
            }

            // If the new layout is not a container, the fixed widget is dropped and the original
            // root is returned.
            var newRootWidgetViewModel
                = _widgetViewModelFactory.CreateWidgetViewModel(new VerticalLayoutDefinition(), formViewModel, null,
                                                                null, customWidgetFactory);
            if (!(newRootWidgetViewModel is IContainerViewModel newRootContainerViewModel)) {
                return rootWidgetViewModel;
            }

            newRootContainerViewModel.AddChild(fixedWidgetViewModel);
            newRootContainerViewModel.AddChild(rootWidgetViewModel);

            return newRootWidgetViewModel;
        }

        private WidgetViewModel PopulateAdditionalExtensionFormWidgets(WidgetViewModel mainRootWidget,
                                                                         StateDefinition stateDefinition,
                                                                         IFormViewModel formViewModel,
                                                                         ICustomWidgetFactory customWidgetFactory) {
            // A null or empty list leaves the root unchanged.
            if (stateDefinition.AdditionalContent == null || !stateDefinition.AdditionalContent.Any()) {
                return mainRootWidget;
            }

            // The wrapper holds the main root first, followed by each additional widget that could
            // be created.
            var presentedAreaWrapperWidget = new ExtensionFormContentContainerViewModel();
            presentedAreaWrapperWidget.AddChild(mainRootWidget);

            foreach (var additionalContentWidgetDefinition in stateDefinition.AdditionalContent) {
                var additionalContentViewModel
                    = _widgetViewModelFactory.CreateWidgetViewModel(additionalContentWidgetDefinition, formViewModel,
                                                                     null, null, customWidgetFactory);
                if (additionalContentViewModel != null) {
                    presentedAreaWrapperWidget.AddChild(additionalContentViewModel);
                }
            }

            // The wrapper counts only if something was added. For example, two additional
            // definitions that both yield null leave one child, so the unwrapped main root is
            // returned.
            return presentedAreaWrapperWidget.Children.Count() > 1 ? presentedAreaWrapperWidget : mainRootWidget;
        }

        /// <summary>
        /// Returns null when no extension form survives, and TryCreate then reports false.
        /// </summary>
        private WidgetViewModel CreateFormExtensionPointWidget(IEnumerable<ExtensionContribution> extensions,
                                                                IFormViewModel hostFormViewModel) {
            var forms = GatherExtensionForms(extensions, hostFormViewModel);

            if (!forms.Any()) {
                return null;
            }

            var viewModel = new ExtensionPointViewModel(extensionForms: forms);

            return viewModel;
        }

        private IFormViewModel[] GatherExtensionForms(IEnumerable<ExtensionContribution> extensionProperties,
                                                       IFormViewModel hostFormViewModel) {
            // A null contribution list counts as empty. Each contribution needs a matching host
            // context, a resolvable form definition, a state with content for the host's mode, and
            // a successful context match. ToArray evaluates the chain once, so the check and the
            // view model share the same forms.
            var avaiableExtensionForms
                = (extensionProperties ?? Enumerable.Empty<ExtensionContribution>())
                    .Where(extensionProperty => MatchesHostContext(extensionProperty.Context, hostFormViewModel))
                    .Select(GetExtensionFormDefinition)
                    .Where(formDefinition => formDefinition != null)
                    .Where(formDefinition => ContainsValidState(hostFormViewModel, formDefinition))
                    .Select(formDefinition => CreateExtensionForm(formDefinition, hostFormViewModel))
                    .Where(formViewModel => formViewModel != null)
                    .ToArray();

            return avaiableExtensionForms;
        }

        private bool MatchesHostContext(ContextMatchProperties extensionContext, IFormViewModel hostFormViewModel) {
            // Compares the extension's context rules against the host's current context and mode.
            return _contextMatcher.Matches(hostFormViewModel.Context, hostFormViewModel.Mode, extensionContext);
        }

        private FormDefinition GetExtensionFormDefinition(ExtensionContribution contribution) {
            // A null contribution or an empty form id yields no definition.
            var extensionFormId = contribution?.ExtensionFormId;

            if (string.IsNullOrEmpty(extensionFormId)) {
                return null;
            }

            // Only the namespace part selects the in-app; the full extension form id is the key in
            // its Forms.
            extensionFormId.ExtractNamespaceAndId(out var inAppNamespace, out _);

            if (string.IsNullOrEmpty(inAppNamespace)
                || !_inAppDefinitionRepository.TryGetInApp(inAppNamespace, out var inAppDefinition)
                || inAppDefinition.Forms == null
                || !inAppDefinition.Forms.TryGetValue(extensionFormId, out var formDefinition)) {
                return null;
            }

            return formDefinition;
        }

        private static bool ContainsValidState(IFormViewModel hostFormViewModel, FormDefinition formDefinition) {
            // The extension needs a state under the host's mode with non-null content, the same
            // mode its intent is given below.
            return formDefinition.States.TryGetValue(hostFormViewModel.Mode, out var stateDefinition)
                && stateDefinition.Content != null;
        }

        private IFormViewModel CreateExtensionForm(FormDefinition extensionFormDefinition,
                                                    IFormViewModel hostFormViewModel) {
            var sourceIntent = CreateExtensionFormIntent(hostFormViewModel);

            var hostSourceExportedContext = hostFormViewModel.Source?.ExportedContext;
            // The extension's context is matched against both the host's exported source context
            // and its current context; on failure no form is created and the contribution is
            // skipped.
            var contextMatch = _contextMatcher.MatchExtensionFormContext(hostSourceExportedContext,
                                                                         hostFormViewModel.Context,
                                                                         extensionFormDefinition.Context);
            if (!contextMatch.Success) {
                return null;
            }

            // Typed construction allows SetupExtensionForm to link the host before population, so
            // the link exists while widgets are created.
            var formViewModel = ConstructForm<ExtensionFormViewModel>(extensionFormDefinition, sourceIntent,
                                                                       contextMatch.ExportedContext, parceled: null);
            formViewModel.SetupExtensionForm(hostFormViewModel);

            // isExtensionForm adds AdditionalContent, and passing _customWidgetFactory lets
            // extension points inside extension forms resolve recursively.
            PopulateForm(formViewModel, contextMatch, _customWidgetFactory, true);

            return formViewModel;
        }

        private IntentDefinition CreateExtensionFormIntent(IFormViewModel hostFormViewModel) {
            var hostSourceIntentDefinition = hostFormViewModel.SourceIntent;

            if (hostSourceIntentDefinition == null) {
                // Without a host intent, only the id is set.
                return new IntentDefinition("dorvalin.internal.OpenExtensionForm");
            }

            // The host's mode and type are copied, so the extension form reads the same state key
            // that ContainsValidState checked; pagesToKeep is 0.
            return new IntentDefinition(id: "dorvalin.internal.OpenExtensionForm",
                                        mode: hostSourceIntentDefinition.Mode,
                                        type: hostSourceIntentDefinition.Type,
                                        pagesToKeep: 0);
        }

        // Custom widget factory for Extension Point
        private class ExtensionPointCustomWidgetFactory : ICustomWidgetFactory {
            private readonly Func<IEnumerable<ExtensionContribution>, IFormViewModel, WidgetViewModel>
                _extensionPointWidgetFactory;

            public ExtensionPointCustomWidgetFactory(
                Func<IEnumerable<ExtensionContribution>, IFormViewModel, WidgetViewModel> extensionPointWidgetFactory) {
                _extensionPointWidgetFactory = extensionPointWidgetFactory;
            }

            public bool HasPrecedenceOverDefaultWidgetCreation => false;

            /// <summary>
            /// Handles extension point definitions and single contribution definitions; any other
            /// definition type returns false with a null widget.
            /// </summary>
            public bool TryCreate<TWidgetDefinition>(TWidgetDefinition widgetDefinition, IFormViewModel formViewModel,
                                                     out WidgetViewModel widgetViewModel)
                where TWidgetDefinition : class, IBaseWidgetDefinition {
                switch (widgetDefinition) {
                    case IExtensionPointDefinition extensionPoint:
                        widgetViewModel
                            = _extensionPointWidgetFactory.Invoke(CreateContributions(extensionPoint), formViewModel);
                        // A null result from the callback, meaning no extension form matched,
                        // turns into false.
                        return widgetViewModel != null;
                    case IExtensionPointContributionDefinition extensionPointContribution:
                        widgetViewModel
                            = _extensionPointWidgetFactory.Invoke(CreateContributions(extensionPointContribution),
                                                                   formViewModel);
                        return widgetViewModel != null;
                }

                widgetViewModel = null;
                return false;
            }

            /// <summary>
            /// A null Extensions list returns null, which GatherExtensionForms treats as empty; the
            /// Select is lazy and runs when the forms are gathered.
            /// </summary>
            private IEnumerable<ExtensionContribution> CreateContributions(IExtensionPointDefinition definition) {
                var extensionProperties = definition.Extensions;

                if (extensionProperties == null) {
                    return null;
                }

                var contributions = extensionProperties.Select(
                    property => new ExtensionContribution(property.ExtensionFormId,
                                                          property.Context));

                return contributions;
            }

            /// <summary>
            /// Yields at most one contribution, using ContributionId as the extension form id, and
            /// nothing when Extension is null.
            /// </summary>
            private IEnumerable<ExtensionContribution> CreateContributions(
                IExtensionPointContributionDefinition definition) {
                if (definition.Extension == null) {
                    yield break;
                }

                yield return new ExtensionContribution(definition.ContributionId, definition.Extension.Context);
            }
        }

        /// <summary>
        /// The shared shape for both definition kinds: a form id plus the context rules a host must
        /// match.
        /// </summary>
        private class ExtensionContribution {
            public string ExtensionFormId { get; }
            public ContextMatchProperties Context { get; }

            public ExtensionContribution(string extensionFormId, ContextMatchProperties context) {
                ExtensionFormId = extensionFormId;
                Context = context;
            }
        }
    }
}
