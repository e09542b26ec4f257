/*
 * Exposes a single default set of web view security settings.
 */
namespace DorvaLin.Core.Framework.Common.Web.Security
{
    public interface IWebViewDefaultSecurityProvider
    {
        IWebViewSecurity Default { get; }
    }
}
