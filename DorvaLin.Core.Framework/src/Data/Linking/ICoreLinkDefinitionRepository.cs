/*
 * Internal lookup of link definitions: a single general definition, definitions for a pair of
 * source and target object types, and a definition for a link held in a GUID field of the source
 * type.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal interface ICoreLinkDefinitionRepository
    {
        ICoreInternalAttributedLinkDefinition GeneralLinkDefinition { get; }

        /// <summary>
        /// Returns every attributed definition between the two types as a sequence, while the next
        /// method returns one primary definition for the same pair.
        /// </summary>
        IEnumerable<ICoreInternalAttributedLinkDefinition> GetAttributedLinkDefinitions(ObjectType sourceObjectType, ObjectType targetObjectType);
        ICoreInternalAttributedLinkDefinition GetPrimaryLinkDefinition(ObjectType sourceObjectType, ObjectType targetObjectType);

        ICoreInternalLinkDefinition GetGuidFieldLinkDefinition(ObjectType sourceObjectType, IFieldDefinition fieldDefinition);
    }
}
