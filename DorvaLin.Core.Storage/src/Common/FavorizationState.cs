/*
 * Three favorization states, including one for a favorization still in progress.
 */
namespace DorvaLin.Core.Storage.Common
{
	public enum FavorizationState
	{
		NotFavorized,
		Favorized,
		FavorizationInProgress
	}
}
