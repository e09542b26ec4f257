/*
 * Contravariant target that raises change events of a given argument type.
 */
namespace DorvaLin.Core.Framework.Data
{
    internal interface ICoreDataChangeEventOwner<in TEventArgs>
        where TEventArgs : CoreDataChangedEventArgs
    {
        void RaiseChangeEvent(TEventArgs eventArgs);
    }
}
