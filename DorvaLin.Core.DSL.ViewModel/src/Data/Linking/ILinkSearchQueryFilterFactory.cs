/*
 * Builds the query filter for a link search from the source type and link field, the target type
 * and a search intent property.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public interface ILinkSearchQueryFilterFactory
    {
        IQueryFilter CreateFilter(ObjectType sourceObjectType,
                                  FieldName sourceLinkFieldName,
                                  ObjectType targetObjectType,
                                  IntentProperty searchIntentProperty);
    }
}
