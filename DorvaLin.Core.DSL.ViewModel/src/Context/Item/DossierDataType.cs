/*
 * Separates regular dossier data from two address-level kinds: overall and corporate group.
 */
namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    public enum DossierDataType
    {
        Regular,
        AddressOverall,
        AddressCorporateGroup
    }
}
