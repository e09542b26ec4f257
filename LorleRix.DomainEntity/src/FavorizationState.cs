namespace LorleRix.DomainEntity
{
    /// <summary>
    /// The numeric values start at 0, so the default value is NotFavorized.
    /// </summary>
    public enum FavorizationState
    {
        /// <summary>
        /// Object is not added to favorites.
        /// </summary>
        NotFavorized = 0,

        /// <summary>
        /// Object has been successfully added to favorites.
        /// </summary>
        Favorized,

        /// <summary>
        /// Currently an object is either added or removed to favorites.
        /// </summary>
        FavorizationInProgress
    }
}
