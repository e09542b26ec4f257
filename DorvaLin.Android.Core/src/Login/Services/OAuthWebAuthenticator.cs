/*
 * Runs an OAuth sign-in in a browser custom tab and turns the later callback into an awaitable
 * result. AuthenticateAsync stores a new TaskCompletionSource in a field, opens the authorization
 * URI and waits. HandleAuthenticationCallback and HandleAuthenticationCallbackException complete
 * whatever source the field holds at that time. The tab opens only after the custom tabs service
 * reports a connection, and the handlers are detached again when the tab is hidden.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Browser.CustomTabs;
using Android.Content;
using Plugin.CurrentActivity;
using DorvaLin.CrossApp.Core.Session.Authentication.OAuth;

namespace DorvaLin.Android.Core.Login.Services
{
    public class OAuthWebAuthenticator : IOAuthWebAuthenticator
    {
        /// <summary>
        /// Navigation event value that NavigationEvent compares against before detaching the
        /// handlers.
        /// </summary>
        private const int CUSTOM_TAB_HIDDEN = 6;

        private CustomTabsActivityManager _customTabsActivityManager;
        private TaskCompletionSource<(string code, string state)> _authenticationTaskCompletionSource;
        private Uri _uri;

        public async Task<(string code, string sessionId)> AuthenticateAsync(Uri authUri, CancellationToken cancellationToken = default)
        {
            TaskCompletionSource<(string code, string state)> authenticationTaskCompletionSource = null;
            try
            {
                _uri = authUri;

                // Only one sign-in is pending at a time: an earlier caller that is still awaiting
                // sees its task cancelled.
                _authenticationTaskCompletionSource?.TrySetCanceled();
                authenticationTaskCompletionSource = _authenticationTaskCompletionSource = new TaskCompletionSource<(string code, string state)>();
                // The registration cancels this call's own local source, not the field, so an
                // older call's token cannot cancel a newer call; leaving the using block
                // unregisters it.
                using (cancellationToken.Register(() => { authenticationTaskCompletionSource.TrySetCanceled(); }))
                {
                    AuthenticateInCustomTab(_uri);
                    // The second tuple element is returned under the name sessionId, and
                    // HandleAuthenticationCallback puts the session id in that slot.
                    return await authenticationTaskCompletionSource.Task;
                }
            }
            finally
            {
                // Clearing the field makes late callbacks after completion or cancellation do
                // nothing; a newer call's source stays.
                if (_authenticationTaskCompletionSource == authenticationTaskCompletionSource)
                {
                    _authenticationTaskCompletionSource = null;
                }
            }
        }

        public void HandleAuthenticationCallback(string sessionId, string code)
        {
            // With no pending call the field is null and the result is dropped; TrySetResult also
            // ignores a source that has already finished.
            _authenticationTaskCompletionSource?.TrySetResult((code, sessionId));
        }

        public void HandleAuthenticationCallbackException(Exception exception)
        {
            _authenticationTaskCompletionSource?.TrySetException(exception);
        }

        private void AuthenticateInCustomTab(Uri uri)
        {
            // The handlers of an earlier call whose tab was never hidden are detached first, so
            // they neither stack nor stay on a manager that is replaced below.
            if (_customTabsActivityManager != null)
            {
                _customTabsActivityManager.NavigationEvent -= NavigationEvent;
                _customTabsActivityManager.CustomTabsServiceConnected -= OnCustomTabsServiceConnected;
            }
            // A manager is reused only while it belongs to the current activity; after the
            // activity changes, a new one is created.
            if (_customTabsActivityManager == null ||
                _customTabsActivityManager.ParentActivity != CrossCurrentActivity.Current.Activity)
            {
                _customTabsActivityManager = new CustomTabsActivityManager(CrossCurrentActivity.Current.Activity);
            }
            // Handlers are added on every call and removed when the tab is hidden or the next
            // call starts.
            _customTabsActivityManager.NavigationEvent += NavigationEvent;
            _customTabsActivityManager.CustomTabsServiceConnected += OnCustomTabsServiceConnected;
            // If the custom tabs service cannot be bound, the URI opens through a plain view
            // intent instead, because the connected handler will not open it.
            if (!_customTabsActivityManager.BindService())
            {
                var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.AbsoluteUri));
                CrossCurrentActivity.Current.Activity.StartActivity(intent);
            }
        }

        private void OnCustomTabsServiceConnected(global::Android.Content.ComponentName name, CustomTabsClient client)
        {
            var intent = new CustomTabsIntent
                       .Builder(_customTabsActivityManager.Session)
                       .SetShowTitle(true)
                       .Build();
            intent.Intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop | ActivityFlags.NoHistory);
            var activity = CrossCurrentActivity.Current.Activity;
            CustomTabsHelper.AddKeepAliveExtra(activity, intent.Intent);
            // Reads _uri, which AuthenticateAsync sets before binding, because this runs later,
            // when the service connects.
            intent.LaunchUrl(activity, global::Android.Net.Uri.Parse(_uri.AbsoluteUri));
        }

        private void NavigationEvent(int navigationEvent, global::Android.OS.Bundle extras)
        {
            if (navigationEvent == CUSTOM_TAB_HIDDEN)
            {
                _customTabsActivityManager.NavigationEvent -= NavigationEvent;
                _customTabsActivityManager.CustomTabsServiceConnected -= OnCustomTabsServiceConnected;
            }
        }
    }
}
