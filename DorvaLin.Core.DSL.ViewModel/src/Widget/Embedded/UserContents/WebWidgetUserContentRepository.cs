/*
 * Maps a composed web widget id to the extra content injected into that widget's web view. Only
 * the MyDay id yields one MyDayStyleUserContent, built with the shared style provider, and every
 * other id yields an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.WebApp.Styling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded.UserContents
{
    public class WebWidgetUserContentRepository : IWebWidgetUserContentRepository
    {
        private readonly IWebAppPlatformStyleProvider _webAppPlatformStyleProvider;

        public WebWidgetUserContentRepository(IWebAppPlatformStyleProvider webAppPlatformStyleProvider)
        {
            _webAppPlatformStyleProvider = webAppPlatformStyleProvider;
        }

        public IEnumerable<IWebUserContent> GetUserContents(string webWidgetId)
        {
            // This is an exact, case-sensitive match against the "appId.widgetId" key that
            // WebWidgetViewModel composes.
            if (webWidgetId == "smartdesign.myday.MyDay")
            {
                return new MyDayStyleUserContent(_webAppPlatformStyleProvider).Yield();
            }

            return Enumerable.Empty<IWebUserContent>();
        }
    }
}
