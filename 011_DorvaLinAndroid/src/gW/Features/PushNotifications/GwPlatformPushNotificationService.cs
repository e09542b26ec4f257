/*
 * Connects the platform push service to GwFirebaseMessagingService's static token event and uses
 * the product's default channel id.
 */
using DorvaLin.Android.Core.Features.PushNotifications;

namespace DorvaLin.Android.gW.Features.PushNotifications;

public class GwPlatformPushNotificationService : PlatformPushNotificationServiceBase
{
    protected override string DefaultChannelId => global::Android.App.Application.Context.GetString(Resource.String.gw_defaultChannelId);

    /// <summary>
    /// The static event holds this instance until UnsubscribeAsync removes the handler.
    /// </summary>
    protected override void RegisterToTokenChanged() =>
        GwFirebaseMessagingService.TokenChanged += this.OnTokenChanged;

    protected override void UnregisterFromTokenChanged() =>
        GwFirebaseMessagingService.TokenChanged -= this.OnTokenChanged;
}
