using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// InApp web apps behind the licence check: the seed's web app in WebAppHostView over its WebAppFrameViewModel.
    /// </summary>
    [Collection("Behind the licence check")]
    public class FrameworkWebAppTests
    {
        private readonly BehindLicenceSession _session;

        public FrameworkWebAppTests(BehindLicenceSession session)
        {
            _session = session;
        }

        /// <summary>
        /// The app's link opens the web app: its page comes from the app's own web server on 127.0.0.1, which proxies the
        /// server's package of the app, and the web view gets the bridge; the page's calls through the bridge answer: a REST
        /// call in the user's session, and a dialog, answered when its button is tapped.
        /// </summary>
        [Fact]
        public void TheWebAppsPageIsServedLocallyAndItsBridgeCallsAnswer()
        {
            _session.Host.Deliver(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("gw-mobile://app/smartdesign.webapp.addresses")).AddCategory(Intent.CategoryBrowsable));

            WebAppFrameViewModel frame = null;
            Assert.True(SpinWait.SpinUntil(() => (frame = Widgets().OfType<WebAppFrameViewModel>().FirstOrDefault())?.Url != null, TimeSpan.FromSeconds(60)));
            Assert.StartsWith("http://127.0.0.1:", frame.Url);
            Assert.EndsWith("/apps/content/smartdesign.webapp.addresses/index.html", frame.Url);
            Shows("[web ] " + frame.Url + "  (loaded: 200", "script: // Page side of the web app API");

            _session.Host.CallPage("DORVALIN_DIRECT_API.fetch", "[\"p1\", {\"method\": \"GET\", \"path\": \"v6.0/type/ADDRESS/list\"}]");
            Shows("script: SD_DIRECT_API._resolvePromise(\"p1\", \"{\\n  \\\"status\\\": 200");
            _session.Host.CallPage("DORVALIN_DIRECT_API.showDialog", "[\"Address count\", \"3 addresses\", \"info\", \"ok\", true, \"p2\"]");
            Shows("-- dialog: Address count", "3 addresses");
            Assert.True(_session.Host.Tap("Dialog OK button"));
            Shows("script: SD_DIRECT_API._resolvePromise(\"p2\"");
        }

        private void Shows(params string[] texts)
        {
            Assert.True(_session.Host.WaitFor(() => texts.All(_session.Host.Show().Contains), TimeSpan.FromSeconds(30)), string.Join(" | ", texts) + "\n" + _session.Host.Show());
        }

        private static IEnumerable<WidgetViewModel> Widgets()
        {
            var frame = IOC.Resolve<IWindowManager>().Window?.CurrentTab?.CurrentFrame;
            return Enumerable.Range(0, frame?.ColumnCount ?? 0).Select(column => frame.GetFormContainer(column)?.Form?.RootWidget).Where(widget => widget != null);
        }
    }
}
