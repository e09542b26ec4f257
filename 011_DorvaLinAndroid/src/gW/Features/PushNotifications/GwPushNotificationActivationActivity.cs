/*
 * Activity started when a push notification is tapped; the NOTIFICATION_CLICK filter matches the
 * intent built by GwFirebaseMessagingService.
 */
using Android.App;
using Android.Content.PM;
using DorvaLin.Android.Core.Features.PushNotifications;

namespace DorvaLin.Android.gW.Features.PushNotifications;

[Activity(
    ExcludeFromRecents = true,
    Exported = true,
    LaunchMode = LaunchMode.SingleInstance,
    NoHistory = true,
    TaskAffinity = "")]
[IntentFilter(new[] { "NOTIFICATION_CLICK" }, Categories = new[] { "android.intent.category.DEFAULT" })]
public class GwPushNotificationActivationActivity : PushNotificationActivationActivityBase
{
}
