/*
 * Lazily runs a command's asynchronous computation once and shares its task between a non-blocking
 * TryGetResult and an awaitable GetResultAsync. When the task was still pending at start, the
 * handler's OnCanExecuteChanged is raised after it finishes, so clients can query availability
 * again and then read the result through TryGetResult.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Command.Handler;

namespace DorvaLin.Core.Framework.Command.Util
{
	public class CommandTask<TResult>
	{
		private Task<TResult> _asyncResultTask;
		private readonly object _asyncResultTaskLock = new object();
		private readonly CommandHandler _commandHandler;
		private Func<Task<TResult>> _asyncResultFunc;

		protected ICommandExecutionContext ExecutionContext => _commandHandler.ExecutionContext;

		public CommandTask(CommandHandler commandHandler, Func<Task<TResult>> asyncResultFunc)
		{
			_commandHandler = commandHandler;
			_asyncResultFunc = asyncResultFunc;
		}

		/// <summary>
		/// Derived types must call SetResultFunc before the first result request.
		/// </summary>
		protected CommandTask(CommandHandler commandHandler)
		{
			_commandHandler = commandHandler;
		}

		protected void SetResultFunc(Func<Task<TResult>> asyncResultFunc)
		{
			_asyncResultFunc = asyncResultFunc;
		}

		public bool TryGetResult(out TResult result)
		{
			result = default(TResult);
			try
			{
				StartTask();
			}
			catch
			{
				// If the result function throws, no task is stored, so the next call invokes the
				// function again.
				return false;
			}

			if (_asyncResultTask.Status == TaskStatus.RanToCompletion)
			{
				result = _asyncResultTask.Result;
				return true;
			}

			return false;
		}

		public async Task<TResult> GetResultAsync()
		{
			StartTask();
			return await _asyncResultTask;
		}

		private void StartTask()
		{
			lock (_asyncResultTaskLock)
			{
				if (_asyncResultTask == null)
				{
					// The lock ensures the function is invoked only once, even with concurrent
					// first callers.
					_asyncResultTask = _asyncResultFunc.Invoke();
					ExecuteTaskAsync().Forget();
				}
			}
		}

		private async Task ExecuteTaskAsync()
		{
			// The status is captured before awaiting. A task already completed at start raises no
			// change notification, since callers can read its result immediately.
			bool isTaskCompleted = _asyncResultTask.Status == TaskStatus.RanToCompletion;
			await _asyncResultTask;
			if (!isTaskCompleted)
			{
				_commandHandler.OnCanExecuteChanged();
			}
		}
	}
}
