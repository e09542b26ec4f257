/*
 * Disposable raw request stream, read asynchronously into a caller's buffer range, with the read
 * count returned.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Request
{
    public interface IWebRequestStream : IDisposable
    {
        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);
    }
}
