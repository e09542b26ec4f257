/*
 * Dependent object tree that keeps its items in a hierarchy, raises TreeUpdated on changes, and
 * can be flattened into caller-defined items.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public interface IHierarchicalDependentObjectTree<out TTreeItemType> : IDependentObjectTree where TTreeItemType : HierarchicalDependentObjectTreeItem
    {
        /// <summary>
        /// Raised whenever the tree's internal tree state is modified.
        /// </summary>
        event EventHandler TreeUpdated;

        /// <summary>
        /// Each tree item is mapped through groupCreatorFunc or leafCreatorFunc; both results share
        /// the target base type, so one sequence holds them.
        /// </summary>
        IEnumerable<TTargetBaseItemType> Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(Func<TTreeItemType, TTargetGroupType> groupCreatorFunc, Func<TTreeItemType, TTargetLeafType> leafCreatorFunc) where TTargetGroupType : TTargetBaseItemType where TTargetLeafType : TTargetBaseItemType;
    }
}
