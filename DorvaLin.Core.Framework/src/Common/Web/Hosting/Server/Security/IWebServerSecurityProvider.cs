/*
 * Declares a provider that exposes the currently applicable server security.
 */
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security
{
	public interface IWebServerSecurityProvider
    {
        IWebServerSecurity Current { get; }
    }
}
