/*
 * Base channel that holds the control collection plus the script invoker, security and progress
 * tracker passed to it; disposing the channel disposes only the collection.
 */
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Interop.Registry;
using DorvaLin.Core.Framework.Common.Web.Interop.Script;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Interop
{
	internal class WebViewChannel : IWebViewChannel
	{
		private readonly IWebViewControlCollection _controlCollection;

		/// <summary>
		/// Each read builds a new registrar over the collection's private register method.
		/// </summary>
		public WebViewControlRegistrar ControlRegistrar => _controlCollection.Registrar;

		public WebViewChannel(IWebViewControlCollection controlCollection, IWebViewScriptInvoker scriptInvoker, IWebClientSecurity clientSecurity, IProgressTracker progressTracker)
		{
			_controlCollection = controlCollection;
			ScriptInvoker = scriptInvoker;
			Security = clientSecurity;
			ProgressTracker = progressTracker;
		}

		public IWebViewScriptInvoker ScriptInvoker { get; }

		public IWebClientSecurity Security { get; }

		public IProgressTracker ProgressTracker { get; }

		/// <summary>
		/// Does nothing here; the builder calls it after construction when a session was given, and
		/// the bridged channel overrides it.
		/// </summary>
		public virtual void AttachToHostingSession(IWebHostingSession hostingSession)
		{
		}

		public void Dispose()
		{
			_controlCollection?.Dispose();
		}
	}
}
