// Stand-in for the Android host API: notifications (NotificationManager with its channels and the notifications
// posted, NotificationCompat.Builder, NotificationManagerCompat), android.media.RingtoneManager's default sounds,
// PendingIntent.GetActivity and Uri.FromParts. The host's status bar shows what is posted; a tap sends its intent.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    [Register("android/app/NotificationChannel", DoNotGenerateAcw = true)]
    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; set; }
    }

    [Register("android/app/Notification", DoNotGenerateAcw = true)]
    public class Notification : Java.Lang.Object
    {
        internal Notification(string channelId, string title, string text, PendingIntent contentIntent, bool autoCancel)
        {
            ChannelId = channelId;
            Title = title;
            Text = text;
            ContentIntent = contentIntent;
            AutoCancel = autoCancel;
        }

        public string ChannelId { get; }

        public string Title { get; }

        public string Text { get; }

        public PendingIntent ContentIntent { get; }

        public bool AutoCancel { get; }
    }

    [Register("android/app/NotificationManager", DoNotGenerateAcw = true)]
    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        internal NotificationManager()
        {
        }

        // What the status bar shows, by notification id.
        public Dictionary<int, Notification> Posted { get; } = new Dictionary<int, Notification>();

        /// <summary>
        /// Always true here, whereas Android reports whether the user has blocked the app's
        /// notifications.
        /// </summary>
        public bool AreNotificationsEnabled() => true;

        /// <summary>
        /// A channel with an existing id is replaced whole here. Android keeps the existing channel
        /// and updates only some fields, such as its name.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => _channels[channel.Id] = channel;

        public NotificationChannel GetNotificationChannel(string channelId) => _channels.TryGetValue(channelId, out var channel) ? channel : null;

        public void Notify(int id, Notification notification)
        {
            lock (Posted)
            {
                Posted[id] = notification;
            }
        }

        public void Cancel(int id)
        {
            lock (Posted)
            {
                Posted.Remove(id);
            }
        }
    }

    public sealed partial class PendingIntent
    {
        PendingIntent(Context context, Intent intent, bool activity)
            : this(context, intent)
        {
            IsActivity = activity;
        }

        public bool IsActivity { get; }

        /// <summary>
        /// requestCode and flags are ignored, and each call makes a new object. Android, unlike
        /// this stub, matches existing pending intents by them.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, intent, true);
        }
    }
}

namespace AndroidX.Core.App
{
    [Register("androidx/core/app/NotificationCompat", DoNotGenerateAcw = true)]
    public class NotificationCompat : Java.Lang.Object
    {
        [Register("androidx/core/app/NotificationCompat$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            readonly string _channelId;
            string _title;
            string _text;
            bool _autoCancel;
            Android.App.PendingIntent _contentIntent;

            public Builder(Context context, string channelId)
            {
                _channelId = channelId;
            }

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetColor(int argb) => this;

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound) => this;

            public Builder SetAutoCancel(bool autoCancel)
            {
                _autoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                _contentIntent = intent;
                return this;
            }

            public Android.App.Notification Build() => new Android.App.Notification(_channelId, _title, _text, _contentIntent, _autoCancel);
        }
    }

    [Register("androidx/core/app/NotificationManagerCompat", DoNotGenerateAcw = true)]
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public bool AreNotificationsEnabled() => true;
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
    }

    [Register("android/media/RingtoneManager", DoNotGenerateAcw = true)]
    public class RingtoneManager : Java.Lang.Object
    {
        /// <summary>
        /// The URI ends in the type name plus _sound, which matches Android only for notifications.
        /// Android's ringtone and alarm defaults end in ringtone and alarm_alert.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");
    }
}
