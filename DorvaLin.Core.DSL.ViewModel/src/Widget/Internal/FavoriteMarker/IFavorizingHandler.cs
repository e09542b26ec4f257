/*
 * Declares a handler that checks favorability and favorizes both data objects and view objects,
 * with each operation overloaded for the two kinds. It raises a separate state-change event for
 * each kind and updates overlays on mass data list items and on view list items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    public interface IFavorizingHandler
    {
        bool IsFavorizable(ObjectType objectType);

        bool IsFavorizable(ICoreDataObject coreDataObject);

        bool IsFavorizable(ICoreViewObject coreViewObject);

        Task<FavorizationState> GetFavorizationStateAsync(ICoreDataObject coreDataObject);

        Task<FavorizationState> GetFavorizationStateAsync(ICoreViewObject coreViewObject);

        Task Favorize(ICoreDataObject coreDataObject);

        Task Favorize(ICoreViewObject coreViewObject);

        Task Unfavorize(ICoreDataObject coreDataObject);

        Task Unfavorize(ICoreViewObject coreViewObject);

        event FavoriteStateChangedEventHandler<ICoreDataObject> DataObjectFavoriteChanged;

        event FavoriteStateChangedEventHandler<ICoreViewObject> ViewFavoriteChanged;

        /// <summary>
        /// The collection is read-only, so the handler can update the items it is given but cannot
        /// add or remove any.
        /// </summary>
        void UpdateListItemOverlays(IReadOnlyCollection<MassDataListItemViewModel> dataObjectListItems);

        void UpdateListItemOverlays(IReadOnlyCollection<ViewsListItemViewModel> viewListItems);
    }
}
