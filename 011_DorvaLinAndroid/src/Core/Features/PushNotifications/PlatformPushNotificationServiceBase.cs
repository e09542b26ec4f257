/*
 * Maps the cross-platform push notification contract onto Firebase Cloud Messaging and Android
 * notification settings. Enabling creates the default channel, asks for notification permission,
 * may open the system settings, and then turns on Firebase auto-init. Disabling deletes the token
 * and installation and turns auto-init off. A subclass decides which static token event feeds
 * RegistrationChanged.
 */
using Android;
using Android.App;
using AndroidX.Core.Content;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Android.Gms.Common;
using Android.Gms.Extensions;
using Firebase.Installations;
using Firebase.Messaging;
using DorvaLin.CrossApp.Core.Services.PushNotifications;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource.Strings;

using Android.Media;

namespace DorvaLin.Android.Core.Features.PushNotifications;

public abstract class PlatformPushNotificationServiceBase : IPlatformPushNotificationService

{
    public string Framework => "firebase";


    protected abstract string DefaultChannelId { get; }


    public event EventHandler<PushNotificationRegistration>? RegistrationChanged;


    /// <summary>
    /// Reports availability only when Google Play services answer with Success; any other status,
    /// such as missing or outdated, yields false.
    /// </summary>
    public Task<bool> IsAvailableAsync()
    {
        var status = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(global::Android.App.Application.Context);
        var isAvailable = status == ConnectionResult.Success;
        return Task.FromResult(isAvailable);
    }


    /// <summary>
    /// Both conditions must hold: Firebase auto-init is on and the system lets the app show
    /// notifications on the default channel.
    /// </summary>
    public Task<bool> IsEnabledAsync()
    {
        var isEnabled = FirebaseMessaging.Instance.AutoInitEnabled && SystemNotificationsEnabled();
        return Task.FromResult(isEnabled);
    }


    public async Task EnableAsync(PushNotificationOptions options)
    {
        // The channel is created first because SystemNotificationsEnabled on API 26+ returns false
        // while the default channel does not exist.
        CreateNotificationChannel();
        await PermissionUtils.CheckAndRequestNotificationPermissionAsync();

        // Only when the caller asks for it and notifications are blocked is the user sent to
        // settings after the permission prompt.
        if (!SystemNotificationsEnabled() &&
            options.HasFlag(PushNotificationOptions.OpenSystemSettingsIfDisabled))
        {
            OpenSystemNotificationSettings();
        }

        // Auto-init is set last, after the permission and settings steps, whatever the user chose
        // there.
        FirebaseMessaging.Instance.AutoInitEnabled = true;
    }

    private void CreateNotificationChannel()
    {
        // Notification channels exist only from API 26; on older versions nothing is created.
        if (OperatingSystem.IsAndroidVersionAtLeast(26))
        {
            if (!TryGetNotificationManager(out var notificationManager))
            {
                return;
            }

            var defaultChannel = new NotificationChannel(
                DefaultChannelId,
                Strings.PushNotificationDefaultChannelName,
                NotificationImportance.Default);
            notificationManager.CreateNotificationChannel(defaultChannel);
        }
    }

    /// <summary>
    /// Deletes the token first and then the Firebase installation, then turns off auto-init so
    /// IsEnabledAsync reports false afterwards.
    /// </summary>
    public async Task DisableAsync()
    {
        await FirebaseMessaging.Instance.DeleteToken();
        await FirebaseInstallations.Instance.Delete();

        FirebaseMessaging.Instance.AutoInitEnabled = false;
    }

    /// <summary>
    /// Below API 26 only the app-wide switch counts. From 26 the app-wide switch must be on and the
    /// default channel must exist with an importance other than None. For example, a channel the
    /// user set to None gives false.
    /// </summary>
    private bool SystemNotificationsEnabled()
    {
        if (!OperatingSystem.IsAndroidVersionAtLeast(26))
        {
            return NotificationManagerCompat.From(global::Android.App.Application.Context).AreNotificationsEnabled();
        }

        if (!TryGetNotificationManager(out var notificationManager) ||
            !notificationManager.AreNotificationsEnabled())
        {
            return false;
        }

        var defaultChannel = notificationManager.GetNotificationChannel(DefaultChannelId);
        return defaultChannel is not null && defaultChannel.Importance != NotificationImportance.None;
    }

    /// <summary>
    /// Older versions get the app details screen, addressed by a package URI; API 26+ gets the
    /// app's notification settings, addressed by a package extra. Any exception from starting the
    /// activity is caught, so EnableAsync still goes on to set auto-init.
    /// </summary>
    private void OpenSystemNotificationSettings()
    {
        try
        {
            Intent settingsIntent;
            if (!OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                settingsIntent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS")
                    .AddFlags(ActivityFlags.NewTask)
                    .SetData(global::Android.Net.Uri.FromParts("package", global::Android.App.Application.Context.PackageName, null)!);
                global::Android.App.Application.Context.StartActivity(settingsIntent);
            }
            else
            {
                settingsIntent = new Intent("android.settings.APP_NOTIFICATION_SETTINGS")
                    .AddFlags(ActivityFlags.NewTask)
                    .PutExtra("android.provider.extra.APP_PACKAGE", global::Android.App.Application.Context.PackageName);
                global::Android.App.Application.Context.StartActivity(settingsIntent);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Subscribing only hooks the token event and does not fetch a token; call GetRegistrationAsync
    /// for the current one.
    /// </summary>
    public Task SubscribeAsync()
    {
        RegisterToTokenChanged();
        return Task.CompletedTask;
    }

    public Task UnsubscribeAsync()
    {
        UnregisterFromTokenChanged();
        return Task.CompletedTask;
    }

    protected abstract void RegisterToTokenChanged();

    protected abstract void UnregisterFromTokenChanged();

    protected void OnTokenChanged(string token) =>
        RegistrationChanged?.Invoke(this, new PushNotificationRegistration(token));

    /// <summary>
    /// Makes at most three attempts. After failures 1, 2 and 3 it waits 2^n × 100 ms, that is 200,
    /// 400 and 800 ms, and then throws with the last caught exception as the inner exception.
    /// </summary>
    public async Task<PushNotificationRegistration> GetRegistrationAsync()
    {
        Exception? innerException = null;
        for (var attemptCounter = 1; attemptCounter < 4; attemptCounter++)
        {
            try
            {
                var token = await FirebaseMessaging.Instance.GetToken();

                var registration = new PushNotificationRegistration(token.ToString());

                return registration;
            }
            catch (Exception exception)
            {
                innerException = exception;
            }

            await Task.Delay(TimeSpan.FromMilliseconds(Math.Pow(2, attemptCounter) * 100));
        }

        throw new PushNotificationRegistrationFailedException(innerException);
    }

    /// <summary>
    /// Returns false when the context yields no NotificationManager, and callers then skip their
    /// channel work.
    /// </summary>
    private bool TryGetNotificationManager(out NotificationManager notificationManager)
    {
        notificationManager = global::Android.App.Application.Context.GetSystemService(Context.NotificationService)
            as NotificationManager;
        return notificationManager is not null;
    }
}
