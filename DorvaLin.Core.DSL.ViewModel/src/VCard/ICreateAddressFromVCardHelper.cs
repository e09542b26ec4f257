using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    /// <summary>
    /// Provides logic to fill values correct and write the different tables of the address
    /// </summary>
    public interface ICreateAddressFromVCardHelper
    {
        /// <summary>
        ///     Creates the linked document for creating, that store the image in the entity - "BusinessCard"
        /// </summary>
        Task CreateLinkedBusinessCardDocument(GUID addressGuid, AddressImage businessCardImage);
        /// <summary>
        /// Builds the contact from an already parsed VCard and links it to the given target.
        /// </summary>
        void CreateContact(VCard vCard, LinkTarget linkTarget);
        /// <summary>
        /// Handles values, that maybe needs additional logic to be filled
        /// </summary>
        void CorrectValues(Dictionary<FieldName, object> parsedVCard, bool isCompany);
        /// <summary>
        /// Attaches the image as the profile picture of the address that is being saved.
        /// </summary>
        void AddProfileImageToAddress(SavingDataObject address, AddressImage image);
    }
}
