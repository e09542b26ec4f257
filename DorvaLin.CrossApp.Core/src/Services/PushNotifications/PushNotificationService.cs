/*
 * Connects user consent, a platform push service and the online backend so that this device
 * receives push notifications. Consent and a generated device id are kept in value storage, and
 * the last token the backend accepted is kept in the session's setting storage. SubscribeAsync
 * asks for consent once if none is stored, enables and subscribes the platform, sends the current
 * token to the backend and then listens for RegistrationChanged. CheckRegistrationAsync and
 * UnsubscribeAsync use the stored token to re-register only on change or to unregister. Most
 * platform and backend failures are logged and swallowed.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.Core.Services.PushNotifications
{
    public class PushNotificationService : IPushNotificationService
    {
        /// <summary>
        /// Consent and device id go through IValueStorage, while the last token is read and written
        /// through the session's SettingStorage instead.
        /// </summary>
        private const string KEY_CONSENT_GIVEN = "PushNotificationsConsentGiven";
        private const string KEY_DEVICE_ID = "PushNotificationsDeviceId";
        private const string KEY_LAST_TOKEN = "PushNotificationsLastSuccessfulToken";

        private static readonly ILogger Logger = LogManager.Get<PushNotificationService>();

        private readonly IFeatureSet _featureSet;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IPlatformPushNotificationService _platformPushNotificationService;
        private readonly IOnlineBackend _backend;
        private readonly IValueStorage _valueStorage;
        private readonly IDialogManager _dialogManager;
        private readonly ISession _session;

        public event EventHandler EnabledStateChanged;

        public PushNotificationService(IFeatureSet featureSet, IDeviceInfoProvider deviceInfoProvider, IPlatformPushNotificationService platformPushNotificationService, IOnlineBackend backend, IValueStorage valueStorage, IDialogManager dialogManager, ISession session)
        {
            this._featureSet = featureSet;
            this._deviceInfoProvider = deviceInfoProvider;
            this._platformPushNotificationService = platformPushNotificationService;
            this._backend = backend;
            this._valueStorage = valueStorage;
            this._dialogManager = dialogManager;
            this._session = session;
        }

        public async Task<bool> IsAvailableAsync()
        {
            // A disabled feature, disabled public-cloud push in the session settings or a
            // temporary session returns false without asking the platform.
            if (!_featureSet.PushNotifications.IsAvailable || !_session.Settings.General.PushToPublicCloudEnabled || _session.Temporary)
                return false;

            try
            {
                return await _platformPushNotificationService.IsAvailableAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to check platform push notification availability", e);
                return false;
            }
        }

        /// <summary>
        /// Only raises EnabledStateChanged; nothing is stored and the platform is not called.
        /// </summary>
        public void UpdateEnabledState()
        {
           EnabledStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public async Task<bool> IsEnabledAsync()
        {
            bool userConsentGiven;
            // A missing key and a stored false both count as disabled, so the platform is only
            // asked once consent is stored as true.
            if (!_valueStorage.TryGetBool(KEY_CONSENT_GIVEN, out userConsentGiven) || !userConsentGiven)
                return false;

            try
            {
                return await _platformPushNotificationService.IsEnabledAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to check if platform push notification are enabled", e);
                return false;
            }
        }

        public async Task EnableAsync(PushNotificationOptions options)
        {
            // Consent is stored before the platform call, so it stays true and the event still
            // fires even if enabling on the platform throws.
            _valueStorage.StoreBool(KEY_CONSENT_GIVEN, true);

            try
            {
                await _platformPushNotificationService.EnableAsync(options).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to enable platform push notifications", e);
            }

            EnabledStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public async Task DisableAsync()
        {
            // Consent is cleared first, so IsEnabledAsync reports false even if the platform call
            // below fails.
            _valueStorage.StoreBool(KEY_CONSENT_GIVEN, false);

            try
            {
                await _platformPushNotificationService.DisableAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to disable platform push notifications", e);
            }

            EnabledStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public async Task SubscribeAsync()
        {
            bool consentGiven;
            // The dialog appears only when no consent value exists at all; a stored false, from
            // "Later" or DisableAsync, is never asked again here.
            if (!_valueStorage.TryGetBool(KEY_CONSENT_GIVEN, out consentGiven))
            {
                 consentGiven = await RequestUserConsentAsync().ConfigureAwait(false);
                _valueStorage.StoreBool(KEY_CONSENT_GIVEN, consentGiven);
                if (consentGiven)
                    await EnableAsync(PushNotificationOptions.None);
            }

            // Without consent, or with the platform disabled, this returns before subscribing,
            // registering or attaching the handler.
            if (!await IsEnabledAsync())
                return;

            try
            {
                await _platformPushNotificationService.SubscribeAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to subscribe to platform push notifications", e);
            }

            try
            {
                // Only PushNotificationRegistrationFailedException is caught here, so any other
                // exception from GetRegistrationAsync reaches the caller and the handler below is
                // not attached.
                PushNotificationRegistration registration = await _platformPushNotificationService.GetRegistrationAsync().ConfigureAwait(false);
                await UpdateDeviceRegistrationAsync(registration).ConfigureAwait(false);
            }
            catch (PushNotificationRegistrationFailedException e)
            {
                Logger.Error("Failed to get registration", e);
            }

            // Attached after the first registration so later token changes reach the backend;
            // UnsubscribeAsync removes it.
            _platformPushNotificationService.RegistrationChanged += OnRegistrationChanged;
        }

        private async Task<bool> RequestUserConsentAsync()
        {
            DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.PushNotificationConsentDialogTitle, Strings.PushNotificationConsentDialogText)
                .WithPositiveAction(Strings.PushNotificationConsentDialogAllowButtonLabel)
                .WithNegativeAction(Strings.PushNotificationConsentDialogLaterButtonLabel)
                .Build();

            DialogResult result = await _dialogManager.ShowDialogAsync(dialog).ConfigureAwait(false);
            // Only a positive answer counts as consent; the negative "Later" action and any other
            // result give false.
            return result == DialogResult.Positive;
        }

        public async Task UnsubscribeAsync()
        {
            // Detaching first keeps registration changes during unsubscribing from being sent to
            // the backend.
            _platformPushNotificationService.RegistrationChanged -= OnRegistrationChanged;

            try
            {
                await _platformPushNotificationService.UnsubscribeAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to unsubscribe from platform push notifications", e);
            }

            // Unregister the device, using the last registered token
            try
            {
                string registeredToken = _session.SettingStorage.Read(KEY_LAST_TOKEN, string.Empty);
                // No stored token means the backend has no registration to remove.
                if (string.IsNullOrEmpty(registeredToken))
                    return;

                await _backend.UnregisterPushNotifications(_platformPushNotificationService.Framework, registeredToken).ConfigureAwait(false);
                // The token is deleted only after the backend call succeeds, so a failed
                // unregister leaves it stored.
                _session.SettingStorage.Delete(KEY_LAST_TOKEN);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to unregister device", e);
            }
        }

        public async Task CheckRegistrationAsync()
        {
            try
            {
                string lastToken = _session.SettingStorage.Read(KEY_LAST_TOKEN, string.Empty);
                PushNotificationRegistration registration = await _platformPushNotificationService.GetRegistrationAsync().ConfigureAwait(false);
                // Re-registers only for a new non-empty token: stored "a" and platform "a" does
                // nothing, platform "b" registers "b", and an empty platform token does nothing.
                if (!string.IsNullOrEmpty(registration.Token) && lastToken != registration.Token)
                    await UpdateDeviceRegistrationAsync(registration).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error("Failed checking device registration", e);
            }
        }

        private void OnRegistrationChanged(object sender, PushNotificationRegistration registration)
        {
            // Event handlers return void, so the task is not awaited;
            // UpdateDeviceRegistrationAsync logs its own failures.
            UpdateDeviceRegistrationAsync(registration).Forget();
        }

        private async Task UpdateDeviceRegistrationAsync(PushNotificationRegistration registration)
        {
            // Checked again because this also runs from RegistrationChanged and
            // CheckRegistrationAsync, so a token is never sent after consent was withdrawn or the
            // platform disabled.
            if (!await IsEnabledAsync())
                return;

            try
            {
                await _backend.RegisterPushNotifications(_platformPushNotificationService.Framework, _deviceInfoProvider.DeviceName, GetDeviceId(), registration.Token).ConfigureAwait(false);
                // Stored only after the backend accepted it, which makes it the value
                // CheckRegistrationAsync compares against and UnsubscribeAsync unregisters.
                _session.SettingStorage.Store(KEY_LAST_TOKEN, registration.Token);
                Logger.Info($"Successfully registered with token: \"{registration.Token}\"");
            }
            catch (Exception e)
            {
                Logger.Error("Failed to update device registration", e);
            }
        }

        private string GetDeviceId()
        {
            // The lock makes the read, generate and store one step, so concurrent callers get the
            // same id and it stays stable across registrations.
            lock (_getDeviceIdLock)
            {
                string id;
                if (_valueStorage.TryGetString(KEY_DEVICE_ID, out id))
                    return id;

                id = GUID.Generate().ToString();
                _valueStorage.StoreString(KEY_DEVICE_ID, id);
                return id;
            }
        }

        /// <summary>
        /// Guards only GetDeviceId.
        /// </summary>
        private readonly object _getDeviceIdLock = new object();
    }
}
