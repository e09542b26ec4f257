/*
 * Declares two lookups keyed by the same four inputs: source object, source link field, target
 * object type and search intent.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public interface ISpecialLinkSearchConfigurationProvider
    {
        Task<IQueryFilter> GetFilterAsync(
            ICoreDataObject sourceCoreDataObject,
            FieldName sourceLinkFieldName,
            ObjectType targetObjectType,
            IntentProperty searchIntentProperty);

        /// <summary>
        /// Try pattern: read contextItem only when the call returns true; GetFilterAsync instead
        /// returns its filter asynchronously.
        /// </summary>
        bool TryGetContextItem(
            ICoreDataObject sourceCoreDataObject,
            FieldName sourceLinkFieldName,
            ObjectType targetObjectType,
            IntentProperty searchIntentProperty,
            out IMassDataContextItemWithSearch contextItem);
    }
}
