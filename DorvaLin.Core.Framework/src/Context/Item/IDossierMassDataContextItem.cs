/*
 * Combines paging, a data object source, object type filtering, sections, custom ordering, search
 * and cloning into one mass data item. It adds a dossier type and an event raised when that type
 * changes.
 */
using LorleRix.DomainEntity;
using System;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Tagging;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IDossierMassDataContextItem :
        IMassDataContextItemWithPaging,
        IContextItemWithDataObjectSource,
        IMassDataContextItemWithObjectTypeFilter,
        IMassDataContextItemWithSections,
        IMassDataContextItemWithCustomOrdering, 
        IMassDataContextItemWithSearch,
        ICloneableContextItem
    {
        DossierType DossierType { get; }

        event EventHandler DossierTypeChanged;    
    }
}
