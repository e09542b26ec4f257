/*
 * Represents one node in an editing tree: an object type and GUID plus a fixed list of edges whose
 * target nodes are its children. A child is looked up by a link, and a flag tracks whether the
 * node still needs committing until OnCommitted clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Editing {
	internal class CoreEditingChildNode : ICoreEditingChildNode {
		public ObjectType ObjectType { get; }
		public GUID Guid { get; }

		bool ICoreEditingNode.RequiresCommitting => IsUncommitted;
		public bool IsUncommitted { get; private set; }

		private readonly IReadOnlyCollection<ICoreEditingEdge> _edges;
		IReadOnlyCollection<ICoreEditingEdge> ICoreEditingNode.Edges => _edges;
		public IEnumerable<ICoreEditingChildNode> Children => _edges.Select(edge => edge.TargetNode);

		/// <summary>
		/// Subscriptions are discarded and the event is never raised, which fits a child set fixed
		/// at construction.
		/// </summary>
		public event EventHandler ChildrenChanged {
			add { }
			remove { }
		}

		public CoreEditingChildNode([NotNull] ObjectType objectType, GUID guid, [NotNull] IEnumerable<ICoreEditingEdge> childEdges, bool isUncommitted) {
			ObjectType = objectType;
			Guid = guid;
			// Copies the edges once, so later changes to the passed sequence do not change the
			// children.
			_edges = new List<ICoreEditingEdge>(childEdges);
			IsUncommitted = isUncommitted;
		}

		public bool TryGetChild([NotNull] ICoreLink linkToChild, out ICoreEditingChildNode child) {
			if(linkToChild == null) {
				child = null;
				return false;
			}

			// If several edges match, the first one wins.
			child = _edges.FirstOrDefault(edge => edge.Matches(linkToChild.TargetObjectType, linkToChild.TargetGuid, linkToChild.Definition))?.TargetNode;
			return child != null;
		}

		public bool Matches(ObjectType objectType, GUID guid) => ObjectType == objectType && Guid == guid;

		void ICoreEditingNode.OnCommitted() {
			IsUncommitted = false;
		}
	}
}
