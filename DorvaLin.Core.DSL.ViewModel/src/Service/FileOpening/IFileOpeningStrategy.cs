/*
 * Processes one cross-platform file with optional opening parameters. A factory chooses a strategy
 * per extension and intent.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Setting.Value;
namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public interface IFileOpeningStrategy
    {
        Task ProcessFileAsync(ICrossPlatformFile crossPlatformFile, FileOpeningParameters parameters = null);
    }
}
