/*
 * Opens a record when the user taps a notification. PrepareActivationAsync reads the object type
 * and record guid from the intent extras into fields, and ExecuteActivation builds a path from
 * them and passes it to the activation service. Preparation must run before execution, because the
 * fields carry the data between the two calls.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DorvaLin.CrossApp.Core.Services.Activation;
using DorvaLin.Android.Core.Activities;
using CoreServices = DorvaLin.CrossApp.Core.Services.Activation;

namespace DorvaLin.Android.Core.Features.PushNotifications
{
    public abstract class PushNotificationActivationActivityBase : ActivationActivityBase
    {
        public const string Action = "NOTIFICATION_CLICK";

        private string? _objectType;
        private string? _guid;

        private const string EXTRA_OBJECT_TYPE = "objectType";
        private const string EXTRA_RECORD_GUID = "recordGuid";

        protected override Task PrepareActivationAsync(IActivationService activationService, Intent intent)
        {
            // Both extras must be present. If either key is missing, neither field is read, so
            // nothing is opened later.
            if (intent.Extras == null
                || !intent.Extras.ContainsKey(EXTRA_OBJECT_TYPE)
                || !intent.Extras.ContainsKey(EXTRA_RECORD_GUID))
            {
                return Task.CompletedTask;
            }

            _objectType = intent.Extras.GetString(EXTRA_OBJECT_TYPE);
            _guid = intent.Extras.GetString(EXTRA_RECORD_GUID);

            return Task.CompletedTask;
        }

        protected override void ExecuteActivation(IActivationService activationService, Intent intent)
        {
            if (string.IsNullOrEmpty(_objectType) || string.IsNullOrEmpty(_guid))
            {
                return;
            }

            // For example, type "task" and guid "abc" give the path /type/task/abc.
            activationService.OpenUri(new Uri($"/type/{_objectType}/{_guid}"));
        }
    }
}
