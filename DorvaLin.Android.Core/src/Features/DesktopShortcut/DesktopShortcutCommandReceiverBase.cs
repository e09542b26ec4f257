/*
 * Broadcast receiver that reads the "command" string extra, parses it as a URI and starts an
 * ACTION_VIEW activity for it. Exported = false keeps other apps from sending it broadcasts.
 */
using Android.Content;

namespace DorvaLin.Android.Core.Features.DesktopShortcut
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class DesktopShortcutCommandReceiverBase : BroadcastReceiver
    {
        public const string COMMAND = "command";

        public override void OnReceive(Context context, Intent intent)
        {
            var uri = global::Android.Net.Uri.Parse(intent.GetStringExtra(COMMAND));
            var openIntent = new Intent(Intent.ActionView);
            openIntent.SetData(uri);
            // A receiver's context is not an activity, so starting an activity from it needs the
            // NewTask flag.
            openIntent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(openIntent);
        }
    }
}
