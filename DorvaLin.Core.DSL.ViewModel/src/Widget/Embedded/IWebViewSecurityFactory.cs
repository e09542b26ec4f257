using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Common.Web.Hosting;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    /// <summary>
    /// Builds web view security objects, either the default one or one that also covers a hosted
    /// web session.
    /// </summary>
    public interface IWebViewSecurityFactory
    {
        /// <summary>
        /// Creates a default implementation for IWebViewSecurity.
        /// </summary>
        /// <returns>Default IWebViewSecurity implementation</returns>
        IWebViewSecurity CreateDefault();

        /// <summary>
        /// Creates a default implementation of IWebViewSecurity which works additionally for a hosted web session.
        /// </summary>
        /// <param name="webHostingSession">Web hosting session.</param>
        /// <returns></returns>
        IWebViewSecurity CreateForHostedWebSession(IWebHostingSession webHostingSession);
    }
}
