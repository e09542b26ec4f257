/*
 * Shows a map as an HTML page inside a WebView and links the page's script events to view-model
 * commands. The view model supplies the HTML and the commands through MvvmCross bindings. Each
 * command setter writes through to a shared MapJavaScriptCommunication object registered under the
 * name the page script looks for. A nested WebViewClient reports page start and finish to the view
 * model's notifiers and, on finish, asks the content object to start the map. The view model's
 * content attach and detach commands follow the view's window attachment.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using System.Windows.Input;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget.Embedded;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.DSL.ViewModel.Widget.Map;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget.Web;
using Object = Java.Lang.Object;



namespace DorvaLin.Android.Core.Views.Widget.Map
{
    /// <summary>
    /// Registered as the view for MapViewModel in read state with the default style; the view model
    /// and the page reach each other through the bindings and the script bridge.
    /// </summary>
    [WidgetViewFor(typeof(MapViewModel), FormState.Read, FormStyle.Default)]
    public class MapView : WebView, IBindingOwnerWidgetView
    {
        private string _mapHtmlText;
        /// <summary>
        /// The same client instance is set on the WebView and is the target of the OneTime
        /// Notifiers binding, so it must exist before SetBindings runs.
        /// </summary>
        private OverrideUrlLoadingWebViewClient _webViewClient;
        /// <summary>
        /// A single content object is created in Initialize and reused for every attach and detach,
        /// so the view model always sees the same instance.
        /// </summary>
        private IHtmlFrameContent _content;
        /// <summary>
        /// Created in Initialize; every command setter below dereferences it, so a binding that
        /// runs before Initialize would fail.
        /// </summary>
        private MapJavaScriptCommunication _mapJavaScriptCommunication;
        private ICommand _onMapLoadedCommand;
        private ICommand _onRequestMapUpdateCommand;
        private ICommand _onContactLinkTappedCommand;
        private ICommand _onMarkerTappedCommand;
        private ICommand _onMapTappedCommand;
        private ICommand _onPopupClosedCommand;
        private ICommand _onProximitySearchButtonPressedCommand;
        private ICommand _onProximitySearchRadiusChangedCommand;
        private ICommand _onProximitySearchDeactivateButtonPressedCommand;
        private ICommand _onProximitySearchChangeAnchorButtonPressedCommand;
        private ICommand _onProximitySearchChangeAnchorSearchResultCommand;
        
        /// <summary>
        /// No backing field; it reads and writes the WebView settings directly, so MapHtmlText can
        /// change what this getter returns.
        /// </summary>
        public bool JavaScriptEnabled
        {
            get { return Settings.JavaScriptEnabled; }
            set { Settings.JavaScriptEnabled = value; }
        }


        public ICommand OnMapLoadedCommand
        {
            get { return _onMapLoadedCommand; }
            // The view-side name differs from the bridge's: this command is stored as
            // OnMapInitializedCommand, which the page's mapsLoaded call triggers.
            set
            {
                _onMapLoadedCommand = value;
                _mapJavaScriptCommunication.OnMapInitializedCommand = OnMapLoadedCommand;
            }
        }

        public ICommand OnRequestMapUpdateCommand
        {
            get { return _onRequestMapUpdateCommand; }
            // The bridge packs the page's bounds into a MapBounds before this command runs, so the
            // view model receives that object, not raw numbers.
            set
            {
                _onRequestMapUpdateCommand = value;
                _mapJavaScriptCommunication.OnRequestMapUpdateCommand = OnRequestMapUpdateCommand;
            }
        }

        public ICommand OnContactLinkTappedCommand
        {
            get { return _onContactLinkTappedCommand; }
            set
            {
                _onContactLinkTappedCommand = value;
                _mapJavaScriptCommunication.OnContactLinkTappedCommand = OnContactLinkTappedCommand;
            }
        }

        public ICommand OnMarkerTappedCommand
        {
            get { return _onMarkerTappedCommand; }
            // Receives the marker id string exactly as the page passes it to markerTapped.
            set
            {
                _onMarkerTappedCommand = value;
                _mapJavaScriptCommunication.OnMarkerTappedCommand = OnMarkerTappedCommand;
            }
        }
        
        public ICommand OnMapTappedCommand
        {
            get { return _onMapTappedCommand; }
            set
            {
                _onMapTappedCommand = value;
                _mapJavaScriptCommunication.OnMapTappedCommand = OnMapTappedCommand;
            }
        }
        
        public ICommand OnPopupClosedCommand
        {
            get { return _onPopupClosedCommand; }
            set
            {
                _onPopupClosedCommand = value; 
                _mapJavaScriptCommunication.OnPopupClosedCommand = OnPopupClosedCommand;
            }
        }
        
        public ICommand OnProximitySearchButtonPressedCommand
        {
            get { return _onProximitySearchButtonPressedCommand; }
            set
            {
                _onProximitySearchButtonPressedCommand = value;
                _mapJavaScriptCommunication.OnProximitySearchButtonPressedCommand = OnProximitySearchButtonPressedCommand;
            }
        }
        
        public ICommand OnProximitySearchRadiusChangedCommand
        {
            get { return _onProximitySearchRadiusChangedCommand; }
            // Triggered by the page's changeProximitySearchRadius call with an int radius.
            set
            {
                _onProximitySearchRadiusChangedCommand = value;
                _mapJavaScriptCommunication.OnProximitySearchRadiusChangedCommand = OnProximitySearchRadiusChangedCommand;
            }
        }
        
        public ICommand OnProximitySearchDeactivateButtonPressedCommand
        {
            get { return _onProximitySearchDeactivateButtonPressedCommand; }
            set
            {                
                _onProximitySearchDeactivateButtonPressedCommand = value;
                _mapJavaScriptCommunication.OnProximitySearchDeactivateButtonPressedCommand = _onProximitySearchDeactivateButtonPressedCommand;
            }
        }
        
        public ICommand OnProximitySearchChangeAnchorButtonPressedCommand
        {
            get { return _onProximitySearchChangeAnchorButtonPressedCommand; }
            set
            {                
                _onProximitySearchChangeAnchorButtonPressedCommand = value;
                _mapJavaScriptCommunication.OnProximitySearchChangeAnchorButtonPressedCommand = _onProximitySearchChangeAnchorButtonPressedCommand;
            }
            
        }
        
        public ICommand OnProximitySearchChangeAnchorSearchResultCommand
        {
            get { return _onProximitySearchChangeAnchorSearchResultCommand; }
            // Receives a ChangeAnchorSearchResult built from the page's flag and coordinates.
            set
            {                
                _onProximitySearchChangeAnchorSearchResultCommand = value;
                _mapJavaScriptCommunication.OnProximitySearchChangeAnchorSearchResultCommand = _onProximitySearchChangeAnchorSearchResultCommand;
            }
        }
        
       
        
        public string MapHtmlText
        {
            get { return _mapHtmlText; }
            set
            {                
                // JavaScript is switched on for every assignment, even null or empty, so a false
                // JavaScriptEnabled binding is overridden whenever the HTML changes.
                Settings.JavaScriptEnabled = true;
                _mapHtmlText = value;
                // Null or empty is stored but not loaded, so the page already displayed stays on
                // screen.
                if (string.IsNullOrEmpty(value)) return;

                // The page is loaded from the string rather than fetched, with an empty base URL
                // and no history URL.
                LoadDataWithBaseURL(string.Empty, value, "text/html", "UTF-8", null);
            }
        }

        public virtual void SetBindings(WidgetViewModel viewModel)
        {
            // The view model becomes the data context, which UpdateContentObject later reads back
            // through BindingContext.
            BindingContext =
                new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<MapView, MapViewModel>();
    
            // OneTime reads the notifiers once during Apply; a later replacement on the view model
            // is not pushed to the client.
            set.Bind(_webViewClient)
                .For(view => view.Notifiers)
                .To(vm => vm.Notifiers)
                .OneTime();
            
            set.Bind(this)
                .For(v => v.JavaScriptEnabled)
                .To(vm => vm.JavaScriptEnabled);
            
            set.Bind(this)
                .For(v => v.MapHtmlText)
                .To(vm => vm.MapHtmlText);

            set.Bind(this)
                .For(v => v.OnMapLoadedCommand)
                .To(vm => vm.OnMapLoadedCommand);
            
            set.Bind(this)
                .For(v => v.OnRequestMapUpdateCommand)
                .To(vm => vm.OnRequestMapUpdateCommand);
            
            set.Bind(this)
                .For(v => v.OnMarkerTappedCommand)
                .To(vm => vm.OnMarkerTappedCommand);

            set.Bind(this)
                .For(v => v.OnContactLinkTappedCommand)
                .To(vm => vm.OnContactLinkTappedCommand);
            
            set.Bind(this)
                .For(v => v.OnMapTappedCommand)
                .To(vm => vm.OnMapTappedCommand);
            
            set.Bind(this)
                .For(v => v.OnPopupClosedCommand)
                .To(vm => vm.OnPopupClosedCommand);
            
            set.Bind(this)
                .For(v => v.OnProximitySearchButtonPressedCommand)
                .To(vm => vm.OnProximitySearchButtonPressedCommand);
            
            // The view-model property is named OnProximitySearchRadiusChangeCommand, not
            // ...ChangedCommand, so a rename must change both sides.
            set.Bind(this)
                .For(v => v.OnProximitySearchRadiusChangedCommand)
                .To(vm => vm.OnProximitySearchRadiusChangeCommand);
            
            set.Bind(this)
                .For(v => v.OnProximitySearchDeactivateButtonPressedCommand)
                .To(vm => vm.OnProximitySearchDeactivateButtonPressedCommand);
            
            set.Bind(this)
                .For(v => v.OnProximitySearchChangeAnchorButtonPressedCommand)
                .To(vm => vm.OnProximitySearchChangeAnchorButtonPressedCommand);
            
            set.Bind(this)
                .For(v => v.OnProximitySearchChangeAnchorSearchResultCommand)
                .To(vm => vm.OnProximitySearchChangeAnchorSearchResultCommand);
            
            // Nothing is bound until Apply runs; each command setter then fires and pushes its
            // view-model command onto the bridge.
            set.Apply();
            
            // Also called from OnAttachedToWindow, but if the view was attached before this
            // binding context existed, that call found no model and did nothing; this call covers
            // that case.
            UpdateContentObject(_content);
        }


        public LayoutInflater LayoutInflater { get; }
        public IMvxBindingContext BindingContext { get; set; }


        public MapView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Every context-based constructor runs Initialize, so the content, the client and the
        /// bridge exist before any binding is set.
        /// </summary>
        public MapView(Context context)
            : base(context)
        {
            Initialize();
        }

        public MapView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public MapView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public MapView(Context context, IAttributeSet attrs, int defStyleAttr, bool privateBrowsing)
            : base(context, attrs, defStyleAttr, privateBrowsing)
        {
            Initialize();
        }

        public MapView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        private void Initialize()
        {
            _content = new HtmlFrameContent(this);
            _webViewClient = new OverrideUrlLoadingWebViewClient(_content);
            SetWebViewClient(_webViewClient);
            SetWebChromeClient(new WebChromeClient());
            
            // SafeBrowsingEnabled is available only from API 26, so older devices skip this
            // setting.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                Settings.SafeBrowsingEnabled = false;
            }

            _mapJavaScriptCommunication = new MapJavaScriptCommunication();
            // The name must match the page's typeof MapsJavaScriptCommunication check, and the
            // bridge is registered before any HTML is loaded because injected objects show up in
            // script only after the next page load.
            AddJavascriptInterface(_mapJavaScriptCommunication, "MapsJavaScriptCommunication");
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Re-attaching after a detach hands the same content object back to the view model.
            if (_content != null)
            {
                UpdateContentObject(_content);
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            // Passing null selects the detach branch in UpdateContentObject; the content being
            // detached is read from the field.
            UpdateContentObject(null);
        }

        private void UpdateContentObject(IHtmlFrameContent content)
        {
            // Nothing happens until SetBindings has set a BindingContext, or when the data context
            // is not an IHtmlFrameViewModel.
            var model = BindingContext?.DataContext as IHtmlFrameViewModel;

            if (model != null)
            {
                if (content != null)
                {
                    model.AttachContentCommand.Execute(content);
                }
                else
                {
                    // The field is passed, not the null argument, so the view model is told which
                    // content object is leaving.
                    model.DetachContentCommand.Execute(_content);
                }
            }
        }

        /// <summary>
        /// Reports page progress to the bound notifiers and starts the map once a page has finished
        /// loading.
        /// </summary>
        private class OverrideUrlLoadingWebViewClient : WebViewClient
        {
            private readonly IHtmlFrameContent _content;

            public WebViewNotifiers Notifiers { get; set; }

            public OverrideUrlLoadingWebViewClient(IHtmlFrameContent content)
            {
                _content = content;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                // Notifiers stays null until the OneTime binding sets it, so an early page load
                // skips these notifications but still runs the script call below.
                Notifiers?.PageFinishedCommand.Execute(null);
                Notifiers?.ProgressFinishedCommand.Execute(null);
                // Queued with AfterLoaded timing, so the content object decides when the page
                // function is actually run.
                _content.ExecuteJavaScript("inititalizeMap()", HtmlFrameContentExecutionTime.AfterLoaded);
                
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                // Progress start is reported before page start, the reverse of the order used in
                // OnPageFinished.
                Notifiers?.ProgressStartedCommand.Execute(null);
                Notifiers?.PageStartedCommand.Execute(null);
                
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Dropping Notifiers here means the disposed client no longer holds the view
                    // model's notifier commands.
                    Notifiers = null;
                }

                base.Dispose(disposing);
            }
        }


    }
}
