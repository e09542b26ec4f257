/*
 * Supplies the web app's design tokens. It copies the shared token list and substitutes platform
 * values for the base font family and the large font size, keeping every other token as is. The
 * list is built on the first read of Tokens and then reused. The stylesheet URL is forwarded from
 * the platform provider on every read.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Tokens;

namespace DorvaLin.Core.Framework.WebApp.Styling
{
    internal sealed class WebAppStyleProvider : IWebAppStyleProvider
    {
        private readonly IWebAppPlatformStyleProvider _webAppPlatformStyleProvider;

        public IReadOnlyList<DesignToken> Tokens => _tokens ?? (_tokens = CreateTokens());

        private IReadOnlyList<DesignToken> _tokens;

        public string WebFontStylesheetUrl => _webAppPlatformStyleProvider.WebFontStylesheetUrl;

        public WebAppStyleProvider(IWebAppPlatformStyleProvider webAppPlatformStyleProvider)
        {
            _webAppPlatformStyleProvider = webAppPlatformStyleProvider;
        }

        private IReadOnlyList<DesignToken> CreateTokens()
        {
            return DesignTokens.AllTokens
                .Select(token =>
                {
                    // Tokens are matched by exact name, so any other token keeps its shared value.
                    switch (token.Name)
                    {
                        case "font-family-base":
                            return new DesignToken(token.Name, _webAppPlatformStyleProvider.FontFamily);

                        case "size-font-large":
                            return new DesignToken(token.Name, _webAppPlatformStyleProvider.FontSizeLarge);

                        default:
                            return token;
                    }
                })
                .ToList();
        }
    }
}
