/*
 * Converts between a bool favorite flag and FavorizationState: only Favorized maps to true, and
 * false maps to NotFavorized.
 */
namespace DorvaLin.Core.Storage.Common
{
  public static class FavorizationStateUtils
  {
    public static bool ToIsFavorite(this FavorizationState favorizationState)
    {
      return favorizationState == FavorizationState.Favorized;
    }

    public static FavorizationState ToFavorizationState(this bool isFavorite)
    {
      return isFavorite ? FavorizationState.Favorized : FavorizationState.NotFavorized;
    }
  }
}
