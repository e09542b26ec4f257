/*
 * Declares a chainable builder that attaches a hosting session and a progress tracker before Build
 * returns the channel. Because of out variance, it can serve as a builder of a base channel type.
 */
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Web.Hosting;

namespace DorvaLin.Core.Framework.Common.Web.Interop
{
	public interface IWebViewChannelBuilder<out TWebViewChannel>
        where TWebViewChannel : IWebViewChannel
    {
        IWebViewChannelBuilder<TWebViewChannel> AttachedToHostingSession(IWebHostingSession hostingSession);
        IWebViewChannelBuilder<TWebViewChannel> WithProgressTracker(IProgressTracker progressTracker);
        TWebViewChannel Build();
    }
}
