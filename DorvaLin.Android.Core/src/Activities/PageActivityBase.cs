/*
 * Base for activities that show an ICrossPage. OnCreate, sealed here, finishes the activity when
 * no data context was registered. Otherwise it binds five page properties one way onto the
 * activity and then calls the subclass's Setup. Through these bindings the page drives the
 * activity: CloseRequested set to true closes it with the Transition's exit animation, and
 * CaptureNativeBackAction decides whether back runs NativeBackCommand or moves the task to the
 * back. NotifyClosedCommand runs in OnPause when the activity is finishing.
 */
using System.Windows.Input;
using Android.OS;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Pages;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Android.Core.Activities
{
	public abstract class PageActivityBase : BindingOwnerActivityBase
    {
        private bool _closeRequested;

        protected sealed override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // DataContextAvailable is only set inside base.OnCreate, so this check must follow
            // that call.
            if (!DataContextAvailable)
            {
                Finish();
                return;
            }

            SetBindings();
			Setup();
        }

        protected abstract void Setup();

        private void SetBindings()
        {
            var bindingSet = this.CreateBindingSet<PageActivityBase, ICrossPage>();

            bindingSet.Bind(this)
                .For(view => view.NotifyClosedCommand)
                .To(vm => vm.NotifyClosedCommand)
                .OneWay();

            bindingSet.Bind(this)
                .For(view => view.Transition)
                .To(vm => vm.Transition)
                .OneWay();

            bindingSet.Bind(this)
                .For(view => view.CloseRequested)
                .To(vm => vm.CloseRequested)
                .OneWay();

            bindingSet.Bind(this)
                .For(view => view.CaptureNativeBackAction)
                .To(vm => vm.CaptureNativeBackAction)
                .OneWay();

            bindingSet.Bind(this)
                .For(view => view.NativeBackCommand)
                .To(vm => vm.NativeBackCommand)
                .OneWay();

            bindingSet.Apply();
        }

        /// <summary>
        /// Read from the starting intent's EXTRA_ACTIVITY_ID extra; null when the extra is absent,
        /// which makes the context lookup fail.
        /// </summary>
        protected override string ActivityId => Intent?.GetStringExtra(ActivityIdKey);

        public CrossPageTransition Transition { get; set; }

        public ICommand NotifyClosedCommand { get; set; }

        public bool CloseRequested
        {
            get { return _closeRequested; }
            set
            {
                // Setting true from the binding closes the activity at once; setting false only
                // stores the value.
                _closeRequested = value;
                if (_closeRequested)
                    Close();
            }
        }

        public bool CaptureNativeBackAction { get; set; }

        public ICommand NativeBackCommand { get; set; }

        protected void Close()
        {
            Finish();
			// Called right after Finish so it applies to this close: the activity shown next uses
			// the hold animation, and this one uses the exit animation from Transition.
			OverridePendingTransition(Resource.Animation.hold, Transition.GetExitAnimationId());
        }

        protected override void OnPause()
        {
            if (IsFinishing)
                NotifyClosedCommand?.Execute(null);

            base.OnPause();
        }

        public override void OnBackPressed()
        {
            if (CaptureNativeBackAction)
            {
                NativeBackCommand?.Execute(null);
            }
            else
            {
                // Without capture, back does not finish the activity; MoveTaskToBack(true) sends
                // the whole task to the background.
                MoveTaskToBack(true);
            }
        }
    }
}
