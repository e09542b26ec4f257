/*
 * Passes view models to activities through one static dictionary keyed by an activity id. A caller
 * stores an object under an id with RegisterDataContext. OnCreate looks up the subclass's
 * ActivityId and, when it finds an entry, wraps it in an MvxBindingContext. OnPause removes the
 * entry when the activity is finishing, unless PersistDataContext is overridden to true.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace DorvaLin.Android.Core.Activities
{
	public abstract class BindingOwnerActivityBase : ActivityBase, IMvxBindingContextOwner
    {
        protected const string ActivityIdKey = "EXTRA_ACTIVITY_ID";

        /// <summary>
        /// Shared by all activity instances and types; registering the same id again replaces the
        /// earlier object.
        /// </summary>
        private static readonly IDictionary<string, object> DataContexts = new Dictionary<string, object>(); 

        public IMvxBindingContext BindingContext { get; set; }

        public bool DataContextAvailable => BindingContext != null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without a registered context, BindingContext stays null and DataContextAvailable
            // reports false.
            if (TryGetDataContext(out object dataContext))
                BindingContext = new MvxBindingContext(dataContext);
        }

        protected override void OnPause()
        {
            // Only a finishing pause removes the entry, so a pause that does not end the activity
            // keeps it.
            if (IsFinishing)
                UnregisterDataContext();

            base.OnPause();
        }

        protected abstract string ActivityId { get; }

        protected virtual bool PersistDataContext => false;

        public static void RegisterDataContext(string activityId, object dataContext)
        {
            // A null or empty id is ignored, and the object is not stored.
            if (!String.IsNullOrEmpty(activityId))
                DataContexts[activityId] = dataContext;
        }

        protected bool TryGetDataContext(out object dataContext)
        {
            dataContext = null;
            var activityId = ActivityId;
            // Returns false, with dataContext null, when the id is null, empty or not registered.
            return (!String.IsNullOrEmpty(activityId) && DataContexts.TryGetValue(activityId, out dataContext));
        }

        protected void UnregisterDataContext()
        {
            if (PersistDataContext)
                return;

            var activityId = ActivityId;
            if (!String.IsNullOrEmpty(activityId))
                DataContexts.Remove(activityId);
        }
    }
}
