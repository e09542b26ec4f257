/*
 * Sends scripts to every control currently in the shared collection, one at a time, awaiting each
 * before starting the next.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Web.Interop.Registry;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Script
{
	internal class WebViewScriptInvoker : IWebViewScriptInvoker
	{
		private readonly IWebViewControlCollection _controls;

		public WebViewScriptInvoker(IWebViewControlCollection controls)
		{
			_controls = controls;
		}

		public async Task ExecuteAsync(string script)
		{
			foreach (var webViewControl in _controls.Controls)
			{
				await webViewControl.ExecuteScriptAsync(script);
			}
		}

		public async Task<IReadOnlyCollection<T>> EvaluateAllAsync<T>(string script)
		{
			// Results keep the collection's order, one per control; with no controls the list is
			// empty.
			var result = new List<T>();
			foreach (var webViewControl in _controls.Controls)
			{
				var scriptResult = await webViewControl.EvaluateScriptAsync<T>(script);
				result.Add(scriptResult);
			}
			return result;
		}

		public async Task<T> EvaluateAsync<T>(string script)
		{
			// Every control still runs the script, but only the last result is returned; with no
			// controls this is default(T).
			var result = default(T);
			foreach (var webViewControl in _controls.Controls)
			{
				result = await webViewControl.EvaluateScriptAsync<T>(script);
			}
			return result;
		}
	}
}
