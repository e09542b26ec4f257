/*
 * Returns either the default web view security or the one for a hosting session.
 */
using DorvaLin.Core.Framework.Common.Web.Hosting;

namespace DorvaLin.Core.Framework.Common.Web.Security
{
    public interface IWebViewSecurityProvider
    {
        IWebViewSecurity Default { get; }
        IWebViewSecurity GetForHostingSession(IWebHostingSession hostingSession);
    }
}
