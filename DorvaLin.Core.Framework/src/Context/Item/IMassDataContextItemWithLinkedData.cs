/*
 * Declares mass data linked from a source object type, with link query descriptions and a nullable
 * flag for needing link attributes.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IMassDataContextItemWithLinkedData : IMassDataContextItemWithObjectType
    {
        ObjectType SourceObjectType { get; }

        IReadOnlyCollection<LinkQueryDescription> LinkQueryDescriptions { get; }

        bool? NeedsLinkAttributes { get; set; }
    }
}
