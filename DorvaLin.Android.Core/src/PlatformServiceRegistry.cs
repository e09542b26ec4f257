/*
 * Sets up the Android side of the app's dependency container and the MvvmCross binding layer. A
 * product-specific subclass supplies its own assembly and extra services. A host calls Initialize,
 * which first maps each shared interface to an Android implementation in the app's IOC container,
 * then lets the subclass add its registrations, and only then brings up the MvvmCross container,
 * tracing and binding builder. The application object passed at construction is the one piece of
 * shared state: it feeds the Play services check, the desktop shortcut service and the Android
 * context handed to MvvmCross. The nested binding builder decides which view properties can be
 * bound, which property a bare binding targets, and which value converters binding expressions can
 * name.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid.Target;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Converters;
using DorvaLin.Android.Core.Features.AddressBookImport;
using DorvaLin.Android.Core.Features.BarcodeScanner;
using DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture;
using DorvaLin.Android.Core.Features.Documents;
using DorvaLin.Android.Core.Features.Documents.Signing.SignaturePad;
using DorvaLin.Android.Core.Features.DesktopShortcut;
using DorvaLin.Android.Core.Features.NfcReader;
using DorvaLin.Android.Core.Login.Services;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Platform.Http;
using DorvaLin.Android.Core.RadialMenu.Binding;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls;
using DorvaLin.Android.Core.Views.Controls.Standard;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Android.Core.Views.Widget.Field.DateTimes;
using DorvaLin.Android.Core.Web.Hosting.Server;
using DorvaLin.Android.Core.Web.Hosting.Server.Security;
using DorvaLin.Android.Core.Web.WebApp;
using DorvaLin.Android.Core.Watch;
using DorvaLin.CrossApp.Core;
using DorvaLin.CrossApp.Core.Backend.Http.Client;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.CrossApp.Core.Services.CrashReporting;
using DorvaLin.CrossApp.Core.Session.Authentication.OAuth;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Backend;
using DorvaLin.Core.Base.Feature.DataProvider.Platforms;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture;
using DorvaLin.Core.DSL.ViewModel.Features.Documents;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.SignaturePad;
using DorvaLin.Core.DSL.ViewModel.Features.DesktopShortcut;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.CallerIdentification;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.DSL.ViewModel.Service.MediaPicking;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Drawing.Interface;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using DorvaLin.Core.Framework.Common.Devices.Nfc;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.WebApp.Dialog;
using DorvaLin.Core.Framework.WebApp.Styling;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy;
using DorvaLin.Core.Watch.Connectivity;
using DorvaLin.Scripting;
using Android.Gms.Common;
using Android.OS;
using DorvaLin.Android.Core.Platform.Cryptography;

namespace DorvaLin.Android.Core
{
	/// <summary>
	/// Serves two roles at once: the registry of platform services, and the Android globals object
	/// that MvvmCross asks for the context and the executable assembly.
	/// </summary>
	public abstract class PlatformServiceRegistry : IPlatformServiceRegistry, IMvxAndroidGlobals
	{
		/// <summary>
		/// Each product subclass returns its own assembly here, while CoreAssembly always points at
		/// the assembly holding this shared base class.
		/// </summary>
		public abstract System.Reflection.Assembly ProductAssembly { get; }
		/// <summary>
		/// Called once near the end of RegisterServices, after every core mapping has been made.
		/// Product registrations are added only after the core ones are in place.
		/// </summary>
		protected abstract void RegisterProductServices();

		public System.Reflection.Assembly CoreAssembly
		{
			// Uses typeof on the abstract base rather than GetType, so a subclass living in a
			// product assembly still reports the shared core assembly.
			get { return typeof(PlatformServiceRegistry).Assembly; }
		}

		public Type StorageProviderType
		{
			// Exposes the storage implementation as a Type rather than an instance, so whoever
			// reads it decides when and how to create it.
			get { return typeof(StorageProvider); }
		}

	    /// <summary>
	    /// The Android application this registry was built for. It is read by the Play services
	    /// check, captured by the desktop shortcut factory, and returned as ApplicationContext.
	    /// </summary>
	    private readonly ApplicationBase _application;

		/// <summary>
		/// Only stores the application; no service is registered until Initialize is called.
		/// </summary>
		protected PlatformServiceRegistry( ApplicationBase application)
		{

			_application = application;
		}

		/// <summary>
		/// The order matters: RegisterServices fills the app's IOC container before InitializeMvx
		/// creates the MvvmCross container and registers this object as the Android globals in it.
		/// Calling Initialize again repeats the IOC registrations, but the MvvmCross part is
		/// skipped by its own guard.
		/// </summary>
		public void Initialize()
		{
			RegisterServices();
			InitializeMvx();
		}

		private void RegisterServices()
		{
			// Each call maps a shared interface to its Android implementation; the next several
			// lines cover HTTP handling, system services, value storage and device information.
			IOC.RegisterSingletonLazy<INativeHttpClientHandlerFactory, OkHttpClientHandlerFactory>();

			IOC.RegisterSingletonLazy<ISystemServices, SystemServices>();

			IOC.RegisterSingletonLazy<IValueStorage, ValueStorage>();

			IOC.RegisterSingletonLazy<IDeviceInfoProvider, DeviceInfoProvider>();

			// Registers no new implementation: a request for INetworkStateProvider is routed to
			// whatever is registered for IDeviceInfoProvider, so network state and device info
			// share one object. This relies on the IDeviceInfoProvider registration above.
			IOC.RegisterMapping<INetworkStateProvider, IDeviceInfoProvider>();

			// Same routing as the previous mapping: server reachability is also answered by the
			// device info provider's implementation.
			IOC.RegisterMapping<IServerReachabilityObserver, IDeviceInfoProvider>();

			IOC.RegisterSingletonLazy<IMainThreadDispatcher, MainThreadDispatcher>();

			IOC.RegisterSingletonLazy<IWidgetViewFactory, WidgetViewFactory>();

			IOC.RegisterSingletonLazy<IWidgetViewCache, WidgetViewCache>();

			IOC.RegisterSingletonLazy<IDialogManager, DialogManager>();

			IOC.RegisterSingletonLazy<ICrossFilePicker, FilePicker>();

			IOC.RegisterSingletonLazy<IMediaPicker, MediaPicker>();

			IOC.RegisterSingletonLazy<IMessagingService, MessagingService>();

			IOC.RegisterSingletonLazy<IPhoneCallService, PhoneCallService>();

			IOC.RegisterSingletonLazy<IDeviceDependentSizeCalculator, DeviceDependentSizeCalculator>();

			IOC.RegisterSingletonLazy<IResolutionDependentIconNameProvider, ResolutionDependentIconNameProvider>();

			IOC.RegisterSingletonLazy<ICrossImageFactory, CrossImageFactory>();

			IOC.RegisterSingletonLazy<ICrossImageLoader, CrossImageLoader>();

			// Routes the nested platform-loader interface onto the ICrossImageLoader registration
			// just above, so both interfaces reach the same loader.
			IOC.RegisterMapping<CrossImageLoader.IPlatformImageLoader, ICrossImageLoader>();

			IOC.RegisterSingletonLazy<IMapService, MapService>();

			IOC.RegisterSingletonLazy<LorleRix.Backend.Rest.IProductKeyProvider, ProductKeyProvider>();

			IOC.RegisterSingletonLazy<IScriptFactory, ScriptFactory>();

			IOC.RegisterSingletonLazy<IPlatformProvider, PlatformProvider>();

			// The crash handler registered here is the one shared code gets when it resolves
			// ICrashHandler.
			IOC.RegisterSingletonLazy<ICrashHandler, HockeyAppCrashHandler>();

			IOC.RegisterSingletonLazy<ISecureStorage, SecureStorage>();

			IOC.RegisterSingletonLazy<IImageManipulationService, ImageManipulationService>();

			IOC.RegisterSingletonLazy<IDisplayService, DisplayService>();

			// The location backend is chosen once, while services are being registered, not each
			// time the service is resolved. A device that gains Play services later keeps the
			// plain GeoLocationService until registration runs again.
			if(IsGooglePlayServicesInstalled())
			{
				IOC.RegisterSingletonLazy<IGeoLocationService, FusedLocationProviderService>();
			}
			else
			{
				IOC.RegisterSingletonLazy<IGeoLocationService, GeoLocationService>();
			}

			IOC.RegisterSingletonLazy<IDocumentCheckoutStorageStrategy, InternalFolderDocumentCheckoutStorageStrategy>();

			IOC.RegisterSingletonLazy<IDocumentFileEditStrategy, UnchangedFilePickingDocumentFileEditStrategy>();

			IOC.RegisterSingletonLazy<IWebAppPlatformStyleProvider, WebAppStyleProvider>();

			IOC.RegisterSingletonLazy<IWebAppDialogManager, WebAppDialogManager>();

			IOC.RegisterSingletonLazy<IPlatformAddressBookHandler, AddressBookHandler>();

			// Unlike the other registrations, this one passes a factory for an ApplicationBase
			// dependency. The lambda reads the _application field when it is called, so the
			// service receives the same application this registry holds.
			IOC.RegisterSingletonLazy<IDesktopShortcutService, NotifyingDesktopShortcutService, ApplicationBase>(() => _application);

			IOC.RegisterSingletonLazy<IWatchConnection, WatchConnection>();

			IOC.RegisterSingletonLazy<ICrossControlFactory, CrossControlFactory>();

			IOC.RegisterSingletonLazy<IBusinessCardCaptureService, BusinessCardCaptureService>();

			// Caller identification is registered with its Null implementation on this platform.
			IOC.RegisterSingletonLazy<ICallerIdentificationService, NullCallerIdentificationService>();

			IOC.RegisterSingletonLazy<IWebServerListenerFactory, TcpWebServerListenerFactory>();

			IOC.RegisterSingletonLazy<IWebServerSecurityProvider, WebServerSecurityProvider>();

			IOC.RegisterSingletonLazy<ICrossKeyPairGenerator, Platform.Cryptography.CrossKeyPairGenerator>();

			IOC.RegisterSingletonLazy<ICrossDocumentFactory, CrossDocumentFactory>();

			IOC.RegisterSingletonLazy<ICrossSignaturePadControlFactory, CrossSignaturePadControlFactory>();

			IOC.RegisterSingletonLazy<IOAuthWebAuthenticator, OAuthWebAuthenticator>();

			IOC.RegisterSingletonLazy<IBiometricsService, BiometricsService>();

			IOC.RegisterSingletonLazy<ICrossAppControlFactory, CrossAppControlFactory>();

			IOC.RegisterSingletonLazy<IBarcodeScanner, BarcodeScanner>();

			IOC.RegisterSingletonLazy<IBarcodeGenerator, BarcodeGenerator>();

			IOC.RegisterSingletonLazy<INfcReader, NfcReader>();

			// Kept last so product services are registered after every core mapping above.
			RegisterProductServices();
		}

		/// <summary>
		/// Nothing of the Android platform waits for the complete container.
		/// </summary>
		public void OnServicesRegistered()
		{
		}

		/// <summary>
		/// Returns true only when the availability check reports ConnectionResult.Success. Every
		/// other result, such as missing, disabled or needing an update, counts as not installed
		/// and makes RegisterServices fall back to the plain location service.
		/// </summary>
		private bool IsGooglePlayServicesInstalled()
		{
			return GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this._application) == ConnectionResult.Success;
		}

		#region IMvxAndroidGlobals

		/// <summary>
		/// A fixed namespace string handed to MvvmCross. It does not follow the namespace of a
		/// product subclass.
		/// </summary>
		public string ExecutableNamespace
		{
			get { return "DorvaLin.Android.Core"; }
		}

		public System.Reflection.Assembly ExecutableAssembly
		{
			// Reports the assembly that declares ApplicationBase, not the product assembly of the
			// subclass.
			get { return typeof(ApplicationBase).Assembly; }
		}

		public global::Android.Content.Context ApplicationContext
		{
			// MvvmCross components that need an Android Context get the application passed to the
			// constructor.
			get { return this._application; }
		}

		#endregion

		/// <summary>
		/// Brings up the MvvmCross container, tracing and bindings. It runs after the app's own
		/// services are registered.
		/// </summary>
		private void InitializeMvx()
		{
			// If an MvvmCross IoC provider already exists, the whole setup is skipped, so a second
			// Initialize does not recreate the container or register the binding factories twice.
			if (MvxSingleton<IMvxIoCProvider>.Instance != null)
				return;

			// Creates the MvvmCross container that the following Mvx.RegisterSingleton calls write
			// into. Without it, those calls would have no provider to register with.
			MvxSimpleIoCContainer.Initialize();

			// Registers this registry as the Android globals, which is how MvvmCross reaches
			// ApplicationContext and ExecutableAssembly.
			Cirrious.CrossCore.Mvx.RegisterSingleton<IMvxAndroidGlobals>(this);

			// The IMvxTrace singleton must be registered before MvxTrace.Initialize, which picks
			// up the registered trace to route MvvmCross logging.
			Cirrious.CrossCore.Mvx.RegisterSingleton<IMvxTrace>(new DebugLogger());
			MvxTrace.Initialize();

			// Runs the binding builder's registration, which calls the three Fill overrides below
			// to populate the target factory, default name and converter registries.
			new XBindingBuilder().DoRegistration();
		}

		/// <summary>
		/// Adds the app's Android binding targets, default binding names and value converters on
		/// top of the MvvmCross defaults.
		/// </summary>
		private class XBindingBuilder : MvxBindingBuilder
		{
			/// <summary>
			/// The base factories are filled first and the app's are added after them. Each custom
			/// factory is keyed by a binding name plus the view type its lambda accepts.
			/// </summary>
			protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
			{
				base.FillTargetFactories(registry);

				// "Click" and "Text" are registered for View and TextView with explicit factories,
				// alongside whatever the base call already provided.
				registry.RegisterCustomBindingFactory<global::Android.Views.View>("Click", (view) => new MvxViewClickBinding(view));
				registry.RegisterCustomBindingFactory<global::Android.Widget.TextView>("Text", (textView) => new MvxTextViewTextTargetBinding(textView));

				// A property-info factory binds to a named property of the given view type through
				// the listed binding class, instead of through a lambda.
				registry.RegisterPropertyInfoBindingFactory(typeof(MvxAutoCompleteTextViewSelectedObjectTargetBinding),
				   typeof(global::Android.Widget.AutoCompleteTextView), "SelectedObject");

				registry.RegisterPropertyInfoBindingFactory(typeof(MvxCompoundButtonCheckedTargetBinding),
				   typeof(global::Android.Widget.CompoundButton), "Checked");

				registry.RegisterPropertyInfoBindingFactory(typeof(MvxSeekBarProgressTargetBinding),
				   typeof(global::Android.Widget.SeekBar), "Progress");

				registry.RegisterCustomBindingFactory<global::Android.Views.View>("Visible", (view) => new MvxViewVisibleBinding(view));
				registry.RegisterCustomBindingFactory<global::Android.Views.View>("Hidden", (view) => new MvxViewHiddenBinding(view));

				// The lambda's parameter type sets which views the factory applies to. Here only
				// ImageView and its subclasses get a "Bitmap" binding.
				registry.RegisterCustomBindingFactory("Bitmap", (global::Android.Widget.ImageView imageView) => new MvxImageViewBitmapTargetBinding(imageView));

				registry.RegisterCustomBindingFactory("DrawableId", (global::Android.Widget.ImageView imageView) => new MvxImageViewDrawableTargetBinding(imageView));

				// "SelectedItem" is registered for several view types: MvxSpinner, MvxListView,
				// MvxExpandableListView and MvxRadioGroup. Each uses its own binding class, and
				// the registration is told apart by the target view's type.
				registry.RegisterCustomBindingFactory("SelectedItem", (MvxSpinner spinner) => new MvxSpinnerSelectedItemBinding(spinner));
				registry.RegisterCustomBindingFactory("SelectedItemPosition", (global::Android.Widget.AdapterView adapterView) => new MvxAdapterViewSelectedItemPositionTargetBinding(adapterView));

				registry.RegisterCustomBindingFactory("SelectedItem", (MvxListView adapterView) => new MvxListViewSelectedItemTargetBinding(adapterView));

				registry.RegisterCustomBindingFactory("SelectedItem", (MvxExpandableListView adapterView) => new MvxExpandableListViewSelectedItemTargetBinding(adapterView));

				registry.RegisterCustomBindingFactory("LongClick", (global::Android.Views.View view) => new MvxViewLongClickBinding(view));

				registry.RegisterCustomBindingFactory("SelectedItem", (MvxRadioGroup radioGroup) => new MvxRadioGroupSelectedItemBinding(radioGroup));

				// The registrations from here on are app-specific targets for custom controls,
				// text styling, pickers, images, focus and seek tracking, scrolling and
				// accessibility.
				registry.RegisterCustomBindingFactory("Search", (SearchEditText e) => new BindingSearchEditTextSearchTargetBinding(e));
				registry.RegisterCustomBindingFactory("SearchBoxControlWidget", (Views.Controls.Text.SearchBoxControl e) => new SearchBoxControlWidgetTargetBinding(e));
				registry.RegisterCustomBindingFactory("BackgroundColor", (global::Android.Views.View e) => new ViewBackgroundColorTargetBinding(e));
				registry.RegisterCustomBindingFactory("TextColor", (global::Android.Widget.TextView e) => new TextViewColorTargetBinding(e));
				registry.RegisterCustomBindingFactory("TextUnderline", (global::Android.Widget.TextView e) => new TextViewUnderlineTargetBinding(e));

				registry.RegisterCustomBindingFactory("SelectedDate", (DatePickerView e) => new DatePickerSelectedDateTargetBinding(e));

				registry.RegisterCustomBindingFactory("SelectedTime", (TimePickerView e) => new TimePickerSelectedTimeTargetBinding(e));

				registry.RegisterCustomBindingFactory("CrossImage", (global::Android.Widget.ImageView e) => new CrossImageTargetBinding(e));
				registry.RegisterCustomBindingFactory("DrawableName", (global::Android.Widget.ImageView e) => new ImageViewDrawableNameTargetBinding(e));

				registry.RegisterCustomBindingFactory("TranslationText", (global::Android.Widget.TextView e) => new TranslationPropertyTargetBinding(e));

				registry.RegisterCustomBindingFactory("NumberPickerValue", (global::Android.Widget.NumberPicker e) => new NumberPickerBinding(e));
				registry.RegisterCustomBindingFactory("FocusGained", (global::Android.Views.View e) => new FocusGainedTargetBinding(e));
				registry.RegisterCustomBindingFactory("FocusLost", (global::Android.Views.View e) => new FocusLostTargetBinding(e));

				registry.RegisterCustomBindingFactory("SeekBarStartTracking", (global::Android.Views.View e) => new SeekBarStartTrackingTargetBinding(e));
				registry.RegisterCustomBindingFactory("SeekBarStopTracking", (global::Android.Views.View e) => new SeekBarStopTrackingTargetBinding(e));

				registry.RegisterCustomBindingFactory("ListScrollHandler", (global::Android.Widget.ListView e) => new ListScrollHandlerNotifierTargetBinding(e));
				// This factory is typed to the AndroidX RecyclerView, while the handler above it
				// is typed to the framework ListView, so each scroll binding only applies to its
				// own list type.
				registry.RegisterCustomBindingFactory("RecyclerViewScrollHandler", (AndroidX.RecyclerView.Widget.RecyclerView e) => new RecyclerViewScrollHandlerNotifierTargetBinding(e));

				registry.RegisterCustomBindingFactory("ContentDescription", (global::Android.Views.View e) => new ContentDescriptionConditionalBinding(e));
				registry.RegisterCustomBindingFactory("TagViewCreator", (global::Android.Views.View e) => new StringListIntoTagViewTargetBinding(e));
				registry.RegisterCustomBindingFactory("EmptyStringPropagate", (global::Android.Widget.EditText e) => new EmptyStringPropagatingTargetBinding(e));
				registry.RegisterCustomBindingFactory("ShowDropDownImage", (global::Android.Widget.TextView e) => new TextViewShowDropDownImageTargetBinding(e));
				registry.RegisterCustomBindingFactory("ValidatedString", (global::Android.Widget.TextView e) => new EditTextValidatedStringTargetBinding(e));

				registry.RegisterCustomBindingFactory("FormattedText", (global::Android.Widget.TextView e) => new TextViewFormattedTextTargetBinding(e));
				registry.RegisterCustomBindingFactory("Strikethrough", (global::Android.Widget.TextView e) => new TextViewStrikethroughTargetBinding(e));

				registry.RegisterCustomBindingFactory("BlockActionButton", (BlockView e) => new BlockViewActionButtonTargetBinding(e));

				// RadialMenu Bindings
				registry.RegisterCustomBindingFactory("RadialMenuOnLongTap", (global::Android.Views.View e) => new RadialMenuOnLongTapTargetBinding(e));
				// The radial menu targets accept any View, so the binding classes themselves
				// decide what to do with the view they are given.
				registry.RegisterCustomBindingFactory("RadialMenuOnList", (global::Android.Views.View e) => new RadialMenuOnListTargetBinding(e));
				registry.RegisterCustomBindingFactory("RenderableListWithRadialMenuInteraction", (global::Android.Views.View e) => new RenderableListWithRadialMenuInteractionTargetBinding(e));

				// Binds the Checked property of the app's own CheckboxControl, in the same way the
				// framework CompoundButton is bound above.
				registry.RegisterPropertyInfoBindingFactory(typeof(CheckboxControlTargetBinding), typeof(CheckboxControl), "Checked");
			}

			/// <summary>
			/// Sets the property used when a binding names no target. For example, a TextView bound
			/// with only a source path binds its Text.
			/// </summary>
			protected override void FillDefaultBindingNames(IMvxBindingNameRegistry registry)
			{
				base.FillDefaultBindingNames(registry);

				// AddOrOverwrite replaces any default that the base call set for the same view
				// type.
				registry.AddOrOverwrite(typeof(global::Android.Widget.Button), "Click");
				// CheckBox and CompoundButton both default to "Checked", so a subclass such as
				// CheckBox resolves to the same default either way.
				registry.AddOrOverwrite(typeof(global::Android.Widget.CheckBox), "Checked");
				registry.AddOrOverwrite(typeof(global::Android.Widget.TextView), "Text");
				registry.AddOrOverwrite(typeof(global::Android.Widget.CompoundButton), "Checked");

				registry.AddOrOverwrite(typeof(global::Android.Widget.SeekBar), "Progress");
			}

			/// <summary>
			/// Converter names registered here are the names that binding expressions use to refer
			/// to them.
			/// </summary>
			protected override void FillValueConverters(IMvxValueConverterRegistry registry)
			{
				base.FillValueConverters(registry);

				// Register converters
				registry.AddOrOverwrite("BooleanNegation", new BooleanNegationValueConverter());
				// AddOrOverwrite means that any converter the base call registered under one of
				// these names is replaced by the app's implementation.
				registry.AddOrOverwrite("Visibility", new VisibilityValueConverter());
				registry.AddOrOverwrite("InvertedVisibility", new InvertedVisibilityValueConverter());
				registry.AddOrOverwrite("VisibilityString", new VisibilityStringToGoneValueConverter());
				registry.AddOrOverwrite("VisibilityHiddenString", new VisibilityStringToHiddenValueConverter());
				registry.AddOrOverwrite("StringToBool", new StringToBoolValueConverter());
				registry.AddOrOverwrite("ImageToVisibility", new ImageToVisibilityValueConverter());
				// "AndroidColor" and "Color" are separate converters: the second one produces an
				// Android color drawable from a cross-platform color.
				registry.AddOrOverwrite("AndroidColor", new ColorConverter());
				registry.AddOrOverwrite("Color", new CrossColorToAndroidColorDrawableValueConverter());
				registry.AddOrOverwrite("StringSuffix", new StringSuffixValueConverter());
				// "BooleanChoiceMode" turns a keep-selection value into a list choice mode.
				registry.AddOrOverwrite("BooleanChoiceMode", new KeepSelectionToChoiceModeConverter());
				registry.AddOrOverwrite("CrossStyledText", new CrossStyledTextConverter());
			}
		}
	}
}
