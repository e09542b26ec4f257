/*
 * Declares file handling that yields an opening result, plus hook registration returning an
 * IDisposable.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    public interface IArchiveDocumentFileOpeningService
    {
        Task<ArchiveDocumentFileOpeningResult> HandleAsync(ICrossPlatformFile file);

        IDisposable RegisterHook(IArchiveDocumentFileOpeningHook hook);
    }
}
