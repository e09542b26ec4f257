/*
 * Provides design tokens and a web font stylesheet URL for styling hosted web apps.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Tokens;

namespace DorvaLin.Core.Framework.WebApp.Styling {
    public interface IWebAppStyleProvider {
        IReadOnlyList<DesignToken> Tokens { get; }

        string WebFontStylesheetUrl { get; }
    }
}
