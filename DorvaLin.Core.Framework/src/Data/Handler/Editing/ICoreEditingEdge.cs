/*
 * Internal edge to a child editing node plus its link definition; Matches tests the edge against a
 * target type, GUID and definition.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Editing {
    internal interface ICoreEditingEdge {
        ICoreEditingChildNode TargetNode { get; }
        ICoreLinkDefinition TargetLinkDefinition { get; }

        bool Matches( ObjectType targetObjectType, GUID targetGuid, ICoreLinkDefinition targetLinkDefinition );
    }
}
