/*
 * Builds navigation requests that open a search form, where a user picks an object to link to a
 * source data object. Each factory call captures the source form, source object and target type in
 * a fresh builder. The entry point only decides which link definition and link field get recorded;
 * callers then chain options and call BuildAsync. BuildAsync resolves a search intent from an
 * explicit property, a fixed table or naming heuristics checked against the intent repository,
 * then picks one of three routes: a fallback custom form, a custom form with a provider-supplied
 * context item, or a standard intent navigation. Every route carries the same form parameters, the
 * builder's title, an optional query applied on form load, and a dismissal handler that hands the
 * selection to the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    /// <summary>
    /// Each Create method returns a new builder, so options set on one builder never carry over
    /// into another navigation request.
    /// </summary>
    public class LinkSearchNavigationFactory : ILinkSearchNavigationFactory
    {
        /// <summary>
        /// These dependencies are held here only to be handed unchanged to every builder that
        /// CreateBuilder makes.
        /// </summary>
        readonly IIntentDefinitionRepository _intentDefinitionRepository;
        readonly ISpecialLinkSearchConfigurationProvider _specialLinkSearchConfigurationProvider;
        readonly IContextItemFactory _contextItemFactory;
        readonly INavigationDecisionService _navigationDecisionService;
        readonly ICustomFormNavigationFactory _customFormNavigationFactory;
        readonly IFeatureSet _featureSet;

        public LinkSearchNavigationFactory(
            IIntentDefinitionRepository intentDefinitionRepository,
            ISpecialLinkSearchConfigurationProvider specialLinkSearchConfigurationProvider,
            IContextItemFactory contextItemFactory,
            INavigationDecisionService navigationDecisionService,
            ICustomFormNavigationFactory customFormNavigationFactory,
            IFeatureSet featureSet)
        {
            _intentDefinitionRepository = intentDefinitionRepository;
            _specialLinkSearchConfigurationProvider = specialLinkSearchConfigurationProvider;
            _contextItemFactory = contextItemFactory;
            _navigationDecisionService = navigationDecisionService;
            _customFormNavigationFactory = customFormNavigationFactory;
            _featureSet = featureSet;
        }

        /// <summary>
        /// A general link records neither a link definition nor a link field, so BuildAsync skips
        /// the provider's default filter and custom context item, which both require a link field.
        /// </summary>
        public ILinkSearchNavigationBuilder CreateForGeneralLink(IFormViewModel sourceForm, ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType)
        {
            return CreateBuilder(sourceForm, sourceCoreDataObject, targetObjectType)
                .ForGeneralLink();
        }

        /// <summary>
        /// Records only the link definition; with no link field name, the provider is never
        /// consulted, and the custom form title has no field caption to fall back to.
        /// </summary>
        public ILinkSearchNavigationBuilder CreateForLinkDefinition(IFormViewModel sourceForm, ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType, ICoreLinkDefinition linkDefinition)
        {
            return CreateBuilder(sourceForm, sourceCoreDataObject, targetObjectType)
                .ForLinkDefinition(linkDefinition);
        }

        /// <summary>
        /// The only entry point that records a source link field name, which enables the
        /// provider-based query and context item and the field-caption title fallback in
        /// BuildAsync.
        /// </summary>
        public ILinkSearchNavigationBuilder CreateForLinkField(IFormViewModel sourceForm, ICoreDataObject sourceCoreDataObject, FieldName sourceLinkFieldName, ObjectType targetObjectType, ICoreLinkDefinition linkDefinition)
        {
            return CreateBuilder(sourceForm, sourceCoreDataObject, targetObjectType)
                .ForLinkField(sourceLinkFieldName, linkDefinition);
        }

        LinkSearchNavigationBuilder CreateBuilder(IFormViewModel sourceForm, ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType)
        {
            return new LinkSearchNavigationBuilder(
                _intentDefinitionRepository,
                _specialLinkSearchConfigurationProvider,
                _contextItemFactory,
                _navigationDecisionService,
                _customFormNavigationFactory,
                _featureSet,
                sourceForm,
                sourceCoreDataObject,
                targetObjectType);
        }

        /// <summary>
        /// Mutable fluent builder: each For and With method overwrites its field and returns the
        /// same instance, so the last call of a given method wins.
        /// </summary>
        private class LinkSearchNavigationBuilder : ILinkSearchNavigationBuilder
        {
            /// <summary>
            /// Object type names with a fixed search intent id. A hit here is returned without
            /// asking the repository, whereas names missing from the table go through
            /// FindDefaultIntentId, which only returns ids the repository knows.
            /// </summary>
            static readonly Dictionary<ObjectTypeName, string> KnownLinkSearchIntentIds = new Dictionary<ObjectTypeName, string>
            {
                { (ObjectTypeName)"BSPRODUCT", "garritor.product.OpenLinkProductSearch" },
                { (ObjectTypeName)"BSPRODUCTGROUP", "garritor.productgroup.OpenLinkProductGroupSearch" },
                { (ObjectTypeName)"BSVOUCHER", "garritor.receipts.OpenLinkReceiptSearch" },
                { (ObjectTypeName)"DOCUMENT", "garritor.document.OpenLinkFieldDocumentSearch" },
                { (ObjectTypeName)"EMAILSTORE", "garritor.email.OpenLinkEmailSearch" },
                { (ObjectTypeName)"GWOPPORTUNITY", "garritor.opportunity.OpenLinkOpportunitySearch" },
                { (ObjectTypeName)"GWPHONECALL", "garritor.phonecall.OpenLinkPhonecallSearch" },
                { (ObjectTypeName)"GWQUESTIONAIRE", "garritor.questionaire.OpenLinkSurveySearch" },
                { (ObjectTypeName)"ITDPRODUSAGE", "garritor.productusage.OpenLinkProductUsageSearch" },
                { (ObjectTypeName)"ITDSA", "garritor.serviceagreement.OpenLinkServiceAgreementSearch" },
                { (ObjectTypeName)"ITDSPESEN", "garritor.expenses.OpenLinkExpensesSearch" },
                { (ObjectTypeName)"ITDTIME", "garritor.time.OpenLinkTimerecordSearch" }
            };

            readonly IIntentDefinitionRepository _intentDefinitionRepository;
            readonly ISpecialLinkSearchConfigurationProvider _specialLinkSearchConfigurationProvider;
            readonly IContextItemFactory _contextItemFactory;
            readonly INavigationDecisionService _navigationDecisionService;
            readonly ICustomFormNavigationFactory _customFormNavigationFactory;
            readonly IFeatureSet _featureSet;

            readonly IFormViewModel _sourceForm;
            readonly ICoreDataObject _sourceCoreDataObject;
            readonly ObjectType _targetObjectType;

            /// <summary>
            /// Set only by ForLinkDefinition or ForLinkField; stays null for a general link.
            /// </summary>
            ICoreLinkDefinition _linkDefinition;
            /// <summary>
            /// Non-null only after ForLinkField; several branches test it to decide whether
            /// link-field behaviour applies.
            /// </summary>
            FieldName _sourceLinkFieldName;
            /// <summary>
            /// Explicit intent chosen by the caller; when null, BuildAsync falls back to
            /// GetDefaultIntentProperty.
            /// </summary>
            IntentProperty _linkSearchIntentProperty;
            /// <summary>
            /// Caller-supplied query; in the standard route it takes precedence over the provider's
            /// default filter, and it is the only query the custom form routes apply.
            /// </summary>
            Query _searchQuery;
            LinkSearchFormCallback _callback;
            string _title;

            /// <summary>
            /// True unless WithCreationDisabled runs, either from the caller or from BuildAsync
            /// itself.
            /// </summary>
            bool _allowCreate = true;

            public LinkSearchNavigationBuilder(
                IIntentDefinitionRepository intentDefinitionRepository,
                ISpecialLinkSearchConfigurationProvider specialLinkSearchConfigurationProvider,
                IContextItemFactory contextItemFactory,
                INavigationDecisionService navigationDecisionService,
                ICustomFormNavigationFactory customFormNavigationFactory,
                IFeatureSet featureSet,
                IFormViewModel sourceForm,
                ICoreDataObject sourceCoreDataObject,
                ObjectType targetObjectType)
            {
                _intentDefinitionRepository = intentDefinitionRepository;
                _specialLinkSearchConfigurationProvider = specialLinkSearchConfigurationProvider;
                _contextItemFactory = contextItemFactory;
                _navigationDecisionService = navigationDecisionService;
                _customFormNavigationFactory = customFormNavigationFactory;
                _featureSet = featureSet;
                _sourceForm = sourceForm;
                _sourceCoreDataObject = sourceCoreDataObject;
                _targetObjectType = targetObjectType;
            }

            public ILinkSearchNavigationBuilder ForGeneralLink()
            {
                return this;
            }

            public ILinkSearchNavigationBuilder ForLinkDefinition(ICoreLinkDefinition linkDefinition)
            {
                _linkDefinition = linkDefinition;
                return this;
            }

            public ILinkSearchNavigationBuilder ForLinkField(FieldName sourceLinkFieldName, ICoreLinkDefinition linkDefinition)
            {
                _sourceLinkFieldName = sourceLinkFieldName;
                _linkDefinition = linkDefinition;
                return this;
            }

            public ILinkSearchNavigationBuilder WithLinkSearchIntent(IntentProperty linkSearchIntentProperty)
            {
                _linkSearchIntentProperty = linkSearchIntentProperty;
                return this;
            }

            public ILinkSearchNavigationBuilder WithQuery(Query searchQuery)
            {
                _searchQuery = searchQuery;
                return this;
            }

            public ILinkSearchNavigationBuilder WithCreationDisabled()
            {
                _allowCreate = false;
                return this;
            }

            public ILinkSearchNavigationBuilder WithTitle(string title)
            {
                _title = title;
                return this;
            }

            public ILinkSearchNavigationBuilder WithCallback(LinkSearchFormCallback linkSearchCallback)
            {
                _callback = linkSearchCallback;
                return this;
            }

            /// <summary>
            /// Chooses between three routes. It may also switch _allowCreate off, so the builder's
            /// state after the call can differ from its state before.
            /// </summary>
            public async Task<NavigationRequest> BuildAsync()
            {
                // Must run before any route builds LinkSearchFormParameters, which reads
                // _allowCreate. A null source form skips this, because the null-conditional yields
                // null rather than Edit.
                if (_sourceForm?.Mode == FormState.Edit && !_featureSet.NestedCreation.IsAvailable)
                {
                    WithCreationDisabled();
                }

                // With no explicit intent, a target type listed in the table gets its fixed id;
                // any other type goes through the heuristic search, which may yield null.
                var intentProperty = _linkSearchIntentProperty ?? GetDefaultIntentProperty(_targetObjectType);

                if (intentProperty == null)
                {
                    // No intent could be resolved, so a generic search form over the target type
                    // is opened instead of failing.
                    return CreateCustomFormNavigation();
                }

                // Tried before the standard route, so a provider-configured context item for the
                // link field takes over from the intent's normal form.
                if (TryCreateNavigationWithCustomContextItem(intentProperty, out var navigationRequest))
                {
                    return navigationRequest;
                }

                return await CreateStandardNavigationAsync(intentProperty);
            }

            /// <summary>
            /// Shared by the standard and custom routes, so every form receives the same source
            /// object, target type, link definition and creation flag.
            /// </summary>
            LinkSearchFormParameters CreateLinkSearchFormParameters()
            {
                return new LinkSearchFormParameters
                {
                    SourceCoreDataObject = _sourceCoreDataObject,
                    TargetObjectType = _targetObjectType,
                    LinkDefinition = _linkDefinition,
                    AllowCreate = _allowCreate
                };
            }

            async Task<NavigationRequest> CreateStandardNavigationAsync(IntentProperty intentProperty)
            {
                // Checked here because table ids and explicit intents were not checked against the
                // repository earlier; the custom context item route has already been tried by this
                // point.
                if (!_intentDefinitionRepository.IntentExists(intentProperty.Id))
                {
                    throw new InvalidNavigationException($"Link search intent id {intentProperty.Id} does not exist.");
                }

                var searchQuery = _searchQuery;
                // The provider's default filter is requested only when the caller gave no query
                // and the builder came from ForLinkField.
                if (searchQuery == null
                    && (_sourceLinkFieldName != null))
                {
                    searchQuery = await GetDefaultLinkSearchQueryAsync(_sourceCoreDataObject, _sourceLinkFieldName, _targetObjectType, intentProperty);
                }

                // The source object is exported under a fixed role, so the opened form can reach
                // the object it links from; its context item is created inside the delegate, not
                // at this point.
                var navigationOptions = new NavigationOptions()
                    .WithExportedContext(context => context.ExportWithRole("TO_BE_LINKED", CreateSourceDataObjectContextItem()))
                    .WithFormParameters(formParametersBuilder =>
                    {
                        // The dismissal handler is always registered; ExecuteCallbackAsync itself
                        // does nothing when no callback was set.
                        formParametersBuilder
                            .WithParameter(CreateLinkSearchFormParameters())
                            .WithEventHandler((FormDismissingEvent e) => ExecuteCallbackAsync(e));

                        // The loading handler is added only when a query exists, so without one
                        // the form loads its own default query untouched.
                        if (searchQuery != null)
                        {
                            // Captures the local searchQuery rather than the field, so a default
                            // filter resolved above is applied as well.
                            async Task applySearchQuery(FormLoadingEvent loadingEvent)
                            {
                                await ApplyLinkSearchQueryAsync(loadingEvent.Form, searchQuery);
                            }

                            formParametersBuilder.WithEventHandler((FormLoadingEvent e) => applySearchQuery(e));
                        }

                        // Unlike the custom form routes, there is no fallback to the link field's
                        // caption here.
                        if (_title != null)
                        {
                            formParametersBuilder.WithParameter(new TitleFormParameter(_title));
                        }
                    });

                // The decision service may return null; that case is turned into an exception, so
                // callers get either a request or an error.
                var navigationRequest = _navigationDecisionService.CreateNavigationRequest(_sourceForm, intentProperty, navigationOptions);

                if (navigationRequest == null)
                {
                    throw new InvalidNavigationException("Link search navigation not possible.");
                }

                return navigationRequest;
            }

            /// <summary>
            /// Bridges the form's dismissing event to the builder's callback for every route.
            /// </summary>
            async Task ExecuteCallbackAsync(FormDismissingEvent dismissingEvent)
            {
                if (_callback != null)
                {
                    ICoreDataObject linkSearchSelection = null;

                    // The selection stays null when the form closed without a result or with a
                    // result of another type; the callback still runs and receives the cancel
                    // flag.
                    if (dismissingEvent.Result != null
                        && dismissingEvent.Result.TryGetResultObject<DataObjectResult>(out var dataObjectResult))
                    {
                        linkSearchSelection = dataObjectResult.CoreDataObject;
                    }

                    await _callback(new LinkSearchFormSelection(linkSearchSelection, dismissingEvent.Cancel));
                }
            }

            /// <summary>
            /// Built from the source object's own type, not the target type, because the exported
            /// item describes the object being linked from.
            /// </summary>
            DataObjectContextItem CreateSourceDataObjectContextItem()
            {
                var definition = new DataObjectContextItemDefinition(_sourceCoreDataObject.ObjectType);

                var contextItem = _contextItemFactory.CreateContextItem<DataObjectContextItem>(definition);

                contextItem.InitializeFromDataObject(_sourceCoreDataObject, false);

                return contextItem;
            }

            /// <summary>
            /// A null or empty id yields null, which BuildAsync treats as no intent and answers
            /// with the fallback custom form.
            /// </summary>
            IntentProperty GetDefaultIntentProperty(ObjectType objectType)
            {
                var id = GetDefaultIntentId(objectType.Name);

                return string.IsNullOrEmpty(id) ? null : new IntentProperty(id);
            }

            string GetDefaultIntentId(ObjectTypeName objectTypeName)
            {
                if (KnownLinkSearchIntentIds.TryGetValue(objectTypeName, out var id))
                {
                    return id;
                }

                // The table missed, so the naming heuristics are tried against the repository.
                return FindDefaultIntentId((string)objectTypeName);
            }

            /// <summary>
            /// Candidates come in GetIntentIdHeuristics order and empty ones are skipped without a
            /// lookup. The first candidate the repository finds wins, and null is returned when
            /// none match.
            /// </summary>
            string FindDefaultIntentId(string objectTypeName)
            {
                foreach (var heuristic in GetIntentIdHeuristics())
                {
                    var id = heuristic(objectTypeName);

                    if (!string.IsNullOrEmpty(id))
                    {
                        var intentDefinition = _intentDefinitionRepository.FindIntent(id).FirstOrDefault();

                        if (intentDefinition != null)
                        {
                            // Returns the definition's own id rather than the candidate string
                            // that found it.
                            return intentDefinition.Id;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Order matters, since the first match wins. Type-qualified ids come before bare ones;
            /// within each group the order is raw name, camel case, then camel case without the
            /// first segment. For GW_PHONE_CALL the candidates are
            /// GW_PHONE_CALL.OpenLinkGW_PHONE_CALLSearch, GW_PHONE_CALL.OpenLinkGwPhoneCallSearch,
            /// GW_PHONE_CALL.OpenLinkPhoneCallSearch, and then the same three without the type
            /// prefix.
            /// </summary>
            IEnumerable<Func<string, string>> GetIntentIdHeuristics()
            {
                yield return IntentId_WithObjectType;
                yield return CamelCaseIntentId_WithObjectType;
                yield return CamelCaseIntentIdWithoutPrefix_WithObjectType;
                yield return IntentId_Simple;
                yield return CamelCaseIntentId_Simple;
                yield return CamelCaseIntentIdWithoutPrefix_Simple;
            }

            string IntentId_WithObjectType(string objectTypeName)
            {
                return ComposeIntentIdWithObjectType(objectTypeName, objectTypeName);
            }

            string CamelCaseIntentId_WithObjectType(string objectTypeName)
            {
                return ComposeIntentIdWithObjectType(objectTypeName, ConvertToUpperCamelCase(objectTypeName));
            }

            string CamelCaseIntentIdWithoutPrefix_WithObjectType(string objectTypeName)
            {
                return ComposeIntentIdWithObjectType(objectTypeName, ConvertToUpperCamelCaseWithoutPrefix(objectTypeName));
            }

            string IntentId_Simple(string objectTypeName)
            {
                return ComposeIntentIdWithoutObjectType(objectTypeName);
            }

            string CamelCaseIntentId_Simple(string objectTypeName)
            {
                return ComposeIntentIdWithoutObjectType(ConvertToUpperCamelCase(objectTypeName));
            }

            string CamelCaseIntentIdWithoutPrefix_Simple(string objectTypeName)
            {
                return ComposeIntentIdWithoutObjectType(ConvertToUpperCamelCaseWithoutPrefix(objectTypeName));
            }

            /// <summary>
            /// Returns null when the part is null or empty, so FindDefaultIntentId skips the
            /// candidate; the object type name is used verbatim as the prefix.
            /// </summary>
            static string ComposeIntentIdWithObjectType(string objectTypeName, string intentPart)
            {
                return string.IsNullOrEmpty(intentPart) ? null : $"{objectTypeName}.OpenLink{intentPart}Search";
            }

            /// <summary>
            /// Same null rule as above, with no type prefix, for intents named without their object
            /// type.
            /// </summary>
            static string ComposeIntentIdWithoutObjectType(string intentPart)
            {
                return string.IsNullOrEmpty(intentPart) ? null : $"OpenLink{intentPart}Search";
            }

            /// <summary>
            /// Underscores are dropped and make the next character upper case, and every other
            /// character is lowered. For example, GW_PHONE_CALL gives GwPhoneCall, repeated
            /// underscores add nothing, and an empty string gives an empty string.
            /// </summary>
            static string ConvertToUpperCamelCase(string id)
            {
                var sb = new StringBuilder(id.Length);
                var shouldUpper = true;

                foreach (var c in id)
                {
                    if (c == '_')
                    {
                        // A trailing underscore only sets the flag, so it leaves no trace in the
                        // result.
                        shouldUpper = true;
                    }
                    else
                    {
                        if (shouldUpper)
                        {
                            sb.Append(char.ToUpperInvariant(c));
                            shouldUpper = false;
                        }
                        else
                        {
                            sb.Append(char.ToLowerInvariant(c));
                        }
                    }
                }

                return sb.ToString();
            }

            /// <summary>
            /// Drops everything up to and including the first underscore, then camel-cases the
            /// rest. For example, GW_PHONE_CALL gives PhoneCall. A name with no underscore, or
            /// whose first underscore is its last character, gives null, so that heuristic is
            /// skipped.
            /// </summary>
            static string ConvertToUpperCamelCaseWithoutPrefix(string id)
            {
                var firstUnderscoreIndex = id.IndexOf('_');

                return firstUnderscoreIndex < 0 || firstUnderscoreIndex == id.Length - 1
                    ? null
                    : ConvertToUpperCamelCase(id.Substring(firstUnderscoreIndex + 1));
            }

            /// <summary>
            /// Wraps the provider's filter in an otherwise empty query; a null filter means no
            /// query, so no loading handler gets registered.
            /// </summary>
            async Task<Query> GetDefaultLinkSearchQueryAsync(ICoreDataObject sourceCoreDataObject, FieldName sourceLinkFieldName, ObjectType targetObjectType, IntentProperty intentProperty)
            {
                var filter = await _specialLinkSearchConfigurationProvider.GetFilterAsync(sourceCoreDataObject, sourceLinkFieldName, targetObjectType, intentProperty);

                return filter == null
                    ? null
                    : new Query()
                    {
                        Filter = filter
                    };
            }

            /// <summary>
            /// Merges the query over the existing query of every mass-data context item in the
            /// opened form's context via QueryUtils.Override. It does nothing for a null query or a
            /// context without such items, and it completes synchronously.
            /// </summary>
            Task ApplyLinkSearchQueryAsync(IFormViewModel linkSearchForm, Query searchQuery)
            {
                if (searchQuery != null)
                {
                    var massDataItems = linkSearchForm.Context.GetContextItemsOfType<IMassDataContextItemWithQuery>();

                    foreach (var massDataContextItem in massDataItems)
                    {
                        massDataContextItem.Query = QueryUtils.Override(massDataContextItem.Query, searchQuery, true);
                    }
                }

                return Task.CompletedTask;
            }

            /// <summary>
            /// Succeeds only for a link field for which the provider has a context item matching
            /// this source object, field, target type and intent. Otherwise it leaves the request
            /// null, and BuildAsync continues with the standard route.
            /// </summary>
            bool TryCreateNavigationWithCustomContextItem(IntentProperty intentProperty, out NavigationRequest navigationRequest)
            {
                navigationRequest = null;

                if (_sourceLinkFieldName == null)
                {
                    return false;
                }

                if (!_specialLinkSearchConfigurationProvider.TryGetContextItem(_sourceCoreDataObject, _sourceLinkFieldName, _targetObjectType, intentProperty, out var contextItem))
                {
                    return false;
                }

                // The configured context item replaces the normal intent's content, so a minimal
                // Default definition carrying only the id is built for the custom form.
                var intentDefinition = new IntentDefinition(intentProperty.Id)
                {
                    Type = IntentType.Default
                };

                var formContent = CreateCustomFormContent(intentDefinition, contextItem);

                // Goes through the custom form factory rather than the decision service, so the
                // intent does not need to exist in the repository on this route.
                navigationRequest = _customFormNavigationFactory.Create(_sourceForm, formContent);

                return true;
            }

            /// <summary>
            /// Used when no intent was resolved: it pairs a fixed internal intent with a mass-data
            /// context item over the target type. If either cannot be obtained, it throws
            /// InvalidNavigationException.
            /// </summary>
            NavigationRequest CreateCustomFormNavigation()
            {
                if (!_intentDefinitionRepository.TryGetIntentDefinition("dorvalin.internal.OpenLinkSearch", out var intentDefinition))
                {
                    throw new InvalidNavigationException($"Fallback link search intent not found.");
                }

                var contextItemDefinition = new DataObjectMassDataContextItemDefinition(_targetObjectType);

                var contextItem = _contextItemFactory.CreateContextItem<IMassDataContextItemWithSearch>(contextItemDefinition);

                if (contextItem == null)
                {
                    throw new InvalidNavigationException("Failed to create fallback link search context item.");
                }

                var formContent = CreateCustomFormContent(intentDefinition, contextItem);

                return _customFormNavigationFactory.Create(_sourceForm, formContent);
            }

            /// <summary>
            /// The title falls back to the source link field's caption only when no explicit title
            /// was set and a link field exists; otherwise it stays null. Only the caller's query is
            /// applied here, never the provider's default filter.
            /// </summary>
            LinkSearchCustomFormContent CreateCustomFormContent(IntentDefinition intentDefinition, IMassDataContextItemWithSearch contextItem)
            {
                var searchQuery = _searchQuery;

                // The cast to FormEventHandler gives the conditional expression a type, since null
                // and a lambda have none on their own.
                return new LinkSearchCustomFormContent(intentDefinition,
                                                       CreateLinkSearchFormParameters(),
                                                       contextItem,
                                                       _title ?? (_sourceLinkFieldName == null ? null : _sourceCoreDataObject[_sourceLinkFieldName].Caption),
                                                       searchQuery == null
                                                        ? (FormEventHandler<FormLoadingEvent>)null
                                                        : async loadingEvent => await ApplyLinkSearchQueryAsync(loadingEvent.Form, searchQuery),
                                                       ExecuteCallbackAsync);
            }
        }
    }
}
