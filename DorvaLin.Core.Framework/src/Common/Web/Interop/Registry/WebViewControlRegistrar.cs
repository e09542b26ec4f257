/*
 * Registers a web view control and returns a token for that registration.
 */
using DorvaLin.Core.Framework.Common.Controls.Web;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Registry
{
	public delegate WebViewControlRegistrationToken WebViewControlRegistrar(ICrossWebViewControl webView);
}
