/*
 * Maps icon reference URLs, object type names, user types and address kinds to icon names.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Resource
{
    public interface IIconNameRepository
    {
        string GetIconNameForIconReferenceUrl(string iconReferenceUrl);

        /// <summary>
        /// Also reports what kind of reference the URL was, and whether a fallback name was
        /// returned instead of a match.
        /// </summary>
        string GetIconNameForIconReferenceUrl(string iconReferenceUrl,
                                              out IconReferenceType iconReferenceType,
                                              out bool isFallbackIconName);

        string GetIconNameForObjectTypeName(ObjectTypeName objectTypeName);

        string GetDefaultIconForUserType(UserType userType);
        
        string GetDefaultIconNameForBusinessCardByAddressType(bool isCompany);

        string GetDefaultIconNameForMapsBusinessCardByAddressType(bool isCompany);
    }
}
