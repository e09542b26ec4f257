/*
 * A callback that receives FavoriteStateChangedEventArgs, with no sender parameter.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    public delegate void FavoriteStateChangedEventHandler(FavoriteStateChangedEventArgs args);
}
