/*
 * Internal link definition contract that exposes the source and target object types and a
 * read-only collection of the field definitions the link involves.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal interface ICoreInternalLinkDefinition : ICoreLinkDefinition
    {
        ObjectType SourceObjectType { get; }
        ObjectType TargetObjectType { get; }

        IReadOnlyCollection<IFieldDefinition> FieldDefinitions { get; }
    }
}
