/*
 * Lets managed code create and call Java objects of the io/github/inflationx/calligraphy3 package,
 * and lets Java call back into managed overrides of their methods. __TypeRegistrations maps Java
 * class names in that package to managed type names, so the runtime can choose the right wrapper
 * class when a Java object reaches managed code. Each wrapper class keeps one static
 * JniPeerMembers that caches its Java class and method IDs. Public members pack their arguments
 * into JniArgumentValue slots, invoke the Java method through those members and wrap the returned
 * reference. For each overridable Java method, a static n_ callback and a lazily built delegate
 * form the reverse path, from Java into the managed override.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Interop
{
	/// <summary>
	/// Its two lookup methods are private, so they are reached only through the delegate that
	/// RegisterPackages passes to TypeManager.
	/// </summary>
	internal class __TypeRegistrations {

		/// <summary>
		/// Table for the package, built on the first lookup and reused afterwards; each entry pairs
		/// a JNI class name with a managed type name, separated by a colon.
		/// </summary>
		static string[] package_io_github_inflationx_calligraphy3_mappings;

		/// <summary>
		/// Registers one converter for one package prefix; the two arrays are parallel, so the
		/// prefix at index 0 is served by the converter at index 0.
		/// </summary>
		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string[]{ "io/github/inflationx/calligraphy3" }, new Converter<string, Type>[]{ new Converter<string,Type> (lookup_io_github_inflationx_calligraphy3_package) });
		}

		/// <summary>
		/// Yields null both when the Java name has no entry and when Type.GetType cannot resolve
		/// the mapped name, so callers treat a missing mapping and an unloadable type alike.
		/// </summary>
		static Type Lookup (string[] mappings, string javaType)
		{
			var type = TypeManager.LookupTypeMapping (mappings, javaType);
			// Needed because Type.GetType throws ArgumentNullException on a null name instead of
			// returning null.
			if (type == null)
				return null;
			return Type.GetType (type);
		}

		/// <summary>
		/// Example: "io/github/inflationx/calligraphy3/TypefaceUtils" finds its entry and resolves
		/// to Inflationx.Calligraphy.TypefaceUtils; a name absent from the table gives null.
		/// </summary>
		static Type lookup_io_github_inflationx_calligraphy3_package (string klass)
		{
			// The table is allocated only on the first call; later calls reuse the same array.
			if (package_io_github_inflationx_calligraphy3_mappings == null)
				package_io_github_inflationx_calligraphy3_mappings = new string[]{
					"io/github/inflationx/calligraphy3/BuildConfig:Inflationx.Calligraphy.BuildConfig",
					"io/github/inflationx/calligraphy3/CalligraphyConfig:Inflationx.Calligraphy.CalligraphyConfig",
					"io/github/inflationx/calligraphy3/CalligraphyConfig$Builder:Inflationx.Calligraphy.CalligraphyConfig/Builder",
					"io/github/inflationx/calligraphy3/CalligraphyInterceptor:Inflationx.Calligraphy.CalligraphyInterceptor",
					"io/github/inflationx/calligraphy3/CalligraphyTypefaceSpan:Inflationx.Calligraphy.CalligraphyTypefaceSpan",
					"io/github/inflationx/calligraphy3/CalligraphyUtils:Inflationx.Calligraphy.CalligraphyUtils",
					"io/github/inflationx/calligraphy3/TypefaceUtils:Inflationx.Calligraphy.TypefaceUtils",
				};
			return Lookup (package_io_github_inflationx_calligraphy3_mappings, klass);
		}
	}
}

namespace Inflationx.Calligraphy
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='BuildConfig']"
	[global::Android.Runtime.Register ("io/github/inflationx/calligraphy3/BuildConfig", DoNotGenerateAcw=true)]
	public sealed class BuildConfig : global::Java.Lang.Object {
		/// <summary>
		/// Raw JNI handle of the Java class, read from the cached members; `new` hides the base
		/// class member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base class this type's members, so calls made through them resolve against the
		/// BuildConfig Java class rather than java/lang/Object.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// With ThresholdType, tells the runtime which Java class and managed type correspond
		/// exactly, so it can tell a plain wrapper from an instance of a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an already existing Java object; transfer states whether this wrapper takes over
		/// the given reference. GetObject looks for this (IntPtr, JniHandleOwnership) shape when it
		/// wraps a Java reference.
		/// </summary>
		internal BuildConfig (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constant reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='BuildConfig']/field[@name='APPLICATION_ID']"
		[Register ("APPLICATION_ID")]
		public const string ApplicationId = (string) "io.github.inflationx.calligraphy3";
		// Metadata.xml XPath constant reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='BuildConfig']/field[@name='BUILD_TYPE']"
		[Register ("BUILD_TYPE")]
		public const string BuildType = (string) "release";
		// Metadata.xml XPath constant reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='BuildConfig']/field[@name='DEBUG']"
		[Register ("DEBUG")]
		public const bool Debug = (bool) false;
		// Metadata.xml XPath constant reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='BuildConfig']/field[@name='FLAVOR']"
		[Register ("FLAVOR")]
		public const string Flavor = (string) "";
		// Metadata.xml XPath constant reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='BuildConfig']/field[@name='VERSION_CODE']"
		[Register ("VERSION_CODE")]
		public const int VersionCode = (int) 32;
		// Metadata.xml XPath constant reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='BuildConfig']/field[@name='VERSION_NAME']"
		[Register ("VERSION_NAME")]
		public const string VersionName = (string) "3.1.1";
		/// <summary>
		/// One instance per wrapper type; the JNI name must match the Register attribute, and every
		/// member of the class resolves its class and method IDs through it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("io/github/inflationx/calligraphy3/BuildConfig", typeof (BuildConfig));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='BuildConfig']/constructor[@name='BuildConfig' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe BuildConfig () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when Java created the object first and the runtime is now
			// running this constructor on the managed peer; creating a second Java object would
			// then orphan the first.
			if (Handle != IntPtr.Zero)
				return;

			// Depending on the runtime, either creates the Java object outright or only allocates
			// it and leaves the constructor call to FinishCreateInstance; passing GetType() lets a
			// managed subclass get an object of its own Java class.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// Must come before FinishCreateInstance so the peer is registered before the Java
			// constructor runs and can receive callbacks made during construction;
			// TransferLocalRef lets the wrapper take over the local reference.
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Uses the same signature string as StartCreateInstance; a mismatch would select a
			// different constructor or none.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}
	}
}

namespace Inflationx.Calligraphy
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig']"
	[global::Android.Runtime.Register ("io/github/inflationx/calligraphy3/CalligraphyConfig", DoNotGenerateAcw=true)]
	public partial class CalligraphyConfig : global::Java.Lang.Object {
		/// <summary>
		/// Same role as class_ref on BuildConfig, for the CalligraphyConfig Java class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Protected so subclasses can chain to it, and reachable by GetObject when the runtime
		/// wraps an existing CalligraphyConfig reference.
		/// </summary>
		protected CalligraphyConfig (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Cached delegate for Java-to-managed calls of getAttrId; holding it in a static field
		/// keeps the delegate reachable while Java may call it.
		/// </summary>
		static Delegate cb_getAttrId;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on AttrId names this method, and the runtime finds it by that
		/// name when it registers natives for a managed subclass, so renaming it breaks overriding.
		/// CreateDelegate wraps n_GetAttrId so a managed exception is raised in Java instead of
		/// crossing JNI unhandled.
		/// </summary>
		static Delegate GetGetAttrIdHandler ()
		{
			if (cb_getAttrId == null)
				cb_getAttrId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetAttrId);
			return cb_getAttrId;
		}

		/// <summary>
		/// Entered from Java: resolves the managed peer with DoNotTransfer, since the reference
		/// belongs to the JNI call, then reads the virtual AttrId, so a managed override answers
		/// the Java caller.
		/// </summary>
		static int n_GetAttrId (IntPtr jnienv, IntPtr native__this)
		{
			global::Inflationx.Calligraphy.CalligraphyConfig __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.AttrId;
		}
#pragma warning restore 0169

		/// <summary>
		/// Built on the first request, like cb_getAttrId, and reused afterwards.
		/// </summary>
		static Delegate cb_getFontMapper;
#pragma warning disable 0169
		static Delegate GetGetFontMapperHandler ()
		{
			if (cb_getFontMapper == null)
				cb_getFontMapper = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFontMapper);
			return cb_getFontMapper;
		}

		/// <summary>
		/// Converts the managed FontMapper into a new local reference that Java receives as the
		/// method result.
		/// </summary>
		static IntPtr n_GetFontMapper (IntPtr jnienv, IntPtr native__this)
		{
			global::Inflationx.Calligraphy.CalligraphyConfig __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.FontMapper);
		}
#pragma warning restore 0169

		static Delegate cb_getFontPath;
#pragma warning disable 0169
		static Delegate GetGetFontPathHandler ()
		{
			if (cb_getFontPath == null)
				cb_getFontPath = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFontPath);
			return cb_getFontPath;
		}

		/// <summary>
		/// NewString creates a fresh Java string that is handed to Java as the return value, so
		/// nothing here deletes it.
		/// </summary>
		static IntPtr n_GetFontPath (IntPtr jnienv, IntPtr native__this)
		{
			global::Inflationx.Calligraphy.CalligraphyConfig __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.FontPath);
		}
#pragma warning restore 0169

		static Delegate cb_isCustomViewTypefaceSupport;
#pragma warning disable 0169
		static Delegate GetIsCustomViewTypefaceSupportHandler ()
		{
			if (cb_isCustomViewTypefaceSupport == null)
				cb_isCustomViewTypefaceSupport = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsCustomViewTypefaceSupport);
			return cb_isCustomViewTypefaceSupport;
		}

		/// <summary>
		/// Returns the managed override's answer as the JNI boolean result of
		/// isCustomViewTypefaceSupport.
		/// </summary>
		static bool n_IsCustomViewTypefaceSupport (IntPtr jnienv, IntPtr native__this)
		{
			global::Inflationx.Calligraphy.CalligraphyConfig __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.IsCustomViewTypefaceSupport;
		}
#pragma warning restore 0169

		/// <summary>
		/// Virtual so a managed subclass can override it; Java calls reach that override through
		/// GetGetAttrIdHandler and n_GetAttrId.
		/// </summary>
		public virtual unsafe int AttrId {
			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig']/method[@name='getAttrId' and count(parameter)=0]"
			[Register ("getAttrId", "()I", "GetGetAttrIdHandler")]
			get {
				// The "name.signature" key by which the method ID is looked up and cached; it must
				// equal the Java name and JNI signature in the Register attribute.
				const string __id = "getAttrId.()I";
			
				// Calls virtually when this is a plain wrapper, but non-virtually on the declared
				// Java class when this is a managed subclass, so an override calling base.AttrId
				// does not loop back into itself through Java.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
		}

		public virtual unsafe global::Inflationx.Calligraphy.IFontMapper FontMapper {
			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig']/method[@name='getFontMapper' and count(parameter)=0]"
			[Register ("getFontMapper", "()Lio/github/inflationx/calligraphy3/FontMapper;", "GetGetFontMapperHandler")]
			get {
				const string __id = "getFontMapper.()Lio/github/inflationx/calligraphy3/FontMapper;";
			
				// The result is a local reference that belongs to this call until GetObject below
				// takes it over.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef lets GetObject take over and release the local reference; a
				// Java null yields null.
				return global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.IFontMapper> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}

		public virtual unsafe string FontPath {
			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig']/method[@name='getFontPath' and count(parameter)=0]"
			[Register ("getFontPath", "()Ljava/lang/String;", "GetGetFontPathHandler")]
			get {
				const string __id = "getFontPath.()Ljava/lang/String;";
			
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Copies the Java string into a .NET string and releases the local reference; a
				// Java null becomes null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		public virtual unsafe bool IsCustomViewTypefaceSupport {
			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig']/method[@name='isCustomViewTypefaceSupport' and count(parameter)=0]"
			[Register ("isCustomViewTypefaceSupport", "()Z", "GetIsCustomViewTypefaceSupportHandler")]
			get {
				const string __id = "isCustomViewTypefaceSupport.()Z";
			
				// Same dispatch rule as AttrId, so a managed override calling the base getter
				// reads the Java value.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		static Delegate cb_isCustomViewHasTypeface_Landroid_view_View_;
#pragma warning disable 0169
		static Delegate GetIsCustomViewHasTypeface_Landroid_view_View_Handler ()
		{
			// Built once on first request, like the other handlers, so later registrations reuse
			// the same delegate.
			if (cb_isCustomViewHasTypeface_Landroid_view_View_ == null)
				cb_isCustomViewHasTypeface_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_IsCustomViewHasTypeface_Landroid_view_View_);
			return cb_isCustomViewHasTypeface_Landroid_view_View_;
		}

		/// <summary>
		/// Both references belong to the Java caller, hence DoNotTransfer for each; a Java null
		/// view reaches the managed method as null.
		/// </summary>
		static bool n_IsCustomViewHasTypeface_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_view)
		{
			global::Inflationx.Calligraphy.CalligraphyConfig __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Virtual call, so a managed override of IsCustomViewHasTypeface decides the answer
			// returned to Java.
			bool __ret = __this.IsCustomViewHasTypeface (view);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig']/method[@name='isCustomViewHasTypeface' and count(parameter)=1 and parameter[1][@type='android.view.View']]"
		[Register ("isCustomViewHasTypeface", "(Landroid/view/View;)Z", "GetIsCustomViewHasTypeface_Landroid_view_View_Handler")]
		public virtual unsafe bool IsCustomViewHasTypeface (global::Android.Views.View view)
		{
			const string __id = "isCustomViewHasTypeface.(Landroid/view/View;)Z";
		
			// One stack slot per parameter of the JNI signature, in order; the slots live only for
			// this call.
			var __args = stackalloc JniArgumentValue [1];
			// A null view is passed as IntPtr.Zero, which Java sees as null; otherwise the peer's
			// handle is passed.
			__args [0] = new JniArgumentValue (view == null ? IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			// The raw handle alone does not keep the peer alive, so this holds view reachable
			// until Java has returned and its handle cannot be released mid-call.
			GC.KeepAlive (view);
			return __rm;
		}

		/// <summary>
		/// Same role as _members on BuildConfig, for the CalligraphyConfig Java class.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("io/github/inflationx/calligraphy3/CalligraphyConfig", typeof (CalligraphyConfig));
	}
}

namespace Inflationx.Calligraphy
{
	public partial class CalligraphyConfig
	{

		// Metadata.xml XPath class reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']"
		[global::Android.Runtime.Register ("io/github/inflationx/calligraphy3/CalligraphyConfig$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::Java.Lang.Object {


			/// <summary>
			/// Handle of the nested Java class; the static _members it reads is initialized before
			/// any static member of Builder is first used.
			/// </summary>
			internal new static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Same role as ThresholdClass on BuildConfig, for the nested builder class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Used by GetObject when a builder returned from Java must be wrapped; subclasses may
			/// chain to it.
			/// </summary>
			protected Builder (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
			// Metadata.xml XPath constant reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']/field[@name='INVALID_ATTR_ID']"
			[Register ("INVALID_ATTR_ID")]
			public const int InvalidAttrId = (int) -1;

			/// <summary>
			/// The JNI name of the nested class joins outer and inner names with '$', matching the
			/// Register attribute above.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("io/github/inflationx/calligraphy3/CalligraphyConfig$Builder", typeof (Builder));

			// Metadata.xml XPath constructor reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']/constructor[@name='CalligraphyConfig.Builder' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe Builder () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				// Same early return as in the BuildConfig constructor, for a peer activated by
				// Java.
				if (Handle != IntPtr.Zero)
					return;

				// Same two-step creation as BuildConfig, through the builder's own members.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// Registers the peer before FinishCreateInstance, for the same reason as in
				// BuildConfig.
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}

			/// <summary>
			/// Cached delegate for addCustomStyle calls from Java into a managed override.
			/// </summary>
			static Delegate cb_addCustomStyle_Ljava_lang_Class_I;
#pragma warning disable 0169
			/// <summary>
			/// Its name is in the Register attribute of AddCustomStyle; the marshaler type
			/// (_JniMarshal_PPLI_L) matches the reference and int parameters and the reference
			/// result.
			/// </summary>
			static Delegate GetAddCustomStyle_Ljava_lang_Class_IHandler ()
			{
				if (cb_addCustomStyle_Ljava_lang_Class_I == null)
					cb_addCustomStyle_Ljava_lang_Class_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_L) n_AddCustomStyle_Ljava_lang_Class_I);
				return cb_addCustomStyle_Ljava_lang_Class_I;
			}

			/// <summary>
			/// The int attribute arrives by value and needs no conversion; the Class reference is
			/// borrowed from the caller.
			/// </summary>
			static IntPtr n_AddCustomStyle_Ljava_lang_Class_I (IntPtr jnienv, IntPtr native__this, IntPtr native_styleClass, int styleResourceAttribute)
			{
				global::Inflationx.Calligraphy.CalligraphyConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Class styleClass = global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (native_styleClass, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				// The builder returned by the managed method is handed back to Java as a new local
				// reference.
				return JNIEnv.ToLocalJniHandle (__this.AddCustomStyle (styleClass, styleResourceAttribute));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']/method[@name='addCustomStyle' and count(parameter)=2 and parameter[1][@type='java.lang.Class'] and parameter[2][@type='int']]"
			[Register ("addCustomStyle", "(Ljava/lang/Class;I)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;", "GetAddCustomStyle_Ljava_lang_Class_IHandler")]
			public virtual unsafe global::Inflationx.Calligraphy.CalligraphyConfig.Builder AddCustomStyle (global::Java.Lang.Class styleClass, int styleResourceAttribute)
			{
				// Key matching the Register attribute; the return type in the signature is the
				// builder class, so the call chains.
				const string __id = "addCustomStyle.(Ljava/lang/Class;I)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;";
			
				// Slot 0 holds the Class handle and slot 1 the int, in the order of
				// "(Ljava/lang/Class;I)".
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (styleClass == null ? IntPtr.Zero : ((global::Java.Lang.Object) styleClass).Handle);
				__args [1] = new JniArgumentValue (styleResourceAttribute);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// If the returned Java object already has a managed peer, GetObject returns that
				// peer, so when Java hands back this builder the call returns this same managed
				// object.
				var __r = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				// Placed after GetObject so styleClass stays reachable for the whole Java call.
				GC.KeepAlive (styleClass);
				return __r;
			}

			/// <summary>
			/// Cached delegate for addCustomViewWithSetTypeface calls from Java into a managed
			/// override.
			/// </summary>
			static Delegate cb_addCustomViewWithSetTypeface_Ljava_lang_Class_;
#pragma warning disable 0169
			static Delegate GetAddCustomViewWithSetTypeface_Ljava_lang_Class_Handler ()
			{
				if (cb_addCustomViewWithSetTypeface_Ljava_lang_Class_ == null)
					cb_addCustomViewWithSetTypeface_Ljava_lang_Class_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_AddCustomViewWithSetTypeface_Ljava_lang_Class_);
				return cb_addCustomViewWithSetTypeface_Ljava_lang_Class_;
			}

			/// <summary>
			/// Wraps the borrowed Class reference and forwards it to the virtual method, so an
			/// override handles the Java call.
			/// </summary>
			static IntPtr n_AddCustomViewWithSetTypeface_Ljava_lang_Class_ (IntPtr jnienv, IntPtr native__this, IntPtr native_clazz)
			{
				global::Inflationx.Calligraphy.CalligraphyConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Class clazz = global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (native_clazz, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.AddCustomViewWithSetTypeface (clazz));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']/method[@name='addCustomViewWithSetTypeface' and count(parameter)=1 and parameter[1][@type='java.lang.Class']]"
			[Register ("addCustomViewWithSetTypeface", "(Ljava/lang/Class;)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;", "GetAddCustomViewWithSetTypeface_Ljava_lang_Class_Handler")]
			public virtual unsafe global::Inflationx.Calligraphy.CalligraphyConfig.Builder AddCustomViewWithSetTypeface (global::Java.Lang.Class clazz)
			{
				const string __id = "addCustomViewWithSetTypeface.(Ljava/lang/Class;)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;";
			
				var __args = stackalloc JniArgumentValue [1];
				// A null clazz reaches Java as null; otherwise the peer's handle is passed.
				__args [0] = new JniArgumentValue (clazz == null ? IntPtr.Zero : ((global::Java.Lang.Object) clazz).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Wraps the returned builder, taking over the local reference as in
				// AddCustomStyle.
				var __r = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				// Keeps clazz reachable until after the Java call has returned.
				GC.KeepAlive (clazz);
				return __r;
			}

			/// <summary>
			/// Cached delegate for build calls from Java into a managed override.
			/// </summary>
			static Delegate cb_build;
#pragma warning disable 0169
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Forwards to the virtual Build, so a managed override supplies the CalligraphyConfig
			/// that Java receives.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Inflationx.Calligraphy.CalligraphyConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lio/github/inflationx/calligraphy3/CalligraphyConfig;", "GetBuildHandler")]
			public virtual unsafe global::Inflationx.Calligraphy.CalligraphyConfig Build ()
			{
				const string __id = "build.()Lio/github/inflationx/calligraphy3/CalligraphyConfig;";
			
				// No arguments, so null stands for an empty argument list.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Wraps the returned CalligraphyConfig and takes over its local reference; a Java
				// null gives null.
				return global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Cached delegate for setDefaultFontPath calls from Java into a managed override.
			/// </summary>
			static Delegate cb_setDefaultFontPath_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetSetDefaultFontPath_Ljava_lang_String_Handler ()
			{
				if (cb_setDefaultFontPath_Ljava_lang_String_ == null)
					cb_setDefaultFontPath_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetDefaultFontPath_Ljava_lang_String_);
				return cb_setDefaultFontPath_Ljava_lang_String_;
			}

			/// <summary>
			/// The Java string is copied into a .NET string with DoNotTransfer, so its reference
			/// stays with the caller.
			/// </summary>
			static IntPtr n_SetDefaultFontPath_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_defaultFontAssetPath)
			{
				global::Inflationx.Calligraphy.CalligraphyConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				string defaultFontAssetPath = JNIEnv.GetString (native_defaultFontAssetPath, JniHandleOwnership.DoNotTransfer);
				// The builder the override returns goes back to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.SetDefaultFontPath (defaultFontAssetPath));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']/method[@name='setDefaultFontPath' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setDefaultFontPath", "(Ljava/lang/String;)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;", "GetSetDefaultFontPath_Ljava_lang_String_Handler")]
			public virtual unsafe global::Inflationx.Calligraphy.CalligraphyConfig.Builder SetDefaultFontPath (string defaultFontAssetPath)
			{
				const string __id = "setDefaultFontPath.(Ljava/lang/String;)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;";
			
				// Unlike peer handles, this local reference is owned by this method and must be
				// released here.
				IntPtr native_defaultFontAssetPath = JNIEnv.NewString (defaultFontAssetPath);
				try {
					var __args = stackalloc JniArgumentValue [1];
					// The slot holds the raw string reference created above, not a peer handle, so
					// no GC.KeepAlive is needed.
					__args [0] = new JniArgumentValue (native_defaultFontAssetPath);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs even if the Java call throws; local references are a limited resource,
					// so leaking one per call could exhaust the table in a loop.
					JNIEnv.DeleteLocalRef (native_defaultFontAssetPath);
				}
			}

			/// <summary>
			/// Cached delegate for setFontAttrId calls from Java into a managed override.
			/// </summary>
			static Delegate cb_setFontAttrId_I;
#pragma warning disable 0169
			static Delegate GetSetFontAttrId_IHandler ()
			{
				if (cb_setFontAttrId_I == null)
					cb_setFontAttrId_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_SetFontAttrId_I);
				return cb_setFontAttrId_I;
			}

			/// <summary>
			/// The attribute ID arrives as a plain int and is forwarded unchanged.
			/// </summary>
			static IntPtr n_SetFontAttrId_I (IntPtr jnienv, IntPtr native__this, int fontAssetAttrId)
			{
				global::Inflationx.Calligraphy.CalligraphyConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetFontAttrId (fontAssetAttrId));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']/method[@name='setFontAttrId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setFontAttrId", "(I)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;", "GetSetFontAttrId_IHandler")]
			public virtual unsafe global::Inflationx.Calligraphy.CalligraphyConfig.Builder SetFontAttrId (int fontAssetAttrId)
			{
				const string __id = "setFontAttrId.(I)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;";
			
				var __args = stackalloc JniArgumentValue [1];
				// Passed by value; for example SetFontAttrId(InvalidAttrId) sends -1 as is. No
				// peer is involved, so no GC.KeepAlive follows.
				__args [0] = new JniArgumentValue (fontAssetAttrId);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Cached delegate for setFontMapper calls from Java into a managed override.
			/// </summary>
			static Delegate cb_setFontMapper_Lio_github_inflationx_calligraphy3_FontMapper_;
#pragma warning disable 0169
			static Delegate GetSetFontMapper_Lio_github_inflationx_calligraphy3_FontMapper_Handler ()
			{
				if (cb_setFontMapper_Lio_github_inflationx_calligraphy3_FontMapper_ == null)
					cb_setFontMapper_Lio_github_inflationx_calligraphy3_FontMapper_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetFontMapper_Lio_github_inflationx_calligraphy3_FontMapper_);
				return cb_setFontMapper_Lio_github_inflationx_calligraphy3_FontMapper_;
			}

			/// <summary>
			/// The mapper reference is wrapped as the IFontMapper interface with DoNotTransfer,
			/// since it belongs to the Java caller.
			/// </summary>
			static IntPtr n_SetFontMapper_Lio_github_inflationx_calligraphy3_FontMapper_ (IntPtr jnienv, IntPtr native__this, IntPtr native_fontMapper)
			{
				global::Inflationx.Calligraphy.CalligraphyConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				global::Inflationx.Calligraphy.IFontMapper fontMapper = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.IFontMapper> (native_fontMapper, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetFontMapper (fontMapper));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyConfig.Builder']/method[@name='setFontMapper' and count(parameter)=1 and parameter[1][@type='io.github.inflationx.calligraphy3.FontMapper']]"
			[Register ("setFontMapper", "(Lio/github/inflationx/calligraphy3/FontMapper;)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;", "GetSetFontMapper_Lio_github_inflationx_calligraphy3_FontMapper_Handler")]
			public virtual unsafe global::Inflationx.Calligraphy.CalligraphyConfig.Builder SetFontMapper (global::Inflationx.Calligraphy.IFontMapper fontMapper)
			{
				const string __id = "setFontMapper.(Lio/github/inflationx/calligraphy3/FontMapper;)Lio/github/inflationx/calligraphy3/CalligraphyConfig$Builder;";
			
				var __args = stackalloc JniArgumentValue [1];
				// The cast is needed because IFontMapper is an interface; an implementation not
				// derived from Java.Lang.Object makes this cast throw InvalidCastException.
				__args [0] = new JniArgumentValue (fontMapper == null ? IntPtr.Zero : ((global::Java.Lang.Object) fontMapper).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				var __r = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyConfig.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				// Keeps the mapper's peer reachable until the Java call and the wrapping of its
				// result are done.
				GC.KeepAlive (fontMapper);
				return __r;
			}

		}
	}
}

namespace Inflationx.Calligraphy
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyInterceptor']"
	[global::Android.Runtime.Register ("io/github/inflationx/calligraphy3/CalligraphyInterceptor", DoNotGenerateAcw=true)]
	public class CalligraphyInterceptor : global::Java.Lang.Object, global::Inflationx.ViewPump.IInterceptor {
		/// <summary>
		/// Handle of the CalligraphyInterceptor Java class, read from the cached members.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps an existing interceptor reference, for example one returned
		/// from Java.
		/// </summary>
		protected CalligraphyInterceptor (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Same role as _members on the other classes, for the interceptor Java class.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("io/github/inflationx/calligraphy3/CalligraphyInterceptor", typeof (CalligraphyInterceptor));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyInterceptor']/constructor[@name='CalligraphyInterceptor' and count(parameter)=1 and parameter[1][@type='io.github.inflationx.calligraphy3.CalligraphyConfig']]"
		[Register (".ctor", "(Lio/github/inflationx/calligraphy3/CalligraphyConfig;)V", "")]
		public unsafe CalligraphyInterceptor (global::Inflationx.Calligraphy.CalligraphyConfig calligraphyConfig) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the other constructors, for a peer activated by Java.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [1];
			// A null config reaches the Java constructor as null.
			__args [0] = new JniArgumentValue (calligraphyConfig == null ? IntPtr.Zero : ((global::Java.Lang.Object) calligraphyConfig).Handle);
			// The signature selects the one-argument Java constructor; both creation steps receive
			// the same __args because either one may be the step that runs it.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lio/github/inflationx/calligraphy3/CalligraphyConfig;)V", GetType (), __args);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Follows SetHandle, so callbacks during the Java constructor find this peer.
			_members.InstanceMethods.FinishCreateInstance ("(Lio/github/inflationx/calligraphy3/CalligraphyConfig;)V", this, __args);
			// Placed after FinishCreateInstance, the last step that uses the config handle held in
			// __args.
			GC.KeepAlive (calligraphyConfig);
		}

		/// <summary>
		/// Cached delegate for intercept calls from Java into a managed override.
		/// </summary>
		static Delegate cb_intercept_Lio_github_inflationx_viewpump_Interceptor_Chain_;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute of Intercept, so the runtime can find it for a managed
		/// subclass.
		/// </summary>
		static Delegate GetIntercept_Lio_github_inflationx_viewpump_Interceptor_Chain_Handler ()
		{
			if (cb_intercept_Lio_github_inflationx_viewpump_Interceptor_Chain_ == null)
				cb_intercept_Lio_github_inflationx_viewpump_Interceptor_Chain_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Intercept_Lio_github_inflationx_viewpump_Interceptor_Chain_);
			return cb_intercept_Lio_github_inflationx_viewpump_Interceptor_Chain_;
		}

		/// <summary>
		/// Java calls this with a borrowed chain reference, which is wrapped as the
		/// IInterceptorChain interface.
		/// </summary>
		static IntPtr n_Intercept_Lio_github_inflationx_viewpump_Interceptor_Chain_ (IntPtr jnienv, IntPtr native__this, IntPtr native_chain)
		{
			global::Inflationx.Calligraphy.CalligraphyInterceptor __this = global::Java.Lang.Object.GetObject<global::Inflationx.Calligraphy.CalligraphyInterceptor> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Inflationx.ViewPump.IInterceptorChain chain = global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.IInterceptorChain> (native_chain, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The InflateResult from the managed method goes back to Java as a new local
			// reference.
			return JNIEnv.ToLocalJniHandle (__this.Intercept (chain));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='io.github.inflationx.calligraphy3']/class[@name='CalligraphyInterceptor']/method[@name='intercept' and count(parameter)=1 and parameter[1][@type='io.github.inflationx.viewpump.Interceptor.Chain']]"
		[Register ("intercept", "(Lio/github/inflationx/viewpump/Interceptor$Chain;)Lio/github/inflationx/viewpump/InflateResult;", "GetIntercept_Lio_github_inflationx_viewpump_Interceptor_Chain_Handler")]
		public virtual unsafe global::Inflationx.ViewPump.InflateResult Intercept (global::Inflationx.ViewPump.IInterceptorChain chain)
		{
			// Key matching the Register attribute; '$' marks Chain as nested in the viewpump
			// Interceptor interface.
			const string __id = "intercept.(Lio/github/inflationx/viewpump/Interceptor$Chain;)Lio/github/inflationx/viewpump/InflateResult;";
		
			var __args = stackalloc JniArgumentValue [1];
			// A null chain reaches Java as null; otherwise the peer's handle is passed.
			__args [0] = new JniArgumentValue (chain == null ? IntPtr.Zero : ((global::Java.Lang.Object) chain).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// Wraps the returned InflateResult and takes over its local reference; a Java null
			// gives null.
			var __r = global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateResult> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Keeps chain reachable until after the Java call and the wrapping of its result.
			GC.KeepAlive (chain);
			return __r;
		}

	}
}
