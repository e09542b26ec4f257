/*
 * Disposable response holding a status code with its status text, additional headers and its
 * content.
 */
using System;
using System.Net;
using LorleRix.Backend.Http;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response
{
    public interface IWebResponse : IDisposable
    {
        HttpStatusCode StatusCode { get; }
        string Status { get; }

        IReadOnlyHttpHeaderCollection AdditionalHeaders { get; }

        IWebResponseContent Content { get; }
    }
}
