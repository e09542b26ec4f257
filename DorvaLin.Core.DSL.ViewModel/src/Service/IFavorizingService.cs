using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// A service to handle whether an ObjectType supports the Favorizing functionality
    /// </summary>
    public interface IFavorizingService
    {
        /// <summary>
        /// Check if the provided ObjectTypeName represents an ObjectType that supports the favorizing functionality.
        /// </summary>
        /// <param name="objectTypeName"> The ObjectTypeName of data object to check</param>
        /// <returns>True if the data object's ObjectType supports the favorizing functionality, false otherwise.</returns>
        bool CanFavorizeDataObject(ObjectTypeName objectTypeName);

        /// <summary>
        /// Check if the provided ObjectTypeName represents an ObjectType that supports the favorizing functionality.
        /// </summary>
        /// <param name="objectTypeName"> The ObjectTypeName of data object to check</param>
        /// <returns>True if the data object's ObjectType supports the favorizing functionality, false otherwise.</returns>
        bool CanFavorizeViewObject(ObjectTypeName objectTypeName);
    }
}
