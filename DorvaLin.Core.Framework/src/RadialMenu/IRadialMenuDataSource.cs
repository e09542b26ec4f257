/*
 * Yields a source object of the requested reference type, and returns false when it cannot.
 */
namespace DorvaLin.Core.Framework.RadialMenu
{
    public interface IRadialMenuDataSource
    {

        bool TryGet<TSourceObject>(out TSourceObject sourceObject) where TSourceObject : class;

    }
}
