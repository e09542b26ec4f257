/*
 * Runs and evaluates JavaScript in an Android WebView for the shared HtmlFrameContentBase API.
 * Each operation first waits for the requested execution time, then posts the WebView call to the
 * main looper, because WebView methods must run on the UI thread. EvaluateJavaScript turns the
 * WebView's value callback into an awaitable task through JavaScriptCallback and converts the
 * returned string to the caller's type.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Webkit;
using VelreRa.Logging;
using Object = Java.Lang.Object;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Widget.Web;

namespace DorvaLin.Android.Core.Views.Widget.Embedded
{
    public class HtmlFrameContent : HtmlFrameContentBase
    {
        private readonly WebView _webView;
        private static readonly ILogger Logger = LogManager.Get<HtmlFrameContent>();

        public HtmlFrameContent(WebView webView)
        {
            _webView = webView;
        }

        public override async Task ExecuteJavaScript(string javaScript, HtmlFrameContentExecutionTime executionTime)
        {
            await WaitUntilExecutionTime(executionTime);

            // The returned task completes once this post is queued, not when the script has run,
            // and any exception from the WebView is only logged.
            new Handler(Looper.MainLooper).Post(() =>
            {
                try

                {
                    _webView.EvaluateJavascript(javaScript, null);
                }
                catch (Exception e)
                {
                    Logger.Error("Failed to execute script", e);
                }
            });
        }

        public override async Task<T> EvaluateJavaScript<T>(string javaScript, HtmlFrameContentExecutionTime executionTime)
        {
            await WaitUntilExecutionTime(executionTime);

            // The caller awaits this callback's task below, so it has to be completed on every
            // path, including the catch.
            var callback = new JavaScriptCallback();
            Exception failure = null;

            new Handler(Looper.MainLooper).Post(() =>
            {
                try

                {
                    _webView.EvaluateJavascript(javaScript, callback);
                }
                catch (Exception e)
                {
                    // If EvaluateJavascript throws here, the callback is completed directly and the
                    // error is rethrown to the caller.
                    Logger.Error("Failed to execute script", e);
                    // failure is set before the callback is completed because completing the task
                    // can resume the awaiting code at once, and that code reads failure right
                    // away.
                    failure = e;
                    callback.OnReceiveValue(null);
                }
            });

            var result = await callback.GetJavaScriptResult();
            if (failure != null)
                throw new InvalidOperationException("Failed to execute script", failure);
            // Convert.ChangeType turns the raw result string into T; for example "42" with T as
            // int gives 42, while text that does not parse as T throws.
            return (T)Convert.ChangeType(result, typeof(T));
        }

        public override void Reload()
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    _webView.Reload();
                }
                catch (Exception e)
                {
                    Logger.Error("Failed to reload", e);
                }
            });
        }

        /// <summary>
        /// Completes a TaskCompletionSource with the value WebView passes to OnReceiveValue, so
        /// async code can await a Java-style callback.
        /// </summary>
        internal class JavaScriptCallback : Object, IValueCallback
        {
            private string _javaScriptResult;
            private readonly TaskCompletionSource<string> _javaScriptResultTaskCompletionSource;

            public JavaScriptCallback()
            {
                _javaScriptResultTaskCompletionSource = new TaskCompletionSource<string>();
            }

            public void OnReceiveValue(Object value)
            {
                _javaScriptResult = (string)value;
                _javaScriptResultTaskCompletionSource.SetResult(_javaScriptResult);
            }

            public Task<string> GetJavaScriptResult()
            {
                return _javaScriptResultTaskCompletionSource.Task;
            }
        }
    }
}
