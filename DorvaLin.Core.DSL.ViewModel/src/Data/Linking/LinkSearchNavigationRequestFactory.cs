/*
 * Builds the navigation request that opens a link-search form, either for a target object type or
 * for an explicit intent. The target-type overloads first resolve an intent id: a fixed exception
 * table is checked first, then a repository intent lookup by name, then a naming-scheme fallback.
 * Every overload passes the intent to CreateNavigationRequest and throws
 * InvalidNavigationException if that returns null. The request carries LinkSearchFormParameters
 * and two form event handlers. One merges an optional search filter into the opened form's
 * mass-data queries, and the other hands the modal result to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public class LinkSearchNavigationRequestFactory : ILinkSearchNavigationRequestFactory
    {
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly ILinkSearchQueryFilterFactory _linkSearchQueryFilterFactory;

        /// <summary>
        /// Object types whose link-search intent id is given directly; GetIntentId checks this
        /// table before any repository lookup. Without an entry, GWPHONECALL, for example, would
        /// first be looked up as "GWPHONECALL.OpenLinkGWPHONECALLSearch".
        /// </summary>
        private readonly Dictionary<ObjectTypeName, string> _exceptions = new Dictionary<ObjectTypeName, string>()
        {
            { "EMAILSTORE", "smartdesign.email.OpenLinkEmailSearch" },
            { "GWOPPORTUNITY", "smartdesign.opportunity.OpenLinkOpportunitySearch" },
            { "GWPHONECALL", "smartdesign.phonecall.OpenLinkPhonecallSearch" },
            { "GWQUESTIONAIRE", "smartdesign.survey.OpenLinkSurveySearch" },
            { "DOCUMENT", "smartdesign.document.OpenLinkFieldDocumentSearch" },
            { "ITDPRODUSAGE", "smartdesign.productusage.OpenLinkProductUsageSearch" },
            { "ITDSA", "smartdesign.serviceagreement.OpenLinkServiceAgreementSearch" },
            { "BSPRODUCT", "smartdesign.product.OpenLinkProductSearch" },
            { "BSPRODUCTGROUP", "smartdesign.productgroup.OpenLinkProductGroupSearch" },
            { "BSVOUCHER", "smartdesign.receipt.OpenLinkReceiptSearch" }
        };

        public LinkSearchNavigationRequestFactory(ICommandDefinitionRepository commandDefinitionRepository, INavigationDecisionService navigationDecisionService, ILinkSearchQueryFilterFactory linkSearchQueryFilterFactory)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
            _navigationDecisionService = navigationDecisionService;
            _linkSearchQueryFilterFactory = linkSearchQueryFilterFactory;
        }

        /// <summary>
        /// Intent derived from the target type and no search filter, so the opened form's queries
        /// are left unchanged.
        /// </summary>
        public NavigationRequest Create(IFormViewModel sourceForm, ObjectType sourceObjectType, ObjectType targetObjectType, bool allowCreate, Func<ModalFormResult, Task> linkSearchCallback)
        {
            IntentProperty intentProperty = GetIntentProperty(targetObjectType);
            NavigationRequest createNavigationRequest = CreateNavigationRequest(sourceForm, sourceObjectType, intentProperty, allowCreate, null, linkSearchCallback);
            if (createNavigationRequest == null)
            {
                throw new InvalidNavigationException(string.Format("Link search navigation not possible for type {0}.", targetObjectType));
            }

            return createNavigationRequest;
        }

        /// <summary>
        /// Same as the first overload, but the filter factory may supply a filter; a null filter
        /// leaves the form's queries unchanged.
        /// </summary>
        public NavigationRequest Create(IFormViewModel sourceForm, ObjectType sourceObjectType, FieldName sourceLinkFieldName, ObjectType targetObjectType, bool allowCreate,
            Func<ModalFormResult, Task> linkSearchCallback)
        {
            IntentProperty intentProperty = GetIntentProperty(targetObjectType);
            IQueryFilter linkSearchQueryFilter = _linkSearchQueryFilterFactory.CreateFilter(sourceObjectType, sourceLinkFieldName, targetObjectType, intentProperty);
            NavigationRequest createNavigationRequest = CreateNavigationRequest(sourceForm, sourceObjectType, intentProperty, allowCreate, linkSearchQueryFilter, linkSearchCallback);
            if (createNavigationRequest == null)
            {
                throw new InvalidNavigationException(string.Format("Link search navigation not possible for type {0}.", targetObjectType));
            }

            return createNavigationRequest;
        }

        /// <summary>
        /// The given intent is used as is, with no id resolution; a null intent also ends in the
        /// exception, with an empty id in its message.
        /// </summary>
        public NavigationRequest Create(IFormViewModel sourceForm, ObjectType sourceObjectType, IntentProperty intentProperty, bool allowCreate, Func<ModalFormResult, Task> linkSearchCallback)
        {
            NavigationRequest createNavigationRequest = CreateNavigationRequest(sourceForm, sourceObjectType, intentProperty, allowCreate, null, linkSearchCallback);
            if (createNavigationRequest == null)
            {
                throw new InvalidNavigationException("Link search navigation not possible for intent " + intentProperty?.Id + ".");
            }

            return createNavigationRequest;
        }

        /// <summary>
        /// Returns null when the intent is null or its id is not a known command; the Create
        /// overloads turn that null into InvalidNavigationException.
        /// </summary>
        private NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, ObjectType sourceObjectType, IntentProperty intentProperty, bool allowCreate, IQueryFilter searchFilter, Func<ModalFormResult, Task> linkSearchCallback)
        {
            if (intentProperty == null || !_commandDefinitionRepository.CommandExists(intentProperty.Id))
            {
                return null;
            }

            var formParameters = new LinkSearchFormParameters
            {
                SourceObjectType = sourceObjectType,
                AllowCreate = allowCreate
            };

            // searchFilter and linkSearchCallback are captured by the handlers and used only when
            // the opened form raises the matching event.
            NavigationOptions navigationOptions = new NavigationOptions(NavigationFlags.None).WithFormParameters(
                formParametersBuilder =>
                {
                    formParametersBuilder
                        .WithCustomParameter(formParameters)
                        .WithEventHandler(FormEvent.LinkSearchInitialized, (linkSearchForm, param) => ApplyLinkSearchFilterAsync(linkSearchForm, searchFilter))
                        .WithEventHandler(FormEvent.LinkSearchResultReceived, (linkSearchForm, modalFormResult) => linkSearchCallback.Invoke(modalFormResult));
                });

            // The navigation service's result is returned unchanged, and the callers treat null as
            // failure.
            return _navigationDecisionService.CreateNavigationRequest(sourceForm, intentProperty, navigationOptions);
        }

        /// <summary>
        /// Runs when the opened form raises LinkSearchInitialized, and visits every mass-data
        /// context item of that form that carries a query.
        /// </summary>
        private async Task ApplyLinkSearchFilterAsync(IFormViewModel linkSearchForm, IQueryFilter linkSearchQueryFilter)
        {
            if (linkSearchQueryFilter == null)
            {
                return;
            }

            foreach (IMassDataContextItemWithQuery massDataContextItem in linkSearchForm.Context.GetContextItemsOfType<IMassDataContextItemWithQuery>())
            {
                Query query = massDataContextItem.Query;
                if (query != null)
                {
                    // The filter is changed on a clone, which is then assigned back, rather than
                    // on the instance the item currently holds.
                    query = query.Clone();
                    // An existing filter A becomes and(A, linkFilter), so both conditions must
                    // hold; with no existing filter, the link filter is used alone.
                    query.Filter = query.Filter == null ? linkSearchQueryFilter : (IQueryFilter)new LogicFilter(LogicFilterType.and, new IQueryFilter[2]
                    {
                        query.Filter,
                        linkSearchQueryFilter
                    });

                    massDataContextItem.Query = query;
                }
                else
                {
                    // An item without a query gets a new Query that holds only the link filter.
                    massDataContextItem.Query = new Query
                    {
                        Filter = linkSearchQueryFilter
                    };
                }
            }
        }

        /// <summary>
        /// The IntentProperty is built even when its id names no command; CreateNavigationRequest's
        /// CommandExists check catches that case.
        /// </summary>
        private IntentProperty GetIntentProperty(ObjectType objectType)
        {
            return new IntentProperty(GetIntentId(objectType.Name));
        }

        /// <summary>
        /// This method is a bit hacky. But so long as not all objects in CRM only have one intent, this check within the repository is necessary.
        /// </summary>
        private string GetIntentId(ObjectTypeName objectTypeName)
        {
            string intentId;
            if (_exceptions.TryGetValue(objectTypeName, out intentId))
            {
                return intentId;
            }

            // The repository lookup comes first; the naming-scheme id, which is not checked here,
            // is used only when FindIntentId returns null.
            return FindIntentId((string)objectTypeName) ?? GetFallbackIntentId((string)objectTypeName);
        }

        private string FindIntentId(string objectTypeName)
        {
            // For ADDRESS this first tries "ADDRESS.OpenLinkADDRESSSearch", then
            // "OpenLinkADDRESSSearch" below; the first intent found for a name supplies the id.
            string intentName = objectTypeName + ".OpenLink" + objectTypeName + "Search";
            IntentDefinition intentDefinition = _commandDefinitionRepository.FindIntent(intentName).FirstOrDefault();

            if (intentDefinition != null)
            {
                return intentDefinition.Id;
            }

            intentName = "OpenLink" + objectTypeName + "Search";
            // Null when neither name matches any intent.
            return _commandDefinitionRepository.FindIntent(intentName).FirstOrDefault()?.Id;
        }

        /// <summary>
        /// This id is not checked here, so it may still be rejected later by the CommandExists
        /// check in CreateNavigationRequest.
        /// </summary>
        private static string GetFallbackIntentId(string objectTypeName)
        {
            // Lowercased with the invariant culture so the result does not depend on the current
            // culture; for ADDRESS the id is "smartdesign.address.OpenLink", then
            // FirstLetterToUpper applied to "address", then "Search".
            string lowerCaseObjectTypeName = objectTypeName.ToLowerInvariant();

            return $"smartdesign.{lowerCaseObjectTypeName}.OpenLink{lowerCaseObjectTypeName.FirstLetterToUpper()}Search";
        }
    }
}
