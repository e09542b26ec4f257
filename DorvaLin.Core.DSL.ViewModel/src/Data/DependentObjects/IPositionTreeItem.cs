/*
 * Declares one node of a position tree: its dependent data object, whether it is a group, its
 * level and children, and an optional flag with a change event.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public interface IPositionTreeItem
    {
        IDependentCoreDataObject DependentCoreDataObject { get; }

        bool IsGroup { get; }

        GUID GroupGuid { get; }

        int Level { get; }

        IReadOnlyList<IPositionTreeItem> Children { get; }

        event EventHandler IsOptionalChanged;
        bool IsOptional { get; }
    }
}
