/*
 * Declares the one operation that writes an import mapping file for a set of contacts.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public partial interface IImportMappingsFileGenerator
    {
        Task CreateMappingsFile(AddressBookContacts contacts, ICrossPlatformFile outFile, bool ignoreDuplicates, bool hasTags = false);
    }
}
