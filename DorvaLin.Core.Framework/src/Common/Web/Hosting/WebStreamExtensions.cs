/*
 * Copies bytes through a buffer between web request or response streams and ordinary streams. The
 * request overload moves at most a given byte count into a target stream. The response overload
 * reads a source stream to its end and writes all of it to the response.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;

namespace DorvaLin.Core.Framework.Common.Web.Hosting
{
    internal static class WebStreamExtensions
    {
        private const int DEFAULT_COPY_BUFFER_SIZE = 81920;

        [NotNull, ItemNotNull]
        public static async Task CopyToAsync([NotNull] this IWebRequestStream requestStream,
            [NotNull] Stream targetStream, long length, CancellationToken cancellationToken = default)
        {
            // The buffer is never larger than the expected length, so a small body gets a small
            // buffer. For a length of 100000 the buffer is 81920 bytes, the first read asks for
            // 81920 and the second for the remaining 18080.
            var bytes = new byte[Math.Min(length, DEFAULT_COPY_BUFFER_SIZE)];
            int bytesRead;
            var totalBytesWritten = 0;

            while ((bytesRead = await requestStream.ReadAsync(bytes, 0, (int)Math.Min(bytes.Length, length - totalBytesWritten), cancellationToken)) > 0)
            {
                await targetStream.WriteAsync(bytes, 0, bytesRead, cancellationToken);

                totalBytesWritten += bytesRead;

                // Copying stops once the given length is reached. It can stop earlier if the
                // stream ends, and no read goes past the length.
                if (totalBytesWritten >= length)
                    break;
            }
        }

        [NotNull, ItemNotNull]
        public static async Task CopyToAsync([NotNull] this IWebResponseStream responseStream,
            [NotNull] Stream sourceStream, CancellationToken cancellationToken = default)
        {
            var buffer = new byte[DEFAULT_COPY_BUFFER_SIZE];
            int bytesRead;

            // A read that returns zero marks the end of the source, and no length limit applies
            // here.
            while ((bytesRead = await sourceStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) != 0)
                await responseStream.WriteAsync(buffer, 0, bytesRead);
        }
    }
}
