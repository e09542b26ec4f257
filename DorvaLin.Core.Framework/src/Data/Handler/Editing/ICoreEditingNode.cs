/*
 * Public editing node contract: a node is identified by object type and GUID, exposes its children
 * with a change event, looks up a child by link, and has internal members for commit state, edges
 * and commit notification.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Editing {
    public interface ICoreEditingNode {
        ObjectType ObjectType { get; }
        GUID Guid { get; }

        internal bool RequiresCommitting { get; }

        IEnumerable<ICoreEditingChildNode> Children { get; }
        event EventHandler ChildrenChanged;

        internal IReadOnlyCollection<ICoreEditingEdge> Edges { get; }

        bool TryGetChild( ICoreLink linkToChild, out ICoreEditingChildNode child );

        bool Matches( ObjectType objectType, GUID guid );

        internal void OnCommitted();
    }
}
