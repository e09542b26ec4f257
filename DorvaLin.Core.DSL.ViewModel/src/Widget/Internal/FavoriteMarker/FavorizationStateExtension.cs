/*
 * Maps a storage favorization state to the name of the overlay icon drawn over an item.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

    public static class FavorizationStateExtension
    {
        public static string OverlayIconName(this FavorizationState favorizationState)
        {
            switch (favorizationState)
            {
                case FavorizationState.Favorized:
                    return "overlay_offline_available";
                case FavorizationState.FavorizationInProgress:
                    return "overlay_offline_favorization_in_progress";
                // Any other state, including values outside the named members, yields an empty
                // name.
                default:
                    return string.Empty;
            }
        }
    }
}
