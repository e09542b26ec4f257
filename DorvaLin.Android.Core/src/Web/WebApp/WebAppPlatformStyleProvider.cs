/*
 * Supplies fixed web app styling values for Android: the Lato font stack, the path of its
 * stylesheet and the large font size.
 */
namespace DorvaLin.Android.Core.Web.WebApp
{
    using System;

    using DorvaLin.Core.Framework.WebApp.Styling;

    public class WebAppPlatformStyleProvider : IWebAppPlatformStyleProvider
    {
        public String FontFamily => "'Lato', sans-serif";

        public String WebFontStylesheetUrl => "/static/fonts/Lato.css";

        public String FontSizeLarge => "22px";
    }
}
