/*
 * Declares a disposable dependent-object tree of position items that signals updates through an
 * event and exposes its top-level items.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public interface IPositionTree : IDependentObjectTree, IDisposable
    {
        event EventHandler TreeUpdated;

        IReadOnlyList<IPositionTreeItem> RootItems { get; }

        /// <summary>
        /// Group and leaf results must both derive from TTargetBaseItemType so they can share one
        /// flattened sequence.
        /// </summary>
        IEnumerable<TTargetBaseItemType> Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(
            Func<IPositionTreeItem, TTargetGroupType> groupCreatorFunc, Func<IPositionTreeItem, TTargetLeafType> leafCreatorFunc)
            where TTargetGroupType : TTargetBaseItemType
            where TTargetLeafType : TTargetBaseItemType;
    }
}
