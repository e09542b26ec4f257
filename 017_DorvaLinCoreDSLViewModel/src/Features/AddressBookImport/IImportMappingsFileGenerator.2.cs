using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    /// <summary>
    /// Writes the file that maps contact fields for the import.
    /// </summary>
    public interface IImportMappingsFileGenerator
    {
        /// <summary>
        /// hasTags must agree with whether the CSV was written with tags.
        /// </summary>
        Task CreateMappingsFile(
            AddressBookContacts contacts,
            ICrossPlatformFile outFile,
            bool ignoreDuplicates,
            bool hasTags = false);
    }
}
