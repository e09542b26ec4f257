/*
 * Declares strategy creation by extension and intent, and a handler check by extension alone.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    public interface IFileOpeningStrategyFactory
    {
        IFileOpeningStrategy CreateFileOpeningStrategy(string fileExtension, FileOpeningIntent intent);

        bool HasHandlerForFileType(string extension);
    }
}
