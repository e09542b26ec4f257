/*
 * Declares asynchronous favorite handling for objects of type T: favorizing, unfavorizing and
 * looking up the state of one object, or the states of every object of one type keyed by GUID.
 * Favorize alone returns a bool, and a generic delegate carries state-change event args.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

    public delegate void FavoriteStateChangedEventHandler<T>(FavoriteStateChangedEventArgs<T> eventArgs);

    public interface IFavorizer<T> where T : ICoreXrmObject
    {
        Task<bool> Favorize(T favorizableObject);

        Task Unfavorize(T favorizableObject);

        Task<FavorizationState> GetFavorizationStateAsync(T favorizableObject);

        Task<IDictionary<GUID, FavorizationState>> GetFavorizationStatesAsync(ObjectTypeName objectTypeName);
    }
}
