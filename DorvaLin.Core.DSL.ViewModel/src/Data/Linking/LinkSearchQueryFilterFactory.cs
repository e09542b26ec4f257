/*
 * Produces an extra link-search filter in exactly one case. That case is choosing the
 * CUSTOMER_LINK address of a product usage through the "smartdesign.address.OpenLinkAddressSearch"
 * intent while the session's ticket settings disallow contacts. The filter then excludes addresses
 * whose contact flag equals true. Every other combination yields null, which leaves the search
 * form's queries unchanged.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public class LinkSearchQueryFilterFactory : ILinkSearchQueryFilterFactory
    {
        private readonly ISession _session;

        public LinkSearchQueryFilterFactory(ISession session)
        {
            _session = session;
        }

        public IQueryFilter CreateFilter(ObjectType sourceObjectType, FieldName sourceLinkFieldName, ObjectType targetObjectType, IntentProperty searchIntentProperty)
        {
            // All five conditions must hold, and the session setting is read only after the four
            // name and id checks pass.
            if (sourceObjectType.Name == ObjectTypeNames.ProductUsage && targetObjectType.Name == ObjectTypeNames.Address &&
                sourceLinkFieldName == "CUSTOMER_LINK" && searchIntentProperty.Id == "smartdesign.address.OpenLinkAddressSearch" && !_session.Settings.Ticket.AllowContact)
            {
                // The field is qualified with the ADDRESS prefix, giving "ADDRESS." followed by
                // the contact field name.
                return new BooleanComparisonFilter(string.Format("ADDRESS.{0}", FieldNames.Address.IsContact), ComparisonOperator.NotEqual, true);
            }

            return null;
        }
    }
}
