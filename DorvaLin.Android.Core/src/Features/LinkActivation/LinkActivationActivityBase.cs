/*
 * Turns a link carried in the launching intent into a navigation request: PrepareActivationAsync
 * parses the intent data into a stored Uri, and ExecuteActivation later passes that stored value
 * to the activation service.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DorvaLin.CrossApp.Core.Services.Activation;
using DorvaLin.Android.Core.Activities;
using CoreServices = DorvaLin.CrossApp.Core.Services.Activation;

namespace DorvaLin.Android.Core.Features.LinkActivation
{
    public class LinkActivationActivityBase : ActivationActivityBase
    {
        private Uri? _uri;

        protected override Task PrepareActivationAsync(IActivationService activationService, Intent intent)
        {
            var link = intent?.Data?.ToString();
            if (!string.IsNullOrEmpty(link))
            {
                // An empty or missing link leaves _uri unchanged, and it stays null until it is
                // first set.
                _uri = new Uri(link, UriKind.Absolute);
            }

            return Task.CompletedTask;
        }

        protected override void ExecuteActivation(IActivationService activationService, Intent intent)
        {
            activationService.OpenUri(_uri);
        }
    }
}
