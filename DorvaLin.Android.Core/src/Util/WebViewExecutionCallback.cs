/*
 * Lets a caller await the end of a WebView script evaluation when the returned value is not
 * needed. The callback completes a task with null, and WhenFinishedAsync awaits it, logging errors
 * instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Android.Webkit;
using VelreRa.Logging;
using Java.Lang;

namespace DorvaLin.Android.Core.Util
{
	public class WebViewExecutionCallback : Java.Lang.Object, IValueCallback
	{
		internal static readonly ILogger Logger = LogManager.Get<WebViewExecutionCallback>();

		private readonly TaskCompletionSource<object> _taskCompletionSource = new TaskCompletionSource<object>();

		public void OnReceiveValue(Java.Lang.Object value)
		{
			try
			{
				// A task can complete only once, so a second callback throws here and the error is
				// logged.
				_taskCompletionSource.SetResult(null);
			}
			catch (System.Exception ex)
			{
				Logger.Error("Failed to set script result.", ex);
			}
		}

		public async Task WhenFinishedAsync()
		{
			try
			{
				await _taskCompletionSource.Task;
			}
			catch (System.Exception ex)
			{
				Logger.Error("Failed to wait for script result.", ex);
			}
		}
	}
}
