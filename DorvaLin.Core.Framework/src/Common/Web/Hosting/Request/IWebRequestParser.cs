/*
 * Internal parser that builds an IWebRequest from a raw request stream and a base URI, with
 * cancellation.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Request
{
    internal interface IWebRequestParser
    {
        Task<IWebRequest> ParseAsync(IWebRequestStream stream, Uri baseUri, CancellationToken cancellationToken);
    }
}
