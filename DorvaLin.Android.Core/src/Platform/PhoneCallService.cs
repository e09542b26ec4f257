/*
 * Offers exactly one phone app, the system dialer, to the base class, which builds the call URI
 * and keeps the call records. The base class drives the flow: it asks GetAvailablePhoneAppsAsync
 * for the apps, and the chosen app's CallAsync receives the finished tel: URI. Availability and
 * CanMakePhoneCall both come from the device's telephony feature flag, so the two checks cannot
 * disagree.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using VelreRa.Caching;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// Places phone calls through the device's dialer (a tel: URI with ACTION_DIAL); the call records are kept by the
    /// base class.
    /// </summary>
    public class PhoneCallService : PhoneCallServiceBase
    {
        /// <summary>
        /// Adds no state of its own; every dependency goes unchanged to the base class.
        /// </summary>
        public PhoneCallService(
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
            : base(settings, dialedPhoneCallFactory, contextItemFactory, navigationService, coreDataObjectFactory,
                objectTypeDefinitionRepository, navigationDecisionService, availabilityCache, dateTimeProvider,
                popupViewModelFactory, windowManager, externalAppConfigurationFactory)
        {
        }

        /// <summary>
        /// Only a device with telephony can call.
        /// </summary>
        public override bool CanMakePhoneCall => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureTelephony);

        protected override Task<IReadOnlyList<IExternalPhoneApp>> GetAvailablePhoneAppsAsync()
        {
            // The list is always exactly one element. A device without telephony still gets the
            // dialer here, and its IsAvailableAsync then reports false.
            return Task.FromResult<IReadOnlyList<IExternalPhoneApp>>(new IExternalPhoneApp[] { new DialerPhoneApp() });
        }

        /// <summary>
        /// The device's dialer, opened with the number filled in.
        /// </summary>
        private sealed class DialerPhoneApp : UriExternalPhoneAppBase
        {
            /// <summary>
            /// The base class gets the name, a delegate that returns null, and the "tel:{0}"
            /// pattern. The number is URL-encoded before it fills the placeholder, and no further
            /// formatting is applied.
            /// </summary>
            public DialerPhoneApp()
                : base("dialer", () => null, "tel:{0}", PhoneNumberUriEncodingOptions.UrlEncoded, PhoneNumberUriFormatOptions.None)
            {
            }

            public override Task<bool> IsAvailableAsync()
            {
                // Same test as CanMakePhoneCall, so the app is available exactly when the service
                // can call.
                return Task.FromResult(Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureTelephony));
            }

            protected override Task CallAsync(Uri phoneUri)
            {
                // The .NET URI is passed on through its AbsoluteUri string because Android intents
                // take their own Uri type. ACTION_DIAL only opens the dialer with the number
                // filled in, so no call permission is needed.
                var intent = new Intent(Intent.ActionDial, global::Android.Net.Uri.Parse(phoneUri.AbsoluteUri));
                // The activity is started from the application context, not an activity, and
                // Android rejects that unless the intent asks for a new task.
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
                // Returns at once; the task does not wait for the user to dial or hang up.
                return Task.CompletedTask;
            }
        }
    }
}
