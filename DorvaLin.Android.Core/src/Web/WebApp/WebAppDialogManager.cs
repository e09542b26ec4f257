/*
 * Shows web app dialogs as native alert dialogs and reports which action was chosen.
 * ShowDialogAsync returns a task at once and builds the dialog on the main thread against the
 * current activity. The task completes when a button is tapped, with a result carrying that
 * button's action id, or with null when no dialog could be created or the tapped button has no id.
 * Each action becomes a button appended to the inflated content view, and all buttons share one
 * click listener that holds the task source.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Java.Lang;
using Plugin.CurrentActivity;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.WebApp.Dialog;

namespace DorvaLin.Android.Core.Web.WebApp
{
    public class WebAppDialogManager : IWebAppDialogManager
    {
        public Task<WebAppDialogResult> ShowDialogAsync(WebAppDialogRequest dialogRequest)
        {
            // The task source outlives this call; only ShowDialog's null path or the click
            // listener completes it.
            var taskCompletionSource = new TaskCompletionSource<WebAppDialogResult>();

            MainThreadDispatcher.InvokeStatic(() => { ShowDialog(dialogRequest, taskCompletionSource); });

            return taskCompletionSource.Task;
        }

        private void ShowDialog(WebAppDialogRequest dialogRequest, TaskCompletionSource<WebAppDialogResult> taskCompletionSource)
        {
            Activity activity = CrossCurrentActivity.Current.Activity;

            // SetCancelable(false) keeps back presses and outside taps from closing the dialog, so
            // the task completes only through a button or the null path below.
            var alert = new AlertDialog.Builder(activity)?
                .SetCancelable(false)?
                .SetTitle(dialogRequest.Title);

            var buttonClickListener = new WebAppDialogButtonOnClickListener(taskCompletionSource);
            alert?.SetView(CreateContentView(alert.Context, dialogRequest, buttonClickListener));

            var dialog = alert?.Create();
            // If the builder chain produced no dialog, the task completes with null instead of
            // staying pending.
            if (dialog == null)
            {
                taskCompletionSource.TrySetResult(null);
                return;
            }

            // The listener gets the dialog before Show so the first click can dismiss it.
            buttonClickListener.Dialog = dialog;
            dialog.Show();
        }

        private View CreateContentView(Context context, WebAppDialogRequest dialogRequest, WebAppDialogButtonOnClickListener buttonClickListener)
        {
            LayoutInflater layoutInflater = LayoutInflater.From(context);
            View contentView = layoutInflater.Inflate(Resource.Layout.AppComponent_Dialog_WebApp, null);

            contentView.FindViewById<TextView>(Resource.Id.webAppDialogMessage).Text = dialogRequest.Message;

            var imageView = contentView.FindViewById<ImageView>(Resource.Id.webAppDialogIcon);
            dialogRequest.Icon.SetToImageView(imageView);

            // Buttons go straight onto the inflated root after its own children; if the root is
            // not a ViewGroup, no buttons are added.
            var buttonPanel = contentView as ViewGroup;
            foreach (WebAppDialogAction action in dialogRequest.Actions)
            {
                buttonPanel?.AddView(CreateButtonView(layoutInflater, action, buttonClickListener));
            }

            return contentView;
        }

        private View CreateButtonView(LayoutInflater layoutInflater, WebAppDialogAction action, WebAppDialogButtonOnClickListener buttonClickListener)
        {
            var button = (AppCompatButton)layoutInflater.Inflate(Resource.Layout.AppComponent_Dialog_WebApp_Button, null);
            // The action id rides on the tag as a Java string, which OnClick reads back.
            button.Tag = new String(action.Id);
            button.Text = action.Caption;
            button.SetOnClickListener(buttonClickListener);

            // A primary action's button gets the Regular typeface from TypefaceProvider; other
            // buttons keep the font from the inflated layout.
            if (action.Primary)
                button.Typeface = TypefaceProvider.Get(layoutInflater.Context, DorvaLin.Core.Framework.Common.Drawing.CrossFontStyle.Regular);

            return button;
        }

        private class WebAppDialogButtonOnClickListener : Object, View.IOnClickListener
        {
            private TaskCompletionSource<WebAppDialogResult> _taskCompletionSource;

            public AlertDialog Dialog { get; set; }

            public WebAppDialogButtonOnClickListener(TaskCompletionSource<WebAppDialogResult> taskCompletionSource)
            {
                _taskCompletionSource = taskCompletionSource;
            }

            public void OnClick(View view)
            {
                // A missing or non-string tag yields a null id.
                var actionId = ((view.Tag as String)?.ToString());

                AlertDialog dialog = Dialog;
                TaskCompletionSource<WebAppDialogResult> taskCompletionSource = _taskCompletionSource;
                // Both fields are cleared before dismissing, so a later click finds nothing to
                // dismiss and no task to complete.
                Dialog = null;
                _taskCompletionSource = null;

                dialog?.Dismiss();

                // A null or empty id completes the task with null; any other id completes it with
                // a result for that id.
                taskCompletionSource?.TrySetResult(string.IsNullOrEmpty(actionId) ? null : new WebAppDialogResult(actionId));
            }
        }
    }
}
