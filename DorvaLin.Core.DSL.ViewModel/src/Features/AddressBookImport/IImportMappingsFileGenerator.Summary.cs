using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    /// <summary>
    /// Writes the file that maps contact fields for the import.
    /// </summary>
    public partial interface IImportMappingsFileGenerator
    {
    }
}
