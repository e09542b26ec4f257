/*
 * Declares conversion of address-book contacts for an object type into a CSV file with a
 * caller-chosen separator and optional tags.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public interface ICsvConverter
    {
        Task ConvertToCsvAsync(
            ObjectTypeName objectTypeName,
            AddressBookContacts contactsToConvert,
            string separator,
            ICrossPlatformFile outFile,
            string[] tags = null);
    }
}
