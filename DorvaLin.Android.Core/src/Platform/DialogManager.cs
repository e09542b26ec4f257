/*
 * Shows a dialog described by a DialogViewModel on whichever activity is current, and returns a
 * task that completes with the dialog's result. ShowDialogAsync moves to the main thread first.
 * ShowDialogWithCurrentActivity retries every 250 ms while no usable activity exists. ShowDialog
 * completes the task when the dialog is dismissed, using the Result the builder recorded for the
 * chosen option.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using VelreRa.Logging;
using Plugin.CurrentActivity;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Android.Core.Platform
{
	public class DialogManager : DialogManagerBase
	{
		private static readonly ILogger Logger = LogManager.Get<DialogManager>();

		public DialogManager(DorvaLin.Core.Base.Interface.ICrossDispatcher crossDispatcher) : base(crossDispatcher)
		{
		}

		public override Task<DialogResult> ShowDialogAsync(DialogViewModel dialogViewModel)
		{
			var taskCompletionSource = new TaskCompletionSource<DialogResult>();

			MainThreadDispatcher.InvokeStatic(() =>
			{
				ShowDialogWithCurrentActivity(dialogViewModel, taskCompletionSource);
			});

			return taskCompletionSource.Task;
		}

		/// <summary>
		/// An activity is usable only if it exists, its Java peer is still valid, and it is neither
		/// finishing nor destroyed. A missing activity or an exception leads to a retry; after the
		/// first attempt plus ten retries, about 2.5 seconds in all, the task completes with
		/// DialogResult.None.
		/// </summary>
		private void ShowDialogWithCurrentActivity(DialogViewModel dialogViewModel, TaskCompletionSource<DialogResult> taskCompletionSource, int retryCount = 0)
		{
			var currentActivity = CrossCurrentActivity.Current.Activity;

			try
			{
				if (currentActivity != null && currentActivity.PeerReference.IsValid && !currentActivity.IsFinishing && !currentActivity.IsDestroyed)
				{
					ShowDialog(currentActivity, dialogViewModel, taskCompletionSource);
					return;
				}
			}
			catch (System.Exception exception)
			{
				// Only the first 50 characters of the dialog text go into the log message.
				var text = dialogViewModel.Text ?? string.Empty;
				if (text.Length > 50)
					text = text.Substring(0, 50);

				Logger.Error($"Failed showing dialog with text \"{text}\".", exception);
			}

			if (retryCount < 10)
			{
				global::Android.App.Application.Context.MainLooper.PostActionDelayed(() =>
				{
					ShowDialogWithCurrentActivity(dialogViewModel, taskCompletionSource, retryCount + 1);
				}, System.TimeSpan.FromMilliseconds(250));
			}
			else
			{
				taskCompletionSource.TrySetResult(DialogResult.None);
			}
		}

		private void ShowDialog(global::Android.App.Activity currentActivity, DialogViewModel dialogViewModel, TaskCompletionSource<DialogResult> taskCompletionSource)
		{
			var dialogBuilder = CreateDialogBuilder(currentActivity, dialogViewModel);
			var dialog = dialogBuilder.Create();

			EventHandler cancelHandler = null;
			// The handler removes itself before completing the task, so a later dismissal does not
			// set the result a second time.
			cancelHandler = (sender, e) =>
			{
				dialog.DismissEvent -= cancelHandler;
				taskCompletionSource.SetResult(dialogBuilder.Result);
			};

			dialog.DismissEvent += cancelHandler;

			dialog.Show();
		}

		private static CancelOnDismissDialogBuilder CreateDialogBuilder(global::Android.Content.Context activityContext, DialogViewModel dialogViewModel)
		{
			var dialogBuilder = new CancelOnDismissDialogBuilder(activityContext);
			dialogBuilder.SetTitle(dialogViewModel.Title);
			// Literal backslash-n sequences in the text become real line breaks.
			dialogBuilder.SetMessage((dialogViewModel.Text ?? string.Empty).Replace("\\n", System.Environment.NewLine));

			// Options are added in positive, neutral, negative order; SetDialogAction skips any
			// that are null.
			SetDialogAction(dialogBuilder, dialogViewModel.PositiveAction);
			SetDialogAction(dialogBuilder, dialogViewModel.NeutralAction);
			SetDialogAction(dialogBuilder, dialogViewModel.NegativeAction);

			return dialogBuilder;
		}

		private static void SetDialogAction(CancelOnDismissDialogBuilder dialogBuilder, DialogActionViewModel dialogActionViewModel)
		{
			if (dialogActionViewModel != null)
				dialogBuilder.SetOption(dialogActionViewModel);
		}
	}
}
