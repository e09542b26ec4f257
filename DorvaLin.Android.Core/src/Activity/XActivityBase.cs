/*
 * An activity base class that routes its context through ViewPump, registers itself as the current
 * activity on create, and watches global layout passes to report keyboard visibility changes. On
 * every resume it copies the device's managed app restrictions into the app-config service as
 * string pairs. Request codes taken from a static counter are mapped to pending tasks, so
 * StartActivityForResultAsync awaits until OnActivityResult completes the matching entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using Inflationx;
using Plugin.CurrentActivity;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Service.MdmAppConfig;

namespace DorvaLin.Android.Core.Activity
{
    public abstract class XActivityBase : AppCompatActivity, INotifyPropertyChanged
    {
        private bool _keyboardIsOpen;

        private IMdmAppConfigService _mdmAppConfigService;

        public XApplication XApplication => (XApplication) base.Application;

        /// <summary>
        /// Wrapping before calling the base method means the activity's context, and the layout
        /// inflation done through it, go through ViewPump.
        /// </summary>
        protected override void AttachBaseContext(Context baseContext)
        {
            var wrapper = ViewPumpContextWrapper.Wrap(baseContext);
            base.AttachBaseContext(wrapper);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            InitActivity();
        }

        /// <summary>
        /// This overload also runs InitActivity, so the current-activity registration and the
        /// layout listener happen whichever OnCreate the system calls.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            InitActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            HandleAppConfig();
        }

        private void HandleAppConfig()
        {
            // Resolution is retried on each resume until it yields a service; while it is null,
            // restrictions are never read.
            _mdmAppConfigService = _mdmAppConfigService ?? IOC.Resolve<IMdmAppConfigService>();

            if (_mdmAppConfigService == null)
            {
                return;
            }

            var restrictionManager = (RestrictionsManager)GetSystemService(Context.RestrictionsService);
            var appRestrictions = restrictionManager?.ApplicationRestrictions;
            if (appRestrictions == null || appRestrictions.IsEmpty)
            {
                return;
            }

            var settings = new Dictionary<string, string>();

            foreach (var key in appRestrictions.KeySet())
            {
                // Each restriction value is stored as its ToString text, so booleans and numbers
                // reach the service as strings.
                settings.Add(key, appRestrictions.Get(key).ToString());
            }

            if (settings.Count == 0)
            {
                return;
            }

            _mdmAppConfigService.AddSettings(settings);
        }

        private void InitActivity()
        {
            CrossCurrentActivity.Current.Activity = this;
            RegisterGlobalLayoutListener();
        }

        private void RegisterGlobalLayoutListener()
        {
            Window.DecorView.RootView.ViewTreeObserver.GlobalLayout += OnGlobalLayoutChange;
        }

        private void OnGlobalLayoutChange(object sender, EventArgs e)
        {
            // The event fires only when the estimate differs from the stored state, so repeated
            // layouts with the keyboard still open raise nothing; since the field starts false, a
            // first layout with the keyboard closed raises nothing either.
            var keyboardIsProbablyOpen = KeyboardIsProbablyOpen();
            if (_keyboardIsOpen != keyboardIsProbablyOpen)
            {
                KeyboardVisibilityChanged?.Invoke(keyboardIsProbablyOpen);
                _keyboardIsOpen = keyboardIsProbablyOpen;
            }
        }

        private bool KeyboardIsProbablyOpen()
        {
            var rect = new Rect();
            var rootView = Window.DecorView.RootView;
            rootView.GetWindowVisibleDisplayFrame(rect);
            var screenHeight = rootView.RootView.Height;
            // With a 2000-pixel root view, a visible frame ending at 1400 gives a diff of 600,
            // above the 300 threshold, so the keyboard counts as open; a frame ending at 1900
            // gives 100 and counts as closed.
            var diff = screenHeight - rect.Bottom;
            return diff > screenHeight * 0.15;
        }
        #region INotifyPropertyChanged Implementation 

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region dialogs

        public List<Dialog> ActiveDialogs { get; } = new List<Dialog>();

        /// <summary>
        /// The lookup uses the most recently added dialog when any are active, otherwise the
        /// activity's own view hierarchy.
        /// </summary>
        public View GetGlobalTouchCatcher()
        {
            if (ActiveDialogs.Any())
            {
                return ActiveDialogs.Last().FindViewById(DorvaLin.Android.Core.Resource.Id.GlobalEventCatcher);
            }

            return FindViewById(DorvaLin.Android.Core.Resource.Id.GlobalEventCatcher);
        }

        #endregion

        #region keyboard events

        public event OnKeyboardVisibilityChanged KeyboardVisibilityChanged;

        #endregion

        #region events

        protected override void OnDestroy()
        {
            UnregisterListeners();
            base.OnDestroy();
        }

        private void UnregisterListeners()
        {
            // This removes the same handler that RegisterGlobalLayoutListener added, so layout
            // events stop reaching this activity once it is destroyed.
            Window.DecorView.RootView.ViewTreeObserver.GlobalLayout -= OnGlobalLayoutChange;
        }

        #endregion

        #region activity results

        /// <summary>
        /// Being static, the counter and map are shared by every instance, so codes stay distinct
        /// across activities; the first code handed out is 1.
        /// </summary>
        private static int _pendingActivityRequestCode = 1;

        private static readonly Dictionary<int, TaskCompletionSource<Intent>> PendingActivityResults =
            new Dictionary<int, TaskCompletionSource<Intent>>();

        public async Task<Intent> StartActivityForResultAsync(Intent intent)
        {
            var code = _pendingActivityRequestCode++;
            PendingActivityResults[code] = new TaskCompletionSource<Intent>();
            StartActivityForResult(intent, code);
            return await PendingActivityResults[code].Task;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Request codes that did not come from StartActivityForResultAsync are left to the
            // base handling and ignored here.
            if (!PendingActivityResults.TryGetValue(requestCode, out var task))
            {
                return;
            }

            // Any result other than Ok completes the task with null instead of the returned
            // intent, and the entry is then dropped so the code is not matched again.
            task?.TrySetResult(resultCode == Result.Ok ? data : null);
            PendingActivityResults.Remove(requestCode);
        }

        #endregion
    }
}
