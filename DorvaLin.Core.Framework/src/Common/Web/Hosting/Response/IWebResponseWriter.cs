/*
 * Internal writer that sends one IWebResponse to a response stream, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response
{
    internal interface IWebResponseWriter
    {
        Task WriteAsync(IWebResponse response, IWebResponseStream responseStream, CancellationToken cancellationToken);
    }
}
