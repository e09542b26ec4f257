/*
 * Declares a disposable web view channel with a control registrar, a script invoker, client
 * security and a progress tracker.
 */
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Web.Interop.Registry;
using DorvaLin.Core.Framework.Common.Web.Interop.Script;
using System;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Interop
{
	public interface IWebViewChannel : IDisposable
    {
        WebViewControlRegistrar ControlRegistrar { get; }
        IWebViewScriptInvoker ScriptInvoker { get; }
		IWebClientSecurity Security { get; }
        IProgressTracker ProgressTracker { get; }
    }
}
