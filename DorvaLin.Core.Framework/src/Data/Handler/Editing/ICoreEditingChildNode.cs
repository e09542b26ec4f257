/*
 * An editing node seen as a child, with an uncommitted flag.
 */
namespace DorvaLin.Core.Framework.Data.Handler.Editing {
    public interface ICoreEditingChildNode : ICoreEditingNode {
        bool IsUncommitted { get; }
    }
}
