/*
 * Hands out fluent builders for plain or bridged channels. Options set on a builder are stored
 * until Build, which creates a fresh control collection and a script invoker over it, picks the
 * client security, lets the subclass construct the channel and then attaches it to the session if
 * one was set. The bridged builder additionally wraps its interop object in a bridge that shares
 * the same invoker.
 */
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Common.Web.Interop.Registry;
using DorvaLin.Core.Framework.Common.Web.Interop.Script;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Interop
{
	internal class WebViewChannelBuilderFactory : IWebViewChannelBuilderFactory
	{
		private abstract class WebViewChannelBuilderBase<TWebViewChannel> : IWebViewChannelBuilder<TWebViewChannel>
			where TWebViewChannel : WebViewChannel
		{
			private IWebHostingSession _hostingSession;

			/// <summary>
			/// Stays null unless WithProgressTracker was called before Build; subclasses pass it
			/// straight into the channel.
			/// </summary>
			protected IProgressTracker ProgressTracker { get; private set; }

			public IWebViewChannelBuilder<TWebViewChannel> AttachedToHostingSession(IWebHostingSession hostingSession)
			{
				_hostingSession = hostingSession;
				return this;
			}

			public IWebViewChannelBuilder<TWebViewChannel> WithProgressTracker(IProgressTracker progressTracker)
			{
				ProgressTracker = progressTracker;
				return this;
			}

			public TWebViewChannel Build()
			{
				var controlCollection = new WebViewControlCollection();
				var scriptInvoker = new WebViewScriptInvoker(controlCollection);
				// Without a session the channel gets WebClientSecurity.Insecure instead of the
				// session's client security.
				var clientSecurity = _hostingSession != null ? _hostingSession.ClientSecurity : WebClientSecurity.Insecure;
				var channel = Build(controlCollection, scriptInvoker, clientSecurity);
				// Attaching happens after construction so the overridden attach in a bridged
				// channel sees its bridge already set.
				if (_hostingSession != null)
				{
					channel.AttachToHostingSession(_hostingSession);
				}
				return channel;
			}

			protected abstract TWebViewChannel Build(IWebViewControlCollection controlCollection, IWebViewScriptInvoker scriptInvoker, IWebClientSecurity clientSecurity);
		}

		private class WebViewChannelBuilder : WebViewChannelBuilderBase<WebViewChannel>
		{
			protected override WebViewChannel Build(IWebViewControlCollection controlCollection, IWebViewScriptInvoker scriptInvoker, IWebClientSecurity clientSecurity)
			{
				return new WebViewChannel(controlCollection, scriptInvoker, clientSecurity, ProgressTracker);
			}
		}

		private class BridgedWebViewChannelBuilder : WebViewChannelBuilderBase<BridgedWebViewChannel>
		{
			private readonly object _interopObject;

			public BridgedWebViewChannelBuilder(object interopObject)
			{
				_interopObject = interopObject;
			}

			protected override BridgedWebViewChannel Build(IWebViewControlCollection controlCollection, IWebViewScriptInvoker scriptInvoker, IWebClientSecurity clientSecurity)
			{
				// The bridge gets the same invoker as the channel, so its scripts reach exactly
				// the controls registered through this channel's registrar.
				var bridge = new WebViewBridge(scriptInvoker, _interopObject);
				return new BridgedWebViewChannel(controlCollection, scriptInvoker, clientSecurity, ProgressTracker, bridge);
			}
		}

		public IWebViewChannelBuilder<IWebViewChannel> Create()
		{
			return new WebViewChannelBuilder();
		}

		public IWebViewChannelBuilder<IBridgedWebViewChannel> CreateBridged(object interopObject)
		{
			return new BridgedWebViewChannelBuilder(interopObject);
		}
	}
}
