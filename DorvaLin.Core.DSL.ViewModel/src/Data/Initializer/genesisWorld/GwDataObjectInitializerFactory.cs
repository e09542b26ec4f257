/*
 * Chooses which initializer fills a new data object's default values. Object type names are
 * matched against a fixed set of strings, and company, contact, contact person, expense, ticket
 * and event-linked objects get their own initializers through the base class's creation hooks. A
 * source-form hook may add one further initializer. Anything this class does not handle falls back
 * to the base factory, and the two stored services are used only by the source-form hook.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    using System.Collections.Generic;
    using DorvaLin.Core.DSL.Model;
    using DorvaLin.Core.DSL.Model.Data;
    using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
    using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Initializer;
    using DorvaLin.Core.Framework.Navigation;
    using LorleRix.DomainEntity;

    public class GwDataObjectInitializerFactory : DataObjectInitializerFactory
    {
        /// <summary>
        /// Passed together with _inAppDefinitionRepository to
        /// GwsTypeObjectInitializer.CreateIfRequired; no other member reads either field.
        /// </summary>
        private readonly ITransitionResolverService _transitionResolverService;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;

        public GwDataObjectInitializerFactory(
            IAppConstructFactory appConstructFactory, 
            ITransitionResolverService transitionResolverService,
            IInAppDefinitionRepository inAppDefinitionRepository) : base(appConstructFactory)
        {
            _transitionResolverService = transitionResolverService;
            _inAppDefinitionRepository = inAppDefinitionRepository;
        }

        protected override IDataObjectInitializer CreateObjectTypeInitializer(ObjectTypeName objectTypeName)
        {
            // The name is compared as a plain string, so the match is exact and case-sensitive:
            // "gwphonecall" matches no case and goes to the base factory. Some names differ from
            // the class they select, e.g. "BSVOUCHER" gives GwReceiptObjectInitializer.
            switch ((string)objectTypeName)
            {
                case "GWPHONECALL":
                    return CreateInitializer<GwPhonecallObjectInitializer>();
                case "GWOPPORTUNITY":
                    return CreateInitializer<GwOpportunityObjectInitializer>();
                case "BSVOUCHER":
                    return CreateInitializer<GwReceiptObjectInitializer>();
                case "ITDTIME":
                    return CreateInitializer<GwTimeRecordObjectInitializer>();
                case "GWDISTRIBUTION":
                    return CreateInitializer<GwDistributionListObjectInitializer>();
                case "ITDPRODUSAGE":
                    return CreateInitializer<GwProductUsagesObjectInitializer>();
                case "GWSLLEAD":
                    return CreateInitializer<GwLeadObjectInitializer>();
                case "HOLIDAY":
                    return CreateInitializer<GwHolidayObjectInitializer>();
                case "EVENT":
                    return CreateInitializer<GwEventObjectInitializer>();
            }

            // Types not listed in the switch keep whatever the base factory returns for them.
            return base.CreateObjectTypeInitializer(objectTypeName);
        }

        protected override IDataObjectInitializer CreateCompanyInitializer()
        {
            return CreateInitializer<GwCompanyObjectInitializer>();
        }

        protected override IDataObjectInitializer CreateContactInitializer()
        {
            return CreateInitializer<GwIndividualContactObjectInitializer>();
        }

        protected override IDataObjectInitializer CreateContactPersonInitializer(ICoreDataObject company)
        {
            // The first type argument types the result, which is what allows the Company property
            // to be set on it. The company passed in is attached before the initializer is
            // returned.
            var initializer = CreateInitializer<ContactPersonObjectInitializer, GwContactPersonObjectInitializer>();
            initializer.Company = company;

            return initializer;
        }

        protected override IEnumerable<IDataObjectInitializer> CreateInitializersFromSourceForm(ObjectType objectType, string sourceCommandInAppId = null)
        {
            // Because this method is an iterator, CreateIfRequired runs only when the caller
            // enumerates the result, and runs again on each new enumeration. A null result yields
            // an empty sequence; otherwise the sequence holds exactly that one initializer.
            var initializer = GwsTypeObjectInitializer.CreateIfRequired(
                _inAppDefinitionRepository,
                _transitionResolverService, 
                objectType, 
                sourceCommandInAppId);

            if (initializer == null)
            {
                yield break;
            }

            yield return initializer;
        }

        protected override IDataObjectInitializer CreateExpensesObjectInitializer()
        {
            return CreateInitializer<GwExpensesObjectInitializer>();
        }

        protected override IDataObjectInitializer CreateTicketObjectInitializer()
        {
            return CreateInitializer<GwTaskTicketObjectInitializer>();
        }

        protected override IDataObjectInitializer CreateEventAppointmentInitializer()
        {
            return CreateInitializer<GwEventAppointmentObjectInitializer>();
        }

        protected override IDataObjectInitializer CreateEventRegistrationInitializer()
        {
            return CreateInitializer<GwEventRegistrationObjectInitializer>();
        }
    }
}
