/*
 * Declares a context item that can produce a clone of itself.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    public interface ICloneableContextItem : IContextItem
    {
        IContextItem Clone();
    }
}
