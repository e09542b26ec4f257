/*
 * Hands files and URIs to the operating system: launching files for viewing or editing, exporting,
 * sharing, opening URLs and URIs, plus setting the app language.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface ISystemServices
    {
        Task<bool> LaunchFileAsync(ICrossPlatformFile file, bool displayAppChooser = false, bool writable = false);
        Task<bool> LaunchFileForEditingAsync(ICrossPlatformFile file, bool displayAppChooser = false);
        Task<bool> ExportFileAsync(ICrossPlatformFile file, string filename = null);
        Task ShareFileAsync(ICrossPlatformFile file, string filename = null);

        void OpenUrl(string url);
        void OpenUri(Uri uri);
        Task ShareUriAsync(Uri uri);
        void SetLanguage(string language);    
    }
}
