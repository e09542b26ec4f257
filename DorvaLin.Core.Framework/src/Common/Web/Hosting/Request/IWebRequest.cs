/*
 * Incoming web request exposing the method, path, absolute URI, headers with the Authorization
 * value, body length and optional body content type. The body is not exposed as a stream; callers
 * copy it into a stream of their own with CopyBodyToAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Http;
using System;
using System.IO;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Request
{
    public interface IWebRequest
    {
        string Method { get; }

        string Path { get; }
        Uri AbsoluteUri { get; }

        IReadOnlyHttpHeaderCollection Headers { get; }
        string Authorization { get; }

        long BodyLength { get; }

        WebContentType? BodyContentType { get; }

        Task CopyBodyToAsync(Stream targetStream, CancellationToken cancellationToken = default);
    }
}
