/*
 * Dials phone numbers through an external phone app and, when allowed, records each dialed call as
 * a phone call record that is then opened for editing. CallAsync picks the app from a
 * configuration built lazily once, optionally creates the call record and stamps the dial time,
 * then launches the app. When the app returns to the foreground, the time since dialing decides
 * whether the call counts as missed or completed; the record gets start, end and state, and is
 * opened in an edit form through navigation. _callRecord and _callStartTime carry this state
 * between the dial and the return, and both are cleared once the record is opened.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelreRa.Caching;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using XrmDomainEntity = LorleRix.DomainEntity.DataObject;

namespace DorvaLin.Core.DSL.ViewModel.Service.PhoneCall
{
    public abstract class PhoneCallServiceBase : IPhoneCallService
    {
        private static readonly ILogger Logger = LogManager.Get<PhoneCallServiceBase>();
        /// <summary>
        /// Static, so one lock is shared by every instance of every derived service when opening
        /// call records.
        /// </summary>
        private static readonly object CallLock = new object();
        private const int MISSED_RINGING_DURATION = 10; // in seconds
        private const int CALL_CONNECT_DURATION = 5; // in seconds
        private const int COMPLETED_RINGING_DURATION = 5; // in seconds

        private readonly ISettings _settings;
        private readonly IDialedPhoneCallFactory _dialedPhoneCallFactory;
        private readonly IDateTimeInfoProvider _dateTimeProvider;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IExternalAppConfigurationFactory _externalAppConfigurationFactory;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly INavigationService _navigationService;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly INavigationDecisionService _navigationDecisionService;
        /// <summary>
        /// Holds the result of GetPhoneCallCreationAvailability so the form and rights checks run
        /// only while the cache is not set.
        /// </summary>
        private readonly SessionAwareSingleValueCache<bool> _availabilityCache;
        /// <summary>
        /// The factory runs on first access and its task is reused by later callers, so the app
        /// list is queried once; a faulted task stays cached as well.
        /// </summary>
        private readonly Lazy<Task<IExternalAppConfiguration<IExternalPhoneApp>>> _phoneAppConfigurationLazy;

        /// <summary>
        /// Record created just before dialing and waiting to be updated with the call outcome; null
        /// when there is nothing to update or open.
        /// </summary>
        private ICoreDataObject _callRecord;
        /// <summary>
        /// Moment of dialing; a value here means a call result is still expected when the app comes
        /// back to the foreground.
        /// </summary>
        private DateTime? _callStartTime = null;

        public enum PhoneNumberUriFormatOptions
        {
            None,
            NoCountryPrefix,
            ForcePlusCountryPrefix
        }

        public enum PhoneNumberUriEncodingOptions
        {
            None,
            UrlEncoded
        }

        /// <summary>
        /// External phone app that is launched by turning the phone number into a URI from a
        /// template.
        /// </summary>
        public abstract class UriExternalPhoneAppBase : IExternalPhoneApp
        {
            private readonly string _urlTemplate;
            private readonly Func<string> _displayNameProvider;
            private readonly PhoneNumberUriEncodingOptions _encodingOptions;
            private readonly PhoneNumberUriFormatOptions _formatOptions;

            protected UriExternalPhoneAppBase(
                string id,
                Func<string> displayNameProvider,
                string urlTemplate,
                PhoneNumberUriEncodingOptions encodingOptions,
                PhoneNumberUriFormatOptions formatOptions)
            {
                Id = id;
                _displayNameProvider = displayNameProvider;
                _urlTemplate = urlTemplate;
                _encodingOptions = encodingOptions;
                _formatOptions = formatOptions;
            }

            public string Id { get; }

            /// <summary>
            /// A provider that returns null yields an empty display name.
            /// </summary>
            public string DisplayName => _displayNameProvider() ?? string.Empty;

            public async Task CallAsync(string phoneNumber)
            {
                Uri phoneUri;
                // A number that yields no valid URI is logged and nothing is launched.
                if (!TryCreatePhoneCallUri(phoneNumber, out phoneUri))
                {
                    Logger.Error($"Failed to create uri for phone number {phoneNumber}");
                    return;
                }

                try
                {
                    // Launch failures are logged here and not passed to the caller.
                    await CallAsync(phoneUri);
                }
                catch (Exception e)
                {
                    Logger.Error("Failed calling phone number", e);
                }
            }

            public abstract Task<bool> IsAvailableAsync();

            protected abstract Task CallAsync(Uri phoneUri);

            protected bool TryCreatePhoneCallUri(string phoneNumber, out Uri uri)
            {
                // Null or empty numbers fail before any formatting.
                if (string.IsNullOrEmpty(phoneNumber))
                {
                    uri = null;
                    return false;
                }

                var processedPhoneNumber = FormatPhoneNumber(phoneNumber);
                // The formatted number replaces the template's format placeholder, and the result
                // is only accepted as an absolute URI.
                return Uri.TryCreate(string.Format(_urlTemplate, processedPhoneNumber), UriKind.Absolute, out uri);
            }

            private string FormatPhoneNumber(string phoneNumber)
            {
                if (string.IsNullOrEmpty(phoneNumber))
                {
                    return string.Empty;
                }

                // Keeps digits, plus signs and parentheses only, so "+49 (0) 711-12" becomes
                // "+49(0)71112".
                phoneNumber = Regex.Replace(phoneNumber, "[^0-9+()]", string.Empty);

                // NoCountryPrefix drops a leading "00" or "+" ("0049711" becomes "49711");
                // ForcePlusCountryPrefix rewrites a leading "00" to "+" ("0049711" becomes
                // "+49711"); other numbers pass through unchanged.
                phoneNumber = _formatOptions switch
                {
                    PhoneNumberUriFormatOptions.NoCountryPrefix => Regex.Replace(phoneNumber, "^(00|\\+)", string.Empty),
                    PhoneNumberUriFormatOptions.ForcePlusCountryPrefix =>
                    Regex.Replace(phoneNumber, "^00", "+"),
                    _ => phoneNumber,
                };

                // With UrlEncoded the plus sign is escaped, so "+49711" becomes "%2B49711" before
                // insertion into the template.
                phoneNumber = _encodingOptions == PhoneNumberUriEncodingOptions.UrlEncoded ?
                    WebUtility.UrlEncode(phoneNumber) :
                    phoneNumber;

                return phoneNumber;
            }
        }

        protected PhoneCallServiceBase(
            ISettings settings,
            IDialedPhoneCallFactory dialedPhoneCallFactory,
            IContextItemFactory contextItemFactory,
            INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            INavigationDecisionService navigationDecisionService,
            SessionAwareSingleValueCache<bool> availabilityCache,
            IDateTimeInfoProvider dateTimeProvider,
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager,
            IExternalAppConfigurationFactory externalAppConfigurationFactory)
        {
            _settings = settings;
            _dialedPhoneCallFactory = dialedPhoneCallFactory;
            _contextItemFactory = contextItemFactory;
            _navigationService = navigationService;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _navigationDecisionService = navigationDecisionService;
            _availabilityCache = availabilityCache;
            _dateTimeProvider = dateTimeProvider;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _externalAppConfigurationFactory = externalAppConfigurationFactory;
            // Only the factory method is passed here; nothing is queried until the first call or
            // app lookup.
            _phoneAppConfigurationLazy = new Lazy<Task<IExternalAppConfiguration<IExternalPhoneApp>>>(CreatePhoneAppsConfigurationAsync);
        }

        private async Task<IExternalAppConfiguration<IExternalPhoneApp>> CreatePhoneAppsConfigurationAsync()
        {
            var apps = await GetAvailablePhoneAppsAsync();
            // The configuration chooses among the available apps using the default app id from
            // settings.
            var appConfiguration = _externalAppConfigurationFactory.Create(apps, _settings.DefaultPhoneAppId);
            return appConfiguration;
        }

        public async Task<IExternalAppConfiguration> GetPhoneAppAsync()
        {
            return await _phoneAppConfigurationLazy.Value;
        }

        protected abstract Task<IReadOnlyList<IExternalPhoneApp>> GetAvailablePhoneAppsAsync();

        public abstract bool CanMakePhoneCall { get; }

        public async Task CallAsync(string phoneNumber, ICoreDataObject fromDataObject)
        {
            // No call is made on a platform that cannot dial or for a blank number.
            if (!CanMakePhoneCall || string.IsNullOrWhiteSpace(phoneNumber))
            {
                return;
            }

            // The outer await gets the shared configuration, the inner one resolves the selected
            // app; no app means nothing is dialed and no record is created.
            var phoneApp = await (await _phoneAppConfigurationLazy.Value).GetAppAsync();
            if (phoneApp == null)
            {
                return;
            }

            if (ShouldCreatePhoneCall(fromDataObject))
            {
                // CreateCallRecordAsync returns null on failure; ProcessCall then finds no record
                // and skips the update and the edit form.
                _callRecord = await CreateCallRecordAsync(phoneNumber, fromDataObject);
                OnBeforeCall();
            }

            // The number is dialed whether or not a record was created.
            await phoneApp.CallAsync(phoneNumber);
        }

        private async Task<ICoreDataObject> CreateCallRecordAsync(string phoneNumber, ICoreDataObject fromDataObject)
        {
            // The progress popup covers the record creation and is closed in the finally block
            // even when creation throws.
            var progressPopup = ProgressPopupBuilder.CreateWithCaption(Strings.AutoCreatePhoneCallRecordProgressDialogTitle).Build(_popupViewModelFactory, _windowManager);
            progressPopup.Show();
            try
            {
                var callRecord = await _dialedPhoneCallFactory.Create(fromDataObject, phoneNumber);
                return callRecord;
            }
            catch (Exception e)
            {
                // Any creation error is logged as a warning and turned into a null record, so
                // dialing still goes ahead.
                Logger.Warn("Exception while creating a phone call", e);
                return null;
            }
            finally
            {
                progressPopup.Close();
            }
        }

        public bool CanCreatePhoneCallRecords => GetPhoneCallCreationAvailability();

        private bool ShouldCreatePhoneCall(ICoreDataObject fromDataObject)
        {
            // A record is only created when creation is available, the call starts from an address
            // or phone call object, and auto-creation is enabled in settings.
            return CanCreatePhoneCallRecords &&
                   fromDataObject != null &&
                   (fromDataObject.ObjectTypeName == ObjectTypeNames.Address || fromDataObject.ObjectTypeName == ObjectTypeNames.PhoneCall) &&
                   _settings.AutoCreatePhoneCallEnabled.Value;
        }

        private bool GetPhoneCallCreationAvailability()
        {
            if (_availabilityCache.IsSet)
            {
                return _availabilityCache.Value;
            }

            // Both checks run once and the combined result is stored in the cache for later calls.
            var result = HasPhoneCallEditForm() && HasRightsToCreateAndEditPhoneCalls();
            _availabilityCache.Value = result;
            return result;
        }

        private bool HasPhoneCallEditForm()
        {
            // An empty partial phone call object is used only to ask whether an edit-form
            // navigation target exists for that type.
            var phoneCall = new XrmDomainEntity(ObjectTypeNames.PhoneCall);
            var data = _coreDataObjectFactory.CreatePartial(phoneCall, null);
            var coreDataObjectContextItem = _contextItemFactory.CreateDataObjectContextItem(data);
            var navigationPossible =
                _navigationDecisionService.HasNavigationTarget(
                    null,
                    new IntentProperty("smartdesign.base.OpenRecord", FormState.Edit),
                    coreDataObjectContextItem);
            return navigationPossible;
        }

        private bool HasRightsToCreateAndEditPhoneCalls()
        {
            // An unknown phone call type counts as lacking rights.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.PhoneCall, out IObjectTypeDefinition phoneCallTypeDefinition))
            {
                return false;
            }

            return phoneCallTypeDefinition.CanCreate && phoneCallTypeDefinition.CanEdit;
        }

        public void OnCallMissed(DateTime startTime, DateTime endTime)
        {
            // A missed call is stored with the dialed-number status, a successful one with the
            // completed status.
            ProcessCall(startTime, endTime, _dialedPhoneCallFactory.DialedNumberCallStatus);
        }

        public void OnCallSucceeded(DateTime startTime, DateTime endTime)
        {
            ProcessCall(startTime, endTime, _dialedPhoneCallFactory.CompletedCallStatus);
        }

        private void ProcessCall(DateTime startTime, DateTime endTime, string status)
        {
            try
            {
                // Nothing to update when no record was created or it was already opened.
                if (_callRecord == null)
                {
                    return;
                }

                // UpdateCallRecord may return an editable clone, so the field is reassigned to
                // keep the object that holds the new values.
                _callRecord = UpdateCallRecord(_callRecord, startTime, endTime, status);
                CallRecordUpdated();
            }
            catch (Exception e) when (e is TaskCanceledException || e is BackendException)
            {
                Logger.Warn("Failed to update the phonecall record.", e);
            }
        }

        private ICoreDataObject UpdateCallRecord(
            ICoreDataObject callRecord,
            DateTime startTime,
            DateTime endTime,
            string status)
        {
            // A record not in editing mode is cloned for editing first, so the values are set on
            // the clone.
            if (!callRecord.IsEditingObject)
            {
                callRecord = _coreDataObjectFactory.CloneForEditing(callRecord);
            }

            callRecord[FieldNames.PhoneCall.Start].SetValue(startTime);
            callRecord[FieldNames.PhoneCall.End].SetValue(endTime);
            callRecord[FieldNames.PhoneCall.State].SetValue(status);

            return callRecord;
        }

        private void CallRecordUpdated()
        {
            OpenCallRecordForEditing();
        }

        public virtual void AppReturnedToForeground()
        {
            // Without a recorded dial time there is no pending call to evaluate.
            if (!_callStartTime.HasValue)
            {
                return;
            }

            var resumeTime = _dateTimeProvider.Now;
            // Ringing time is the time away minus the assumed connect time, floored at zero:
            // dialing at t and returning at t+14s gives 14-5=9 seconds, which is at most 10 and
            // counts as missed.
            var ringingDuration = Math.Max(0.0, ((resumeTime - _callStartTime.Value).TotalSeconds - CALL_CONNECT_DURATION));
            if (ringingDuration <= MISSED_RINGING_DURATION)
            {
                ((IPhoneCallService)this).OnCallMissed(_callStartTime.Value, resumeTime);
            }
            else
            {
                // For a completed call the start moves past the connect time: returning at t+30s
                // gives 25 seconds of ringing, so the call succeeds with start t+5s and end t+30s.
                var callStartTime = _callStartTime.Value.AddSeconds(CALL_CONNECT_DURATION);
                ((IPhoneCallService)this).OnCallSucceeded(callStartTime, resumeTime);
            }
        }

        /// <summary>
        /// Hooks that derived services may override; the base versions set the dial time before the
        /// call and clear it after the record is opened.
        /// </summary>
        protected virtual void OnBeforeCall() => _callStartTime = _dateTimeProvider.Now;
        protected virtual void AfterCallOpened() => _callStartTime = null;

        private void OpenCallRecordForEditing()
        {
            // The null check, navigation and clearing happen under the lock, so one record is
            // opened at most once even if two results arrive together.
            lock (CallLock)
            {
                if (_callRecord == null)
                {
                    return;
                }

                var openRecordIntentProperty = new IntentProperty("smartdesign.base.OpenRecord", FormState.Edit, IntentType.Default);
                var contextItem = _contextItemFactory.CreateDataObjectContextItem(_callRecord);
                // Opens the record in edit state by exporting its context item as the main context
                // of the navigation.
                _navigationService.Navigate(
                    null,
                    openRecordIntentProperty,
                    new NavigationOptions(NavigationFlags.None)
                        .WithExportedContext(context => context.ExportMain(contextItem)));
                // Clearing the record and then the dial time through AfterCallOpened means a later
                // return to the foreground finds no pending call.
                _callRecord = null;
                AfterCallOpened();
            }
        }
    }
}
