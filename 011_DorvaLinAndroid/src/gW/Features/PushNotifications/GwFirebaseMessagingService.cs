/*
 * Product-specific Firebase messaging service that plugs in the channel, the icon and the intent
 * opened when a notification is tapped.
 */
using Android.Content;
using Android.App;
using Firebase.Messaging;
using DorvaLin.Android.Core.Features.PushNotifications;

namespace DorvaLin.Android.gW.Features.PushNotifications;

[Service(Exported = false)]
[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
public class GwFirebaseMessagingService : FirebaseMessagingServiceBase
{
    // Reads the same string resource as GwPlatformPushNotificationService, so notifications are
    // posted to the channel that service created.
    protected override string DefaultChannelId => GetString(Resource.String.gw_defaultChannelId);

    protected override int IconResourceId => Resource.Drawable.phone_outgoing;

    protected override Intent CreateIntent()
    {
        var intent = new Intent(this, typeof(GwPushNotificationActivationActivity));
        // This action must match the intent filter of GwPushNotificationActivationActivity.
        intent.SetAction("NOTIFICATION_CLICK");
        return intent;
    }
}
