/*
 * Sends email on Android by starting a mailto: SENDTO intent from the application context;
 * CanSendEmail reports whether any installed app resolves such an intent.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Android.Core.Platform
{
    public class MessagingService : MessagingServiceBase
    {
        Context ApplicationContext => global::Android.App.Application.Context;
        PackageManager PackageManager => ApplicationContext.PackageManager;

        public override bool CanSendEmail
        {
            get
            {
                var emailIntent = new Intent(Intent.ActionSendto);
                emailIntent.SetData(Uri.Parse("mailto:"));

                // A null result means no installed activity handles mailto:, so no email app is
                // available.
                return emailIntent.ResolveActivity(PackageManager) != null;
            }
        }

        public MessagingService(IDialogManager dialogManager)
            : base(dialogManager)
        {
        }

        protected override void SendEmailPlatformSide(string emailAddress)
        {
            var emailIntent = new Intent(Intent.ActionSendto);
            emailIntent.SetData(Uri.Parse("mailto:"));
            emailIntent.PutExtra(Intent.ExtraEmail, new[] { emailAddress });
            // NewTask is required when starting an activity from the application context. With no
            // mailto: handler, StartActivity throws ActivityNotFoundException, which CanSendEmail
            // can rule out beforehand.
            emailIntent.SetFlags(ActivityFlags.NewTask);
            
            ApplicationContext.StartActivity(emailIntent);
        }
    }
}
