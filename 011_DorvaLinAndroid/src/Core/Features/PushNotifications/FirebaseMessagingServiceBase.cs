/*
 * Turns incoming Firebase messages into local Android notifications and broadcasts refreshed
 * registration tokens. A subclass supplies the target intent, the channel id and the icon.
 * Messages whose notification part has a non-empty body are shown, with the message's data entries
 * carried along as intent extras. New tokens go out through a static event, so listeners can
 * subscribe without holding a service instance.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using AndroidX.Core.App;
using Firebase.Messaging;

namespace DorvaLin.Android.Core.Features.PushNotifications;

public delegate void PushNotificationTokenChangedEventHandler(string token);

public abstract class FirebaseMessagingServiceBase : FirebaseMessagingService
{
    protected abstract Intent CreateIntent();

    protected abstract string DefaultChannelId { get; }

    protected abstract int IconResourceId { get; }

    public static event PushNotificationTokenChangedEventHandler? TokenChanged;

    private readonly Random _random = new();

    public override void OnMessageReceived(RemoteMessage message)
    {
        base.OnMessageReceived(message);

        // Data-only messages, or notifications with an empty body, produce no local notification,
        // so the later null-forgiving access to the notification is reached only when one exists.
        if (!string.IsNullOrEmpty(message.GetNotification()?.Body))
        {
            SendLocalNotification(message);
        }
    }

    private void SendLocalNotification(RemoteMessage remoteMessage)
    {
        var intent = CreateIntent();
        intent.AddFlags(ActivityFlags.NewTask);

        // Each data key/value pair becomes a string extra, so the activity opened on tap can read
        // the payload.
        foreach (var keyValue in remoteMessage.Data)
        {
            intent.PutExtra(keyValue.Key, keyValue.Value);
        }

        var notification = remoteMessage.GetNotification();

        // The random request code keeps PendingIntents from different messages from being matched
        // to each other by Android, so each one keeps its own extras.
        var notificationBuilder = new NotificationCompat.Builder(this, DefaultChannelId)
            .SetSmallIcon(IconResourceId)
            .SetColor((int)Color.White)
            .SetContentTitle(notification!.Title)
            .SetContentText(notification.Body)
            .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
            .SetAutoCancel(true)
            .SetContentIntent(PendingIntent.GetActivity(
                this,
                _random.Next(),
                intent,
                PendingIntentFlags.Immutable))
            .Build();
        var notificationManager = (NotificationManager)GetSystemService(NotificationService)!;
        // A random id posts each message as a separate notification rather than replacing the
        // previous one; two equal random values would still collide.
        notificationManager.Notify(_random.Next(), notificationBuilder);
    }

    public override void OnNewToken(string token)
    {
        base.OnNewToken(token);
        TokenChanged?.Invoke(token);
    }
}
