/*
 * Parses the activation intent's data string into an absolute Uri while preparing, then passes it
 * to the activation service when activation executes; preparation must run first.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using DorvaLin.Android.Core.Activities;
using DorvaLin.CrossApp.Core.Services.Activation;

namespace DorvaLin.Android.Core.Features.ProtocolActivation
{
    public class ProtocolActivationActivityBase : ActivationActivityBase
    {
        private Uri _uri;

        protected override Task PrepareActivationAsync(IActivationService activationService, Intent intent)
        {
            var uriData = intent?.Data?.ToString();
            if (!string.IsNullOrEmpty(uriData))
            {
                // Relative or malformed data throws here; with no data _uri stays null.
                _uri = new Uri(uriData, UriKind.Absolute);
            }

            return Task.CompletedTask;
        }

        protected override void ExecuteActivation(IActivationService activationService, Intent intent) => activationService.OpenUri(_uri);
    }
}
