/*
 * Injects styling into a hosted web view once its content has loaded. InjectAsync builds a script
 * through CreateStyleScript and runs it in the view model's content. The script may first link a
 * web-font stylesheet; AppendStylesheet uses the URL as-is when it is absolute, or resolves it
 * against the hosting session root when it is relative. The script then sets CSS custom properties
 * on "my-day-element" from the platform style provider and the design tokens.
 */
using System;
using DorvaLin.Core.Framework.WebApp.Styling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded.UserContents
{
    internal class MyDayStyleUserContent : WebUserContent
    {
        private readonly IWebAppPlatformStyleProvider _webAppPlatformStyleProvider;

        internal MyDayStyleUserContent(IWebAppPlatformStyleProvider webAppPlatformStyleProvider)
        {
            _webAppPlatformStyleProvider = webAppPlatformStyleProvider;
        }

        public override async System.Threading.Tasks.Task InjectAsync(IWebViewModel webViewModel)
        {
            var content = webViewModel.Content;
            // Without content there is nothing to run the script in, so injection is skipped
            // silently.
            if(content == null)
            {
                return;
            }

            var styleScript = CreateStyleScript(webViewModel);

            // The script is queued with the AfterLoaded execution time rather than run
            // immediately.
            await content.ExecuteJavaScript(styleScript, Framework.Widget.Web.HtmlFrameContentExecutionTime.AfterLoaded);
        }

        private string CreateStyleScript(IWebViewModel webViewModel)
        {
            var styleInjectorScriptBuilder = new StyleInjectorScriptBuilder();

            var stylesheet = _webAppPlatformStyleProvider.WebFontStylesheetUrl;
            // A null or empty URL skips only the stylesheet, and the custom properties are still
            // added.
            if(!string.IsNullOrEmpty(stylesheet))
            {
                AppendStylesheet(webViewModel, styleInjectorScriptBuilder, stylesheet);
            }

            styleInjectorScriptBuilder.AppendStyle("my-day-element", true, styleCollection =>
            {
                styleCollection.AddStyle("--my-day-font-family", _webAppPlatformStyleProvider.FontFamily);
                styleCollection.AddStyle("--my-day-big-font-size", _webAppPlatformStyleProvider.FontSizeLarge);
                styleCollection.AddStyle("--my-day-medium-font-size", Base.Resource.Tokens.DesignTokens.SizeFontMedium.Value);
                styleCollection.AddStyle("--my-day-small-font-size", Base.Resource.Tokens.DesignTokens.SizeFontSmall.Value);
                
                // The line height reuses the medium font size token, so it follows any change to
                // that token.
                styleCollection.AddStyle("--my-day-list-item-line-height", Base.Resource.Tokens.DesignTokens.SizeFontMedium.Value);
            });

            return styleInjectorScriptBuilder.Build();
        }

        private void AppendStylesheet(IWebViewModel webViewModel, StyleInjectorScriptBuilder styleInjectorScriptBuilder, string stylesheetUrl)
        {
            // An absolute URL is linked unchanged.
            if (Uri.IsWellFormedUriString(stylesheetUrl, UriKind.Absolute))
            {
                styleInjectorScriptBuilder.AppendExternalStylesheet(stylesheetUrl);
                return;
            }

            // A string that is neither a well-formed absolute nor a well-formed relative URI adds
            // no stylesheet.
            if (Uri.IsWellFormedUriString(stylesheetUrl, UriKind.Relative))
            {
                var hostingSession = (webViewModel as IWebViewModelWithHosting)?.HostingSession;
                // A view model that does not implement IWebViewModelWithHosting, or has no
                // session, gets no stylesheet.
                if (hostingSession == null)
                {
                    return;
                }

                // Standard Uri base resolution applies, so a root without a trailing slash has its
                // last path segment replaced by the relative path.
                var uri = new Uri(hostingSession.ComposeUri(Framework.Common.Web.Hosting.WebPath.Root), stylesheetUrl);

                styleInjectorScriptBuilder.AppendExternalStylesheet(uri.ToString());
            }
        }
    }
}
