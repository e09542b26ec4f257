/*
 * Copies a readable stream to the response stream in 81920-byte chunks until a read returns zero
 * bytes. Each write sends only the bytes that the last read returned. The source stream is neither
 * rewound nor closed here.
 */
using System.IO;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response
{
    internal static class WebResponseStreamExtensions
    {
        private const int DEFAULT_COPY_BUFFER_SIZE = 81920;

        public static async Task WriteAsync(this IWebResponseStream responseStream, Stream sourceStream)
        {
            var buffer = new byte[DEFAULT_COPY_BUFFER_SIZE];
            int bytesRead;

            while ((bytesRead = await sourceStream.ReadAsync(buffer, 0, buffer.Length)) != 0)
            {
                await responseStream.WriteAsync(buffer, 0, bytesRead);
            }
        }
    }
}
