/*
 * Sends the user on from an opening activity and then closes it. If the shared session has a
 * current user, it goes to the main activity, otherwise to the entry activity. Each target is
 * brought to the front when its TopActivity shows a live instance, and launched fresh otherwise.
 * OnCreate must run before StartNextActivity, because it fills the session field that the login
 * check reads.
 */
using System;
using Android.Content;
using Android.OS;
using DorvaLin.Android.Core.Views.Entry;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel;
using LorleRix.Backend.Interface;

namespace DorvaLin.Android.Core.Activity
{
    public abstract class ApplicationOpeningActivityBase : XActivityBase
    {
        ISession _session;
        bool IsUserLoggedIn => _session.CurrentUser != null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _session = XApplication.CrossApp.Session;
        }

        protected void StartNextActivity()
        {
            // The choice rests only on whether the session's CurrentUser is non-null at this
            // moment.
            if (IsUserLoggedIn)
            {
                if (MainActivity.TopActivity != null)
                {
                    ReorderMainActivity();
                }
                else
                {
                    LaunchMainActivity();
                }
            }
            else
            {
                if (EntryActivity.TopActivity != null)
                {
                    ReorderEntryActivity();
                }
                else
                {
                    LaunchEntryActivity();
                }
            }
            // Finish runs on all four branches, so the opening activity closes once it has handed
            // over.
            Finish();
        }

        void ReorderEntryActivity()
        {
            ReorderActivityToFront(typeof(EntryActivity));
        }

        void LaunchEntryActivity()
        {
            LaunchActivity(typeof(EntryActivity));
        }

        void ReorderMainActivity()
        {
            ReorderActivityToFront(typeof(MainActivity));
        }

        void LaunchMainActivity()
        {
            LaunchActivity(typeof(MainActivity));
        }

        void ReorderActivityToFront(Type type)
        {
            var intent = new Intent(this, type);
            // ReorderToFront moves the running instance to the top of its task instead of creating
            // another one, so its state is kept.
            intent.SetFlags(ActivityFlags.ReorderToFront);
            StartActivity(intent);
        }

        void LaunchActivity(Type type)
        {
            var intent = new Intent(this, type);
            intent.SetAction(Intent.ActionMain);
            intent.SetFlags(ActivityFlags.NoAnimation);
            // Passing 0 for both animations removes the transition, together with the NoAnimation
            // flag on the intent.
            OverridePendingTransition(0, 0);
            StartActivity(intent);
        }
    }
}
