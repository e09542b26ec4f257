/*
 * Looks up a dependency item by reference as a given type and returns whether one was found.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemDependencies
    {
        bool TryGet<TContextItem>(ContextItemReference contextItemReference, out TContextItem contextItem) where TContextItem : class, IContextItem;
    }
}
