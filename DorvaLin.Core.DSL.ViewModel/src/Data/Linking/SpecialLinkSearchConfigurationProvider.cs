/*
 * Chooses extra restrictions for link searches based on the source object's type, the link field
 * being edited, the target object type and the search intent. GetFilterAsync returns a query
 * filter, or null for no restriction. It limits address searches to companies or contacts, limits
 * product usage searches to entries still under maintenance, and limits product searches to active
 * products. Ticket settings in the session switch several of these filters on or off.
 * TryGetContextItem replaces the service agreement search on ticket service agreement links with a
 * paged backend search. That search is driven by the ticket's customer and submitter links.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;

  using DorvaLin.Core.Base.Session;
  using DorvaLin.Core.DSL.Model.Context;
  using DorvaLin.Core.DSL.Model.Data;
  using DorvaLin.Core.DSL.Model.Widget.Property;
  using DorvaLin.Core.Framework.Context;
  using DorvaLin.Core.Framework.Context.Item;
  using DorvaLin.Core.Framework.Data;
  using DorvaLin.Core.Framework.Data.Linking;
  using DorvaLin.Core.Framework.Data.ValueType;

  using LorleRix.Backend;
  using LorleRix.DomainEntity;
  using LorleRix.DomainEntity.Query;
  using LorleRix.DomainEntity.Query.ComparisonFilter;
  using LorleRix.DomainEntity.Query.OpenSqlFilter;

  public class SpecialLinkSearchConfigurationProvider : ISpecialLinkSearchConfigurationProvider
  {
    #region Fields

    private readonly ISession _session;

    private readonly IBackend _backend;

    private readonly IContextItemFactory _contextItemFactory;

    #endregion

    #region Constructors and Destructors

    public SpecialLinkSearchConfigurationProvider(ISession session, IBackend backend, IContextItemFactory contextItemFactory)
    {
      _session = session;
      _backend = backend;
      _contextItemFactory = contextItemFactory;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// The checks run in order and the first match returns. An address search that matches none of
    /// the address cases still reaches the product check further down, and otherwise yields null.
    /// </summary>
    public async Task<IQueryFilter> GetFilterAsync(ICoreDataObject sourceCoreDataObject, FieldName sourceLinkFieldName, ObjectType targetObjectType, IntentProperty searchIntentProperty)
    {
      if (IsAddressLinkSearch(targetObjectType, searchIntentProperty))
      {
        if (IsProductUsageCustomerLink(sourceCoreDataObject, sourceLinkFieldName))
        {
          // When product usages may not belong to contact persons, only company addresses are
          // offered; when they may, null is returned so the search stays unfiltered.
          return !_session.Settings.Ticket.AllowProductUsageForContactPersons ? new BooleanComparisonFilter(FieldNames.Address.IsCompany.FullyQualify(ObjectTypeNames.Address), ComparisonOperator.Equal, true) : null;
        }

        if (IsTicketCustomerLink(sourceCoreDataObject, sourceLinkFieldName))
        {
          return !_session.Settings.Ticket.AllowServiceAgreementsForContactPersons ? new BooleanComparisonFilter(FieldNames.Address.IsCompany.FullyQualify(ObjectTypeNames.Address), ComparisonOperator.Equal, true) : null;
        }

        // Submitter and registered person links always restrict to contacts, with no setting
        // consulted.
        if (IsTicketSubmitterLink(sourceCoreDataObject, sourceLinkFieldName))
        {
          return new BooleanComparisonFilter(FieldNames.Address.IsContact.FullyQualify(ObjectTypeNames.Address), ComparisonOperator.Equal, true);
        }

        if (IsEventRegistrationRegisteredPersonLink(sourceCoreDataObject, sourceLinkFieldName))
        {
          return new BooleanComparisonFilter(FieldNames.Address.IsContact.FullyQualify(ObjectTypeNames.Address), ComparisonOperator.Equal, true);
        }
      }
      else if (IsProductUsageLinkSearch(targetObjectType, searchIntentProperty) && IsTicketProductUsageLink(sourceCoreDataObject, sourceLinkFieldName) && !_session.Settings.Ticket.ProductUsageFilterDisabled) 
      {
        // A ticket that already has a service agreement is filtered by that agreement, which takes
        // precedence over the customer.
        if (_session.Settings.Ticket.UseCustomerServiceAgreements && TryGetServiceAgreementGuidForTicket(sourceCoreDataObject, out var serviceAgreementGuid))
        {
          return CreateProductUsagesLinkedToServiceAgreementQueryFilter(serviceAgreementGuid);
        }

        ICoreLink customer = await GetCoreLinkAsync(sourceCoreDataObject, FieldNames.Task.CustomerLink);
        // Without a customer, the always-false SQL condition 1=2 makes the search return no
        // product usages instead of all of them.
        return customer != null ? CreateProductUsagesLinkedToCustomerQueryFilter(customer) : new OpenSqlExpressionRootNode("1=2", Enumerable.Empty<IOpenSqlNode>());
      }

      if (IsTicketProductLink(sourceCoreDataObject, sourceLinkFieldName) || IsProductUsageProductLink(sourceCoreDataObject, sourceLinkFieldName))
      {
        return new BooleanComparisonFilter(FieldNames.Product.ItdActive.FullyQualify(ObjectTypeNames.Product), ComparisonOperator.Equal, true);
      }

      return null;
    }

    /// <summary>
    /// Returns true only when the service agreement field yields a non-null GUID, which is then
    /// usable in the SQL filter.
    /// </summary>
    private bool TryGetServiceAgreementGuidForTicket(ICoreDataObject coreDataObject, out GUID guid)
    {
      guid = coreDataObject[FieldNames.Task.ServiceAgreementGuid].GetValue<GUID>();
      return guid != null;
    }

    /// <summary>
    /// Keeps product usages whose company GUID equals the customer link's target and whose
    /// maintenance is still valid.
    /// </summary>
    private LogicFilter CreateProductUsagesLinkedToCustomerQueryFilter(ICoreLink customer)
    {
      return new LogicFilter(
        LogicFilterType.And,
        CreateProductUsageMaintenanceValidityQueryFilter(),
        new GuidComparisonFilter(FieldNames.ProductUsage.CompanyGuid, ComparisonOperator.Equal, customer.TargetGuid));
    }

    /// <summary>
    /// Uses an EXISTS subquery on TABLERELATION to keep product usages related to the agreement
    /// under the relation name L2USAPU. The agreement GUID is embedded as a hexadecimal literal.
    /// </summary>
    private IQueryFilter CreateProductUsagesLinkedToServiceAgreementQueryFilter(GUID serviceAgreementGuid)
    {
      return new LogicFilter(
        LogicFilterType.And,
        CreateProductUsageMaintenanceValidityQueryFilter(),
        new OpenSqlExpressionRootNode(
          $"EXISTS (SELECT 1 FROM TABLERELATION WHERE GUID1 = ITDPRODUSAGE.GGUID AND GUID2 = {serviceAgreementGuid.AsHexadecimal} AND RELATIONNAME = 'L2USAPU')",
          Enumerable.Empty<IOpenSqlNode>()));
    }

    /// <summary>
    /// A usage counts as valid when it has no maintenance end or when the end is today or later.
    /// </summary>
    private IQueryFilter CreateProductUsageMaintenanceValidityQueryFilter()
    {
      return new LogicFilter(
        LogicFilterType.Or,
        new NullComparisonFilter(FieldNames.ProductUsage.MaintenanceEnd, ComparisonOperator.IsNull),
        new DateTimeLiteralComparisonFilter(FieldNames.ProductUsage.MaintenanceEnd, ComparisonOperator.GreaterOrEqual, DateTimeLiteral.Today));
    }

    /// <summary>
    /// The out value stays null and the method returns false unless the target is a service
    /// agreement search on a ticket's service agreement link.
    /// </summary>
    public bool TryGetContextItem(ICoreDataObject sourceCoreDataObject, FieldName sourceLinkFieldName, ObjectType targetObjectType, IntentProperty searchIntentProperty, out IMassDataContextItemWithSearch contextItem)
    {
      contextItem = null;
      if (IsServiceAgreementLinkSearch(targetObjectType, searchIntentProperty) && IsTicketServiceAgreementLink(sourceCoreDataObject, sourceLinkFieldName))
      {
        contextItem = CreateTicketServiceAgreementSearchContextItem(sourceCoreDataObject, targetObjectType);
      }

      return contextItem != null;
    }

    private IMassDataContextItemWithSearch CreateTicketServiceAgreementSearchContextItem(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType)
    {
      // Both link lookups start before the context item is built. Each page request awaits the
      // same tasks, so the links are resolved once and reused for every search.
      var customerLinkTask = GetCoreLinkAsync(sourceCoreDataObject, FieldNames.Task.CustomerLink);
      var submitterLinkTask = GetCoreLinkAsync(sourceCoreDataObject, FieldNames.Task.SubmitterLink);

      var contextItem = _contextItemFactory.CreateCustomMassDataContextItem(targetObjectType, null, null, null);

      contextItem.SetDataSources(sourceBuilder => sourceBuilder.AddPageableDataSource(Search));

      async Task<IEnumerable<IDataObject>> Search(string searchTerm, int pageIndex, int entriesPerPage, IReadOnlyCollection<FieldName> fieldNames, CancellationToken? cancellationToken)
      {
        var customer = await customerLinkTask;
        var submitter = await submitterLinkTask;

        // A missing customer or submitter link passes a null GUID to the backend; a null result
        // from the backend yields null instead of an empty list.
        var serviceAgreements = await _backend.GetServiceAgreementsForTicket(customer?.TargetGuid, submitter?.TargetGuid, searchTerm, fieldNames, null, null, pageIndex, entriesPerPage, cancellationToken);
        return serviceAgreements?.Objects;
      }

      return contextItem;
    }

    /// <summary>
    /// Any exception while reading or resolving the link is swallowed and treated like an empty
    /// link, returning null.
    /// </summary>
    private async Task<ICoreLink> GetCoreLinkAsync(ICoreDataObject coreDataObject, FieldName fieldName)
    {
      try
      {
        var linkValue = coreDataObject[fieldName].GetValue<ILinkValue>();

        return linkValue == null ? null : await linkValue.GetLinkAsync();
      }
      catch 
      {
        return null;
      }
    }

    private bool IsEventRegistrationRegisteredPersonLink(ICoreDataObject coreDataObject, FieldName linkFieldName)
    {
      return coreDataObject.ObjectTypeName == ObjectTypeNames.EventRegistration
          && linkFieldName == FieldNames.EventRegistration.RegisteredPersonLink;
    }

    private bool IsProductUsageCustomerLink(ICoreDataObject coreDataObject, FieldName linkFieldName)
    {
      return coreDataObject.ObjectTypeName == ObjectTypeNames.ProductUsage
          && linkFieldName == FieldNames.ProductUsage.CustomerLink;
    }

    private bool IsProductUsageProductLink(ICoreDataObject coreDataObject, FieldName linkFieldName)
    {
      return coreDataObject.ObjectTypeName == ObjectTypeNames.ProductUsage
          && linkFieldName == FieldNames.ProductUsage.ProductLink;
    }

    private bool IsTicketCustomerLink(ICoreDataObject coreDataObject, FieldName linkFieldName)
    {
      return IsTicket(coreDataObject) && linkFieldName == FieldNames.Task.CustomerLink;
    }

    private bool IsTicketSubmitterLink(ICoreDataObject coreDataObject, FieldName linkFieldName)
    {
      return IsTicket(coreDataObject) && linkFieldName == FieldNames.Task.SubmitterLink;
    }

    private bool IsTicketServiceAgreementLink(ICoreDataObject coreDataObject, FieldName linkFieldName)
    {
      return IsTicket(coreDataObject) && linkFieldName == FieldNames.Task.ServiceAgreementLink;
    }

    private bool IsTicketProductUsageLink(ICoreDataObject coreDataObject, FieldName linkFieldName)
    {
      return IsTicket(coreDataObject) && linkFieldName == FieldNames.Task.ProductUseLink;
    }

    private bool IsTicketProductLink(ICoreDataObject coreDataObject, FieldName linkFieldName)
    {
      return IsTicket(coreDataObject) && linkFieldName == FieldNames.Task.ProductLink;
    }

    /// <summary>
    /// A task counts as a ticket only when its Ticket flag is true; an unset flag is treated as
    /// false.
    /// </summary>
    private static bool IsTicket(ICoreDataObject coreDataObject)
    {
      return coreDataObject.ObjectTypeName == ObjectTypeNames.Task && (coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>() ?? false);
    }

    /// <summary>
    /// Both the target type and the exact intent id must match, so other address searches get no
    /// filter from the address branch.
    /// </summary>
    private bool IsAddressLinkSearch(ObjectType targetObjectType, IntentProperty searchIntent)
    {
      return targetObjectType.Name == ObjectTypeNames.Address && searchIntent.Id == "smartdesign.address.OpenLinkAddressSearch";
    }

    private bool IsServiceAgreementLinkSearch(ObjectType targetObjectType, IntentProperty searchIntent)
    {
      return targetObjectType.Name == ObjectTypeNames.ServiceAgreement && searchIntent.Id == "smartdesign.serviceagreement.OpenLinkServiceAgreementSearch";
    }

    private bool IsProductUsageLinkSearch(ObjectType targetObjectType, IntentProperty searchIntent)
    {
      return targetObjectType.Name == ObjectTypeNames.ProductUsage && searchIntent.Id == "smartdesign.productusage.OpenLinkProductUsageSearch";
    }

    #endregion
  }
}
