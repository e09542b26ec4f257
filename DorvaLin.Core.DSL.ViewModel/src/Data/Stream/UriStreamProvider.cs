/*
 * Downloads the content of a URI over HTTP, copies it into a local temporary file and returns a
 * stream read back from that file. MimeType stays null until a download has read the response
 * headers. Any failure, including a non-success status, is logged and gives a null result instead
 * of an exception.
 */
using System;
using System.Net.Http;
using VelreRa.Logging;
using VelreRa.Storage;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Stream
{
    /// <summary>
    /// Downloads data from a <code>Uri</code>
    /// </summary>
    public class UriStreamProvider : IStreamProviderWithMimeType
    {
        private static readonly ILogger Logger = LogManager.Get<UriStreamProvider>();
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly Uri _uri;

        public string MimeType { get; private set; }

        public UriStreamProvider([NotNull] IStorageItemRepository storageItemRepository, [NotNull] Uri uri)
        {
            _storageItemRepository = storageItemRepository;
            _uri = uri;
        }

        public async Task<System.IO.Stream> GetStreamAsync()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    using (var response = await client.GetAsync(_uri))
                    {
                        response.EnsureSuccessStatusCode();
                        using (var content = response.Content)
                        {
                            var headers = content.Headers?.ContentType;
                            // Set only as a side effect of the download, so callers must read
                            // MimeType after awaiting GetStreamAsync.
                            this.MimeType = headers?.MediaType;
                            var stream = await content.ReadAsStreamAsync();

                            // we don't just return the stream, because Android
                            // would "forget" about our ICloseWithGarbageCollection
                            var file = _storageItemRepository.GetTemporaryFile("VCardPhoto.tmp", default);
                            await file.WriteStreamAsync(stream);
                            return await file.ReadStreamAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed downloading URL stream for \"{_uri}\"", ex);
                // Callers must handle null, since no exception escapes this method.
                return null;
            }
        }
    }
}
