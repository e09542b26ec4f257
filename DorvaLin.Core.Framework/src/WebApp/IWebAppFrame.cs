/*
 * What a web app frame exposes: a REST flag, a product key, the serialized API and the HTML
 * content, plus callbacks for URL changes and resize requests.
 */
using DorvaLin.Core.Framework.Widget.Web;
using DorvaLin.Core.Framework.WebApp.Api;

namespace DorvaLin.Core.Framework.WebApp
{
   public interface IWebAppFrame
   {
      bool RestEnabled { get; }
      string ProductKey { get; }
      IWebAppSerializedApi WebAppApi { get; }
      IHtmlFrameContent Content { get; }
      void OnWebAppUrlChange(string url);
      void RequestResize(double width, double height);
   }
}
