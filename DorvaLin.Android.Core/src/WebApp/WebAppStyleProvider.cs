/*
 * Supplies fixed font settings for web app styling: the Lato family with a sans-serif fallback,
 * the stylesheet address that loads Lato, and three pixel font sizes.
 */
using DorvaLin.Core.Framework.WebApp.Styling;

namespace DorvaLin.Android.Core.WebApp
{
	public class WebAppStyleProvider : IWebAppStyleProvider
	{
		public string FontFamily
		{
			get { return "'Lato', sans-serif"; }
		}

		public string WebFontUrl
		{
			// The stylesheet requests only the 300 weight of Lato.
			get { return "https://fonts.googleapis.com/css?family=Lato:300"; }
		}

		public string FontSizeBig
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
