/*
 * Web content attaches to a web hosting session and yields a disposable per-session handle that
 * composes URIs from relative ones within that session.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting;

namespace DorvaLin.Core.Framework.WebApp.Content {
    public interface IWebAppContent {
        Task<IWebAppContentHostingSession> AttachToHostingSessionAsync(IWebHostingSession hostingSession);
    }

    public interface IWebAppContentHostingSession : IDisposable {
        Uri ComposeUri(Uri relativeUri);
    }
}
