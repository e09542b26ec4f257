/*
 * Serves a Base64 string as a stream, together with the MIME type it was given.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Stream
{
    public class Base64StreamProvider : IStreamProviderWithMimeType
    {
        private readonly string _base64;

        public string MimeType { get; }

        public Base64StreamProvider(string base64, string mimeType)
        {
            MimeType = mimeType;
            _base64 = base64;
        }

        public Task<System.IO.Stream> GetStreamAsync()
        {
            // Each call decodes again into a fresh in-memory stream. Invalid Base64 throws
            // FormatException from this method directly rather than through the returned task.
            return Task.FromResult<System.IO.Stream>(new MemoryStream(Convert.FromBase64String(_base64)));
        }
    }
}
