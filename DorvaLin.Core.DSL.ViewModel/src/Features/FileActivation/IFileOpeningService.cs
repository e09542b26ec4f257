/*
 * Declares a check by extension and intent, and opening a path, with intent defaulting to Open.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    public interface IFileOpeningService
    {
        bool CanOpenFile(string extension, FileOpeningIntent intent);

        Task OpenFile(string path, FileOpeningIntent intent = FileOpeningIntent.Open);
    }
}
