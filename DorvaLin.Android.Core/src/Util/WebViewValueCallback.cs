/*
 * Turns a WebView value callback into an awaitable result. OnReceiveValue stores the value's
 * string form in a task, and GetResultAsync awaits it and converts it to the requested type.
 */
using System;
using System.Threading.Tasks;
using Android.Webkit;
using VelreRa.Logging;
using Java.Lang;

namespace DorvaLin.Android.Core.Util
{
	public class WebViewValueCallback : Java.Lang.Object, IValueCallback
	{
		protected static readonly ILogger Logger = LogManager.Get<WebViewValueCallback>();

		private readonly TaskCompletionSource<string> _taskCompletionSource = new TaskCompletionSource<string>();

		public void OnReceiveValue(Java.Lang.Object value)
		{
			try
			{
				_taskCompletionSource.SetResult(value?.ToString());
			}
			catch (System.Exception ex)
			{
				Logger.Error("Failed to set result.", ex);
				_taskCompletionSource.SetResult(null);
			}
		}

		public async Task<TResult> GetResultAsync<TResult>()
		{
			try
			{
				var result = await _taskCompletionSource.Task;

				// A null string gives the type's default. A failed conversion, e.g. "abc" to int,
				// is logged and also returns default.
				return result != null ? (TResult)System.Convert.ChangeType(result, typeof(TResult)) : default;
			}
			catch (System.Exception ex)
			{
				Logger.Error("Failed to get result.", ex);
				return default;
			}
		}
	}
}
