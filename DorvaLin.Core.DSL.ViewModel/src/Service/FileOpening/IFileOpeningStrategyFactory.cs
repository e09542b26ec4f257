/*
 * Creates the opening strategy for a file extension and opening intent, and tells whether any
 * handler exists for an extension.
 */
using DorvaLin.Core.Base.Setting.Value;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public interface IFileOpeningStrategyFactory
    {
        IFileOpeningStrategy CreateFileOpeningStrategy(
            string fileExtension,
            FileOpeningParameters.OpeningIntent intent);

        bool HasHandlerForFileType(string extension);
    }
}
