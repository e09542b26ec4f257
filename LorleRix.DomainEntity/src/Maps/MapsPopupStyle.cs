/*
 * Whether a map popup is attached or floating; Attached is the default.
 */
namespace LorleRix.DomainEntity.Maps
{
    public enum MapsPopupStyle
    {
        Attached,
        Floating,
    }
}
