/*
 * Exposes native calls to JavaScript running in an Android WebView.
 * WebAppApiScriptInitializerWebObject runs a supplied callback when the page calls initApp.
 * WebAppApiWebObject passes each page call unchanged to an IWebAppSerializedApi: property reads,
 * navigation, URL changes, fetches, searches and resize requests. JSON arguments and tokens are
 * handed on as raw strings.
 */
using Android.Webkit;
using Java.Interop;
using Java.Lang;
using DorvaLin.Core.Framework.WebApp.Api;

namespace DorvaLin.Android.Core.WebApp
{
	public class WebAppApiScriptInitializerWebObject : Object
	{
		readonly System.Action _initializeApiScriptAction;

		public WebAppApiScriptInitializerWebObject (System.Action initializeApiScriptAction)
		{
			_initializeApiScriptAction = initializeApiScriptAction;
		}
		
		/// <summary>
		/// Export and JavascriptInterface together make the method callable from page script under
		/// its lowercase name.
		/// </summary>
		[Export]
		[JavascriptInterface]
		public void initApp ()
		{
			_initializeApiScriptAction.Invoke();
		}
	}

	public class WebAppApiWebObject : Object
	{
		private readonly IWebAppSerializedApi _webAppApi;

		public WebAppApiWebObject (IWebAppSerializedApi webAppApi)
		{
			_webAppApi = webAppApi;
		}
		
		[Export]
		[JavascriptInterface]
		public string getProperty (string propertyName)
		{
			return _webAppApi.GetProperty(propertyName);
		}
		
		[Export]
		[JavascriptInterface]
		public void navigate (string navigationParamsJson, string promiseToken)
		{
			_webAppApi.Navigate(navigationParamsJson, promiseToken);
		}
		
		[Export]
		[JavascriptInterface]
		public void navigateHome ()
		{
			_webAppApi.NavigateHome();
		}

		[Export]
		[JavascriptInterface]
		public void navigateBack ()
		{
			_webAppApi.NavigateBack();
		}
		
		[Export]
		[JavascriptInterface]
		public void urlChanged (string url)
		{
			_webAppApi.UrlChanged(url);
		}

		[Export]
		[JavascriptInterface]
		public void fetch (string token, string requestJson)
		{
			_webAppApi.Fetch(token, requestJson);
		}

		[Export]
		[JavascriptInterface]
		public void openSearch (string token, string objectTypeName, string queryJson)
		{
			_webAppApi.OpenSearch(token, objectTypeName, queryJson);
		}
		
		[Export]
		[JavascriptInterface]
		public void requestResize (double width, double height)
		{
			_webAppApi.RequestResize(width, height);
		}
	}
}
