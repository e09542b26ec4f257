/*
 * Declares resolution of field names per object type, either for all references at once or for a
 * given field sequence.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Watch.Data
{
    public interface IWatchFieldResolver
    {
        IDictionary<ObjectType, FieldName[]> ResolveAllFieldReferences();

        FieldName[] ResolveFields(ObjectType objectType, IEnumerable<FieldName> fields);
    }
}
