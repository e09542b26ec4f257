/*
 * Holds the subtype strings used for address and task icons, and the kinds of icon reference.
 */
namespace DorvaLin.Core.DSL.ViewModel.Resource
{
    public static class IconReferenceConstants
    {
        public const string SUBTYPE_ADDRESS_SINGLECONTACT = "singlecontact";
        public const string SUBTYPE_ADDRESS_COMPANY = "company";
        public const string SUBTYPE_ADDRESS_CONTACTPERSON = "contactperson";

        public const string SUBTYPE_TASK_TICKET = "ticket";
    }
    /// <summary>
    /// Unknown is the first member and therefore this enum's default value.
    /// </summary>
    public enum IconReferenceType
    {
        Unknown,
        ObjectType,
        FileType,
        View
    }
}
