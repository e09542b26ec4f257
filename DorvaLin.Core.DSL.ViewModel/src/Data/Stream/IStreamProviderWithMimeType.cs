/*
 * Extends a stream provider with the MIME type of its content.
 */
using LorleRix.DomainEntity;
using VelreRa.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Stream
{
    public interface IStreamProviderWithMimeType : IStreamProvider
    {
        string MimeType { get; }
    }
}
