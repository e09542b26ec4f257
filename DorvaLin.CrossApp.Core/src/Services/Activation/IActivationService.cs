/*
 * Activation entry points: open a URI, check or open a file path under a FileOpeningIntent (Open
 * by default), and import a named stream, which returns a string.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;

namespace DorvaLin.CrossApp.Core.Services.Activation
{
    public interface IActivationService
    {
        void OpenUri(Uri uri);

        bool CanOpenFile(string path, FileOpeningIntent intent);

        void OpenFile(string path, FileOpeningIntent intent = FileOpeningIntent.Open);

        Task<string> ImportFileAsync(string filename, Stream stream);
    }
}
