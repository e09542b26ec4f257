/*
 * Bottom-anchored, dialog-like activity that waits for one NFC tag and returns it as its result.
 * OnCreate sets up the views and a foreground-dispatch setup: a pending intent back to this same
 * activity plus NDEF and tag filters. OnResume enables dispatch and OnPause disables it, so tags
 * are caught only while the activity is in front. A tag arrives through OnNewIntent and is
 * returned under ExtraTag with Ok. Cancel, the cancel button, back navigation and a missing NFC
 * adapter finish with Canceled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.Nfc.Tech;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Inflationx.ViewPump;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common;

namespace DorvaLin.Android.Core.Features.NfcReader
{
    [Activity(Theme = "@style/NfcReaderActivityTheme", LaunchMode = LaunchMode.SingleTop, NoHistory = true, ExcludeFromRecents = true)]
    public class NfcReaderActivity : AppCompatActivity
    {
        public const string ExtraTag = "EXTRA_NFC_TAG";
        
        private NfcAdapter _nfcAdapter;
        private PendingIntent _pendingIntent;
        private IntentFilter[] _intentFilters;
        private TextView _titleTextView;
        private TextView _messageTextView;
        private Button _cancelButton;

        /// <summary>
        /// Set at the end of OnCreate only when an NFC adapter exists, and cleared in OnDestroy, so
        /// other code can reach the live instance to call Cancel.
        /// </summary>
        public static NfcReaderActivity Current { get; private set; }

        public void Cancel()
        {
            FinishWithResult(Result.Canceled);
        }

        protected override void AttachBaseContext(Context baseContext)
        {
            // The base context is wrapped with ViewPump before it is attached, so views inflated
            // by this activity go through ViewPump.
            var context = ViewPumpContextWrapper.Wrap(baseContext);
            base.AttachBaseContext(context);
        }
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            float height = Resources.DisplayMetrics.HeightPixels;
            // VerticalMargin is a fraction of the screen height. For example, if 8 points convert
            // to 24 px on a 2400 px tall display, the margin is 0.01.
            var margin = this.ConvertPointsToPixels(8.0) / height;
            
            Window.Attributes.VerticalMargin = (float)margin;
            Window.Attributes.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
            
            SetContentView(Resource.Layout.NfcReader_Activity);

            _titleTextView = FindViewById<TextView>(Resource.Id.NfcReaderTitle);
            _titleTextView.Text = Strings.NfcReaderReadingDialogTitle;
            
            _messageTextView = FindViewById<TextView>(Resource.Id.NfcReaderMessage);
            _messageTextView.Text = Strings.NfcReaderReadingDialogMessage;
            
            _cancelButton = FindViewById<Button>(Resource.Id.NfcReaderCancelButton);
            _cancelButton.Text = Strings.CancelButtonCaption;
            _cancelButton.Click += OnCancelButtonClicked;
            
            _nfcAdapter = NfcAdapter.GetDefaultAdapter(this);
            // Without NFC hardware the activity finishes at once, and Current is never set.
            if (_nfcAdapter == null)
            {
                FinishWithResult(Result.Canceled);
                return;
            }

            var intent = new Intent(this, GetType());
            // SingleTop delivers dispatched tags to OnNewIntent of this instance instead of
            // starting a new activity.
            intent.AddFlags(ActivityFlags.SingleTop);

            // Mutable is needed so the system can add the tag extras to the intent when it
            // dispatches.
            _pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Mutable);

            var ndefDetected = new IntentFilter(NfcAdapter.ActionNdefDiscovered);
            ndefDetected.AddDataType("*/*");

            var tagDetected = new IntentFilter(NfcAdapter.ActionTagDiscovered);
            tagDetected.AddCategory(Intent.CategoryDefault);

            _intentFilters = new[] { ndefDetected, tagDetected };

            Current = this;
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            FinishWithResult(Result.Canceled);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Null tech lists, so only the intent filters decide what is dispatched.
            _nfcAdapter?.EnableForegroundDispatch(this, _pendingIntent, _intentFilters, null);
        }

        protected override void OnPause()
        {            
            // Dispatch must be disabled while the activity is paused, so it is turned off before
            // the base call.
            _nfcAdapter?.DisableForegroundDispatch(this);
            
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();

            // The Canceled result and the closing animation are applied after the base back
            // handling.
            FinishWithResult(Result.Canceled);
        }

        protected override void OnDestroy()
        {
            Current = null;

            if (_cancelButton != null)
            {
                _cancelButton.Click -= OnCancelButtonClicked;
                _cancelButton = null;
            }

            base.OnDestroy();
        }

        protected override void OnNewIntent(Intent intent)
        {
            // Intents that are not NFC discoveries are ignored, and the activity stays open.
            if (!NfcAdapter.ActionNdefDiscovered.Equals(intent.Action) &&
                !NfcAdapter.ActionTagDiscovered.Equals(intent.Action))
            {
                return;
            }

            var nfcTag = (Tag)intent.GetParcelableExtra(NfcAdapter.ExtraTag);

            var resultData = new Intent();
            resultData.PutExtra(ExtraTag, nfcTag);
            
            FinishWithResult(Result.Ok, resultData);
        }

        /// <summary>
        /// Sets the result, finishes, and applies the hold and slide_down animation resources as
        /// the closing transition.
        /// </summary>
        private void FinishWithResult(Result result, Intent data = null)
        {
            SetResult(result, data);
            
            Finish();
            OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_down);
        }
    }
}
