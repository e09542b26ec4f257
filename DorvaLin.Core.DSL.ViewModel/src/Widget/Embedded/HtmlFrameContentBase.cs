/*
 * Base for HTML frame content that tracks page loading so that script can be timed. LoadingStarted
 * and LoadingFinished open and complete a TaskCompletionSource, which WaitUntilExecutionTime
 * awaits for AfterLoaded work. InjectStyleAsync wraps CSS in a script that appends a style element
 * to the body.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Widget.Web;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
	public abstract class HtmlFrameContentBase : IHtmlFrameContent
	{
		private string CreateStyleInjectionScript(string style)
		{
			return "var node = document.createElement('style'); node.innerHTML = \"" + style + "\"; document.body.appendChild(node);";
		}

		public abstract Task ExecuteJavaScript(string javaScript, HtmlFrameContentExecutionTime executionTime);
		public abstract Task<T> EvaluateJavaScript<T>(string javaScript, HtmlFrameContentExecutionTime executionTime);
		public abstract void Reload();

		public async Task InjectStyleAsync(string style)
		{
			var jsStyleInjectionScript = CreateStyleInjectionScript(style);
			await ExecuteJavaScript(jsStyleInjectionScript, HtmlFrameContentExecutionTime.AfterLoaded);
		}

		/// <summary>
		/// This starts out pending, so AfterLoaded waits are held until the first LoadingFinished.
		/// </summary>
		private TaskCompletionSource<bool> _loadingFinishedTask = new TaskCompletionSource<bool>();
		public void LoadingStarted()
		{
			if (_loadingFinishedTask == null)
			{
				_loadingFinishedTask = new TaskCompletionSource<bool>();
			}
		}
		public void LoadingFinished()
		{
			_loadingFinishedTask?.TrySetResult(true);
			// It is cleared after completion, so AfterLoaded calls run at once until the next
			// LoadingStarted.
			_loadingFinishedTask = null;
		}

		/// <summary>
		/// Only AfterLoaded waits, and only while a load is in progress; other times run at
		/// once.
		/// </summary>
		protected async Task WaitUntilExecutionTime(HtmlFrameContentExecutionTime executionTime)
		{
			if (executionTime == HtmlFrameContentExecutionTime.AfterLoaded && _loadingFinishedTask != null)
			{
				await _loadingFinishedTask.Task;
			}
		}
	}
}
