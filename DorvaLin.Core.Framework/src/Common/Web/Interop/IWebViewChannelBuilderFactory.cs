/*
 * Creates builders for plain channels, or for bridged channels around an interop object.
 */
using DorvaLin.Core.Framework.Common.Web.Hosting;

namespace DorvaLin.Core.Framework.Common.Web.Interop
{
	public interface IWebViewChannelBuilderFactory
    {
        IWebViewChannelBuilder<IWebViewChannel> Create();
        IWebViewChannelBuilder<IBridgedWebViewChannel> CreateBridged(object interopObject);
    }
}
