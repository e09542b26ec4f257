/*
 * Extends the plain channel with one bridge object, handed in by the builder, that it exposes
 * through three narrower interfaces, and serves the bridge script file from the hosting session it
 * is attached to.
 */
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Common.Web.Interop.Registry;
using DorvaLin.Core.Framework.Common.Web.Interop.Script;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Interop
{
	internal class BridgedWebViewChannel : WebViewChannel, IBridgedWebViewChannel
	{

		private readonly IWebViewBridge _bridge;

		public IWebViewNativeBridge NativeBridge => _bridge;

		public IWebViewWebBridge WebBridge => _bridge;

		public IWebViewBridgeScript BridgeScript => _bridge;

		public BridgedWebViewChannel(IWebViewControlCollection controlCollection, IWebViewScriptInvoker scriptInvoker, IWebClientSecurity clientSecurity, IProgressTracker progressTracker, IWebViewBridge bridge)
			: base(controlCollection, scriptInvoker, clientSecurity, progressTracker)
		{
			_bridge = bridge;
		}

		public override void AttachToHostingSession(IWebHostingSession hostingSession)
		{
			base.AttachToHostingSession(hostingSession);

			// Runs the base attach first, then maps the bridge script's file name to its request
			// handler as a global file in that session.
			hostingSession.MapGlobalFile(BridgeScript.Filename, BridgeScript.RequestHandler);
		}
	}
}
