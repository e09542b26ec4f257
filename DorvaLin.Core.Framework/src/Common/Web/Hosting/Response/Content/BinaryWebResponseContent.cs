/*
 * Wraps an in-memory byte array as response content: Length comes from the array, and WriteAsync
 * sends the whole array in one call. It never sets a cache duration, and Dispose does nothing.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content
{
    public class BinaryWebResponseContent : IWebResponseContent
    {
        private readonly byte[] _bytes;

        public ContentType ContentType { get; }

        public long? Length { get; }

        public TimeSpan? CacheDuration => null;

        public BinaryWebResponseContent(byte[] bytes, ContentType contentType)
        {
            _bytes = bytes;

            ContentType = contentType;
            Length = bytes.Length;
        }

        public async Task WriteAsync(IWebResponseStream responseStream)
        {
            await responseStream.WriteAsync(_bytes, 0, _bytes.Length);
        }

        public void Dispose()
        {
        }
    }
}
