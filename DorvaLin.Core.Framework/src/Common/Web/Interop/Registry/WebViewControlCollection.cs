/*
 * Keeps the set of live web view controls, keyed by registration tokens: the registrar hands a
 * control to RegisterWebView, which returns a token whose disposal removes that control again.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Controls.Web;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Registry
{
	internal class WebViewControlCollection : IWebViewControlCollection
	{
		private readonly IDictionary<WebViewControlRegistrationToken, ICrossWebViewControl> _controls = new Dictionary<WebViewControlRegistrationToken, ICrossWebViewControl>();

		public WebViewControlRegistrar Registrar => new WebViewControlRegistrar(RegisterWebView);

		private WebViewControlRegistrationToken RegisterWebView(ICrossWebViewControl webViewControl)
		{
			// Tokens use reference equality, so registering the same control twice makes two
			// entries, each removed only by its own token.
			var token = new WebViewControlRegistrationToken(UnregisterWebView);
			_controls[token] = webViewControl;
			return token;
		}

		private void UnregisterWebView(WebViewControlRegistrationToken token)
		{
			if (token != null)
			{
				_controls.Remove(token);
			}
		}

		public IEnumerable<ICrossWebViewControl> Controls => _controls.Values;

		public virtual void Dispose()
		{
			_controls.Clear();
		}
	}

	public class WebViewControlRegistrationToken : IDisposable
	{
		private Action<WebViewControlRegistrationToken> _unregisterAction;

		internal WebViewControlRegistrationToken(Action<WebViewControlRegistrationToken> unregisterAction)
		{
			_unregisterAction = unregisterAction;
		}

		public void Dispose()
		{
			// Clearing the action after the first call makes further Dispose calls do nothing.
			_unregisterAction?.Invoke(this);
			_unregisterAction = null;
		}
	}
}
