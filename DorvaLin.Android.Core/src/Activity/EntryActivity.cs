/*
 * Hosts the sign-in journey. OnCreate builds an EntryViewModel, inflates a root view, adds a
 * hidden login view and binds the view model's VisiblePage one way to this activity's VisiblePage.
 * Setting VisiblePage shows one page and hides the others, and builds the introduction and QR code
 * views the first time they are needed. The static TopActivity points at the live instance from
 * OnCreate until OnDestroy, so other activities can bring it forward. A granted permission with
 * request code 1 runs the QR scan command again while the QR code page shows.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Plugin.CurrentActivity;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Entry;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Entry;

namespace DorvaLin.Android.Core.Activity
{
    /// <summary>
    /// Listing these configuration changes makes the activity handle rotation and resizing itself,
    /// so it is not rebuilt and keeps its view model and views.
    /// </summary>
    [Activity(
        LaunchMode = LaunchMode.SingleTask, 
        WindowSoftInputMode = SoftInput.StateHidden,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Orientation
    )]
    public class EntryActivity : XActivityBase, IMvxBindingContextOwner
    {
        EntryViewModel ViewModel;

        ViewGroup _rootView;

        public IMvxBindingContext BindingContext { get; set; }

        public static EntryActivity TopActivity { get; private set; }

        LoginView Login { get; set; }

        IntroductionView _introduction;
        /// <summary>
        /// Reading this property builds the view on first access and adds it, hidden, to the root
        /// view, so the getter has a side effect.
        /// </summary>
        IntroductionView Introduction {
            get {
                if (_introduction == null) {
                    _introduction = new IntroductionView(this, ViewModel.IntroductionPage);
                    _introduction.Visibility = ViewStates.Gone;
                    _rootView.AddView(_introduction);
                }
                return _introduction;
            }
        }

        QrCodeLoginView _qrLogin;
        QrCodeLoginView QrLogin {          
            get {
                if (_qrLogin == null)
                {
                    _qrLogin = new QrCodeLoginView(this, ViewModel.QrCodeLogin);
                    _qrLogin.Visibility = ViewStates.Gone;
                    _rootView.AddView(_qrLogin);
                }
                return _qrLogin;
            } 
        }

        JourneyPage _visiblePage;
        public JourneyPage VisiblePage {
            get 
            {
                return _visiblePage;
            }
            set 
            {                
                _visiblePage = value;

                // All pages start as Gone, so only the page matched below becomes visible; a value
                // the switch does not list hides every page.
                var loginPageVisibility = ViewStates.Gone;
                var introductionPageVisibility = ViewStates.Gone;                
                var qrCodePageVisibility = ViewStates.Gone;

                switch (_visiblePage)
                {
                    // QrLogin and NormalLogin show the same login view and differ only in the
                    // IsFirstTimeLogin flag passed to it.
                    case JourneyPage.QrLogin:
                        Login.IsFirstTimeLogin = true;
                        loginPageVisibility = ViewStates.Visible;
                        break;
                    case JourneyPage.NormalLogin:
                        Login.IsFirstTimeLogin = false;
                        loginPageVisibility = ViewStates.Visible;
                        break;
                    case JourneyPage.Introduction:
                        introductionPageVisibility = ViewStates.Visible;
                        this.HideKeyboard();
                        break;                    
                    case JourneyPage.QrCodeLogin:
                        qrCodePageVisibility = ViewStates.Visible;
                        break;
                }

                // Login is set directly because OnCreate creates it before any binding can call
                // this setter.
                Login.Visibility = loginPageVisibility;

                // The getter runs only when the view already exists or must be shown, so the
                // introduction view is not built just to be hidden.
                if (_introduction != null || introductionPageVisibility != ViewStates.Gone)
                {
                    Introduction.Visibility = introductionPageVisibility;
                }

                // Same rule as above: the QR code view is built only when it is first shown.
                if (_qrLogin != null || qrCodePageVisibility != ViewStates.Gone)
                {
                    QrLogin.Visibility = qrCodePageVisibility;
                }
            } 
        } 

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            CrossCurrentActivity.Current.Activity = this;
            TopActivity = this;

            ViewModel = IOC.Construct<EntryViewModel>();

            _rootView = (ViewGroup)LayoutInflater.Inflate(Resource.Layout.Activity_Entry, null);
            SetContentView(_rootView);

            // The login page has to exist before the bindings are applied, because applying them
            // can set VisiblePage, which uses Login without a null check.
            CreateLoginPage();
            CreateBindings();
        }

        void CreateLoginPage()
        {
            Login =  new LoginView(this, ViewModel.LoginPage)
            {
                Visibility = ViewStates.Gone
            };

            _rootView.AddView(Login);
        }

        void CreateBindings()
        {
            this.BindingContext = new MvxBindingContext(ViewModel);

            var bindingSet = this.CreateBindingSet<EntryActivity, EntryViewModel>();

            // One way only: the view model drives the visible page, and changes made here do not
            // flow back.
            bindingSet.Bind(this).For(a => a.VisiblePage).To(vm => vm.VisiblePage).OneWay();

            bindingSet.Apply();
        }

        protected override void OnDestroy()
        {
            // Clearing this tells the opening activities that no instance is left to reorder, so
            // they launch a new one.
            TopActivity = null;
            base.OnDestroy();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == 1)
            {
                // The scan command runs again only if the first result is a grant and the QR code
                // page is still showing; all other cases just reach the base call.
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    if (VisiblePage == JourneyPage.QrCodeLogin)
                    {
                        ViewModel.QrCodeLogin.ScanQrCodeOnClick.Execute(null);
                    }
                }             
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
