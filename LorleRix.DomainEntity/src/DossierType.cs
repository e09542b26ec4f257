/*
 * Kinds of dossier, with fixed numbers from 0 to 4.
 */
namespace LorleRix.DomainEntity
{
    public enum DossierType
    {
        Regular = 0,
        
        AddressCompany = 1,
        
        AddressContact = 2,
        
        AddressOverall = 3,
        
        AddressCorporateGroup = 4,

        /// <summary>
        /// These aliases carry the values 1 and 2, so they compare equal to AddressCompany and
        /// AddressContact.
        /// </summary>
        Company = AddressCompany,
        ContactPerson = AddressContact
    }
}
