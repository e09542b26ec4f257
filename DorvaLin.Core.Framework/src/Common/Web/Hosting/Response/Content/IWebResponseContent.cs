/*
 * Disposable response body with a content type, optional length and cache duration, written
 * asynchronously to a response stream.
 */
using VelreRa.Storage;
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content
{
    public interface IWebResponseContent : IDisposable
    {
        ContentType ContentType { get; }
        long? Length { get; }

        TimeSpan? CacheDuration { get; }

        Task WriteAsync(IWebResponseStream responseStream);
    }
}
