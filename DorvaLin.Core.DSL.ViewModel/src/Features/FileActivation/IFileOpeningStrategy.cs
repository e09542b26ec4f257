/*
 * Declares one asynchronous processing step for a cross-platform file.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    public interface IFileOpeningStrategy
    {
        Task ProcessFileAsync(ICrossPlatformFile crossPlatformFile);
    }
}
