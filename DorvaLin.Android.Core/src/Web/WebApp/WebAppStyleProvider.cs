using DorvaLin.Core.Framework.WebApp.Styling;

namespace DorvaLin.Android.Core.Web.WebApp
{
    /// <summary>
    /// Fixed font settings given to web apps (the platform part of 018's web app style provider);
    /// the stylesheet path is relative to the local web server.
    /// </summary>
    public class WebAppStyleProvider : IWebAppPlatformStyleProvider
    {
        public string FontFamily
        {
            get { return "'Lato', sans-serif"; }
        }

        public string WebFontStylesheetUrl
        {
            get { return "/static/fonts/Lato.css"; }
        }

        public string FontSizeLarge
        {
            get { return "22px"; }
        }

        public string FontSizeMedium
        {
            get { return "18px"; }
        }

        public string FontSizeSmall
        {
            get { return "14px"; }
        }
    }
}
