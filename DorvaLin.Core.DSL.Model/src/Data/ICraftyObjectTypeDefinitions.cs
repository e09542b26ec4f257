/*
 * Exposes object type definitions keyed by type name, plus the object types they reference, all
 * read-only.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Data
{
    public interface ICraftyObjectTypeDefinitions
    {
        IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> ObjectTypeDefinitions { get; }
        IReadOnlyCollection<ObjectType> ReferencedObjectTypes { get; }
    }
}
