/*
 * Opens files directly, or stores one pending file to open later, and tells whether a given file
 * extension can be opened.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Setting.Value;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public interface IFileOpeningService
    {
        void StorePendingFile(string path, FileOpeningParameters parameters = null);

        void ClearPendingFile();

        void StoreFileOpeningError();

        Task OpenFile(string path, FileOpeningParameters parameters = null);

        Task OpenPendingFile();

        bool HasPendingFile { get; }

        bool CanOpenFile(string extension);
    }
}
