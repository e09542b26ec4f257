/*
 * A directed edge from an editing node to one child node, optionally tagged with the link
 * definition that leads to it.
 */
using LorleRix.DomainEntity;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.Framework.Data.Handler.Editing {
	internal class CoreEditingEdge : ICoreEditingEdge {
		[NotNull]
		public ICoreEditingChildNode TargetNode { get; }
		[CanBeNull]
		public ICoreLinkDefinition TargetLinkDefinition { get; }

		public CoreEditingEdge([NotNull] ICoreEditingChildNode targetNode, [CanBeNull] ICoreLinkDefinition targetLinkDefinition) {
			TargetNode = targetNode;
			TargetLinkDefinition = targetLinkDefinition;
		}

		/// <summary>
		/// Matches only when the target has this type and GUID and the definition is the same
		/// instance; a null definition matches only null.
		/// </summary>
		public bool Matches(ObjectType targetObjectType, GUID targetGuid, ICoreLinkDefinition targetLinkDefinition) => TargetNode.Matches(targetObjectType, targetGuid) && TargetLinkDefinition == targetLinkDefinition;
	}
}
