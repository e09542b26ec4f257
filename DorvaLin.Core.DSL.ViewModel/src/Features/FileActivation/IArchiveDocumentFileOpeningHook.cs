/*
 * Declares a hook with a GUID and priority flag that handles a file asynchronously and returns an
 * opening result.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    public interface IArchiveDocumentFileOpeningHook
    {
        GUID Guid { get; }

        bool Prioritized { get; }

        Task<ArchiveDocumentFileOpeningResult> HandleAsync(ICrossPlatformFile file);
    }
}
