/*
 * Declares a group item with an id, a root flag and child items.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
    public interface IGroupAppNetworkItem : IAppNetworkItem
    {
        string GroupId { get; }

        bool IsRootGroup { get; }

        IReadOnlyList<IAppNetworkItem> Children { get; }
    }
}
