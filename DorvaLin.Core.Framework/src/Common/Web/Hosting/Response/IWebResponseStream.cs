/*
 * Disposable output stream that accepts text lines or a byte buffer range, both written
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response
{
    public interface IWebResponseStream : IDisposable
    {
        Task WriteLinesAsync(IEnumerable<string> lines);

        Task WriteAsync(byte[] buffer, int offset, int count);
    }
}
