/*
 * Records the URI an activity was opened with as a deferred protocol call. It then continues the
 * normal opening sequence through the base class and StartNextActivity.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Service.Protocol;

namespace DorvaLin.Android.Core.Activity
{
    public class ProtocolHandlerActivityBase : ApplicationOpeningActivityBase
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Registered before base.OnCreate runs; an intent without data registers nothing.
            HandleProtocolCall(Intent?.Data);
            base.OnCreate(savedInstanceState);
            StartNextActivity();
        }

        private void HandleProtocolCall(Uri uri)
        {
            if (uri == null)
            {
                return;
            }

            var protocolHandlerService = IOC.Resolve<IProtocolHandlerService>();
            protocolHandlerService.RegisterDeferredCall(uri.EncodedSchemeSpecificPart);
        }
    }
}
