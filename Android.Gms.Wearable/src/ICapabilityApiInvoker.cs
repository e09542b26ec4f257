/*
 * Lets managed code call a Java object that implements the Wearable CapabilityApi interface, and
 * lets Java call back into a managed implementation of the same interface. Each Java method is
 * served by three members: a public method that looks up and caches a JNI method ID, packs its
 * arguments into a stack JValue array and calls into Java; a static n_ method that turns Java
 * arguments into managed peers and calls the ICapabilityApi method; and a static getter that
 * lazily wraps that n_ method in a delegate. The constructor checks the handle and keeps a global
 * reference to the object's runtime class, which the method lookups use and Dispose releases.
 * Every public method returns the Java result as a PendingResult.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Wearable {
	/// <summary>
	/// Binds this class to the Java type name so the runtime can match Java instances of that
	/// interface to this class; DoNotGenerateAcw stops a Java-side callable wrapper from being
	/// produced for it.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/gms/wearable/CapabilityApi", DoNotGenerateAcw=true)]
	internal class ICapabilityApiInvoker : Java.Lang.Object, global::Android.Gms.Wearable.ICapabilityApi {
		/// <summary>
		/// Static class handle taken from _members, so Validate can check a handle before any
		/// instance and its own class_ref exist.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// All instances share the single static _members table for this Java type.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Uses the per-instance class_ref, which is the concrete runtime class of the wrapped Java
		/// object, not only the interface type named in _members.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Reports the managed type recorded in _members, which is ICapabilityApiInvoker itself.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global JNI reference owned by this instance: set once in the constructor, used for every
		/// GetMethodID lookup, and deleted in Dispose; it is IntPtr.Zero before construction
		/// completes and after disposal.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed peer for a Java handle as ICapabilityApi; transfer tells the runtime
		/// whether it now owns the handle and must release it.
		/// </summary>
		public static ICapabilityApi GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the base constructor call, so a handle of the wrong Java type is rejected
		/// before the base class takes ownership of it. The error message names the actual Java
		/// class of the handle and the expected interface, for example when a handle to some
		/// unrelated Java object is passed in.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			// IsInstanceOf also accepts subclasses and implementers, so any Java class that
			// implements the interface passes.
			if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.google.android.gms.wearable.CapabilityApi"));
			return handle;
		}

		/// <summary>
		/// Releases the class reference before the base class gives up the object handle.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			// The guard plus the reset below make a second Dispose call skip DeleteGlobalRef
			// instead of deleting the same reference twice.
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			// Called last so the base class still holds a valid handle while this level cleans up.
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate runs first as part of the base(...) argument; if it throws, no peer is created
		/// and ownership of the handle is not taken.
		/// </summary>
		public ICapabilityApiInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass yields a local reference, valid only until the current native frame
			// returns, so it cannot be kept in a field as is.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			// Promotes the class to a global reference so it stays valid across later calls and
			// threads until Dispose.
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			// The local reference is no longer needed once the global one exists; freeing it keeps
			// the local reference table from filling.
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Shared delegate for Java-to-managed calls of addCapabilityListener; static so every
		/// instance reuses one delegate once it is built.
		/// </summary>
		static Delegate cb_addCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate on the first request and returns the cached one afterwards; the cast
		/// picks the delegate type whose signature matches the n_ method below.
		/// </summary>
		static Delegate GetAddCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_Handler ()
		{
			if (cb_addCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ == null)
				cb_addCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_AddCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_);
			return cb_addCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_;
		}

		/// <summary>
		/// Entry point when Java calls addCapabilityListener on a managed implementation. All
		/// incoming handles are borrowed from the Java caller, hence DoNotTransfer: the managed
		/// peers do not take ownership and will not delete those references.
		/// </summary>
		static IntPtr n_AddCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_listener, IntPtr native_capability)
		{
			// The null-forgiving operator reflects that native__this always refers to the object
			// Java is calling on; the other peers may come back null when Java passed null.
			global::Android.Gms.Wearable.ICapabilityApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Common.Apis.GoogleApiClient? client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Wearable.ICapabilityApiCapabilityListener? listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApiCapabilityListener> (native_listener, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Copies the Java string into a managed string; the Java reference stays owned by the
			// caller.
			string? capability = JNIEnv.GetString (native_capability, JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Common.Apis.PendingResult __result = __this.AddCapabilityListener (client, listener, capability);
			// Hands the result back to Java as a fresh local reference, which Java then owns for
			// the rest of its frame.
			return JNIEnv.ToLocalJniHandle (__result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance cache of the JNI method ID; it stays IntPtr.Zero until the first call, then
		/// the lookup is skipped.
		/// </summary>
		IntPtr id_addCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_;
		/// <summary>
		/// Calls the Java addCapabilityListener with the client, the listener and the capability
		/// name. The steps follow a fixed order: resolve the method ID, create the Java string,
		/// fill the argument array, call, wrap the result, then free the string.
		/// </summary>
		public unsafe global::Android.Gms.Common.Apis.PendingResult AddCapabilityListener (global::Android.Gms.Common.Apis.GoogleApiClient client, global::Android.Gms.Wearable.ICapabilityApiCapabilityListener listener, string capability)
		{
			// The lookup uses class_ref, so it resolves against the object's actual class; the
			// descriptor must match the Java signature exactly, or GetMethodID fails.
			if (id_addCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ == IntPtr.Zero)
				id_addCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "addCapabilityListener", "(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/CapabilityApi$CapabilityListener;Ljava/lang/String;)Lcom/google/android/gms/common/api/PendingResult;");
			// Creates a Java string as a local reference; it has to outlive the call below and is
			// deleted only after it.
			IntPtr native_capability = JNIEnv.NewString (capability);
			// Three slots, one per parameter in the descriptor (client, listener, capability), in
			// the same order; the buffer is freed when the method returns.
			JValue* __args = stackalloc JValue [3];
			// A null managed argument is sent as IntPtr.Zero, which Java receives as null;
			// otherwise the peer's existing handle is passed without transferring ownership.
			__args [0] = new JValue (client == null ? IntPtr.Zero : ((global::Java.Lang.Object) client).Handle);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			__args [2] = new JValue (native_capability);
			// TransferLocalRef gives the wrapper ownership of the local reference Java returned,
			// so no separate delete is needed for it.
			global::Android.Gms.Common.Apis.PendingResult __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_addCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			// Frees the string reference made above; skipping this would leak a local reference on
			// every call.
			JNIEnv.DeleteLocalRef (native_capability);
			return __ret;
		}

		/// <summary>
		/// Shared delegate for Java-to-managed calls of addListener, created lazily and reused by
		/// all instances.
		/// </summary>
		static Delegate cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate once, casting the n_ method to the matching delegate type, and
		/// returns the cached copy on later calls.
		/// </summary>
		static Delegate GetAddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_IHandler ()
		{
			if (cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I == null)
				cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLI_L) n_AddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I);
			return cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I;
		}

		/// <summary>
		/// Java-to-managed entry for addListener; the int filterType arrives as a plain value, and
		/// the object handles are borrowed (DoNotTransfer).
		/// </summary>
		static IntPtr n_AddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_listener, IntPtr native_uri, int filterType)
		{
			global::Android.Gms.Wearable.ICapabilityApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Common.Apis.GoogleApiClient? client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Wearable.ICapabilityApiCapabilityListener? listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApiCapabilityListener> (native_listener, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The Uri argument is wrapped as a managed Android.Net.Uri peer; null in Java becomes
			// null here.
			global::Android.Net.Uri? uri = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_uri, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Common.Apis.PendingResult __result = __this.AddListener (client, listener, uri, filterType);
			// Returns the PendingResult to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID cache for addListener, filled on first use.
		/// </summary>
		IntPtr id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I;
		/// <summary>
		/// Calls the Java addListener with a client, a listener, a Uri and an int filter. No Java
		/// string is created here, so there is no local reference to clean up afterwards.
		/// </summary>
		public unsafe global::Android.Gms.Common.Apis.PendingResult AddListener (global::Android.Gms.Common.Apis.GoogleApiClient client, global::Android.Gms.Wearable.ICapabilityApiCapabilityListener listener, global::Android.Net.Uri uri, int filterType)
		{
			// The descriptor lists four parameters, the last one I (int), which must line up with
			// the four JValue slots filled below.
			if (id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I == IntPtr.Zero)
				id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I = JNIEnv.GetMethodID (class_ref, "addListener", "(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/CapabilityApi$CapabilityListener;Landroid/net/Uri;I)Lcom/google/android/gms/common/api/PendingResult;");
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (client == null ? IntPtr.Zero : ((global::Java.Lang.Object) client).Handle);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			// A null Uri is passed to Java as null; a non-null one lends its existing handle for
			// the call.
			__args [2] = new JValue (uri == null ? IntPtr.Zero : ((global::Java.Lang.Object) uri).Handle);
			__args [3] = new JValue (filterType);
			// The returned local reference is handed to the PendingResult wrapper with
			// TransferLocalRef.
			global::Android.Gms.Common.Apis.PendingResult __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Landroid_net_Uri_I, __args), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

		/// <summary>
		/// Shared delegate for Java calls of addLocalCapability, created on demand.
		/// </summary>
		static Delegate cb_addLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates and caches the delegate around the n_ method below.
		/// </summary>
		static Delegate GetAddLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Handler ()
		{
			if (cb_addLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ == null)
				cb_addLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_AddLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_);
			return cb_addLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed entry for addLocalCapability: borrows the client and capability
		/// references, converts the string, and forwards to the managed implementation.
		/// </summary>
		static IntPtr n_AddLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_capability)
		{
			global::Android.Gms.Wearable.ICapabilityApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Common.Apis.GoogleApiClient? client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string? capability = JNIEnv.GetString (native_capability, JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Common.Apis.PendingResult __result = __this.AddLocalCapability (client, capability);
			// Returns the result to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for addLocalCapability; starts as IntPtr.Zero and is set on the first
		/// call.
		/// </summary>
		IntPtr id_addLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_;
		/// <summary>
		/// Calls the Java addLocalCapability with a client and a capability name, following the
		/// same create-string, call, delete-string order as the other string-taking methods.
		/// </summary>
		public unsafe global::Android.Gms.Common.Apis.PendingResult AddLocalCapability (global::Android.Gms.Common.Apis.GoogleApiClient client, string capability)
		{
			if (id_addLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ == IntPtr.Zero)
				id_addLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "addLocalCapability", "(Lcom/google/android/gms/common/api/GoogleApiClient;Ljava/lang/String;)Lcom/google/android/gms/common/api/PendingResult;");
			// Local reference to a Java copy of capability; it must stay alive until
			// CallObjectMethod returns.
			IntPtr native_capability = JNIEnv.NewString (capability);
			// Two slots for the two parameters in the descriptor: client, then capability.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (client == null ? IntPtr.Zero : ((global::Java.Lang.Object) client).Handle);
			__args [1] = new JValue (native_capability);
			// The PendingResult wrapper takes ownership of the returned local reference.
			global::Android.Gms.Common.Apis.PendingResult __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_addLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			// Frees the temporary Java string after the call.
			JNIEnv.DeleteLocalRef (native_capability);
			return __ret;
		}

		/// <summary>
		/// Shared delegate for Java calls of getAllCapabilities.
		/// </summary>
		static Delegate cb_getAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate on first request and then keeps returning the cached one.
		/// </summary>
		static Delegate GetGetAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_IHandler ()
		{
			if (cb_getAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I == null)
				cb_getAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_L) n_GetAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I);
			return cb_getAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I;
		}

		/// <summary>
		/// Java-to-managed entry for getAllCapabilities; nodeFilter is a plain int and needs no
		/// conversion.
		/// </summary>
		static IntPtr n_GetAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I (IntPtr jnienv, IntPtr native__this, IntPtr native_client, int nodeFilter)
		{
			global::Android.Gms.Wearable.ICapabilityApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Common.Apis.GoogleApiClient? client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Common.Apis.PendingResult __result = __this.GetAllCapabilities (client, nodeFilter);
			// The managed result goes back to Java as a fresh local reference.
			return JNIEnv.ToLocalJniHandle (__result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for getAllCapabilities, resolved once per instance.
		/// </summary>
		IntPtr id_getAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I;
		/// <summary>
		/// Calls the Java getAllCapabilities with a client and an int filter; only primitive and
		/// borrowed handles are passed, so nothing needs freeing afterwards.
		/// </summary>
		public unsafe global::Android.Gms.Common.Apis.PendingResult GetAllCapabilities (global::Android.Gms.Common.Apis.GoogleApiClient client, int nodeFilter)
		{
			if (id_getAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I == IntPtr.Zero)
				id_getAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I = JNIEnv.GetMethodID (class_ref, "getAllCapabilities", "(Lcom/google/android/gms/common/api/GoogleApiClient;I)Lcom/google/android/gms/common/api/PendingResult;");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (client == null ? IntPtr.Zero : ((global::Java.Lang.Object) client).Handle);
			__args [1] = new JValue (nodeFilter);
			// Wraps the returned reference, taking ownership of it.
			global::Android.Gms.Common.Apis.PendingResult __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_getAllCapabilities_Lcom_google_android_gms_common_api_GoogleApiClient_I, __args), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

		/// <summary>
		/// Shared delegate for Java calls of getCapability.
		/// </summary>
		static Delegate cb_getCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I;
#pragma warning disable 0169
		/// <summary>
		/// Returns the cached delegate, building it the first time.
		/// </summary>
		static Delegate GetGetCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_IHandler ()
		{
			if (cb_getCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I == null)
				cb_getCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLI_L) n_GetCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I);
			return cb_getCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I;
		}

		/// <summary>
		/// Java-to-managed entry for getCapability: the client and the string are borrowed,
		/// nodeFilter comes by value.
		/// </summary>
		static IntPtr n_GetCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_capability, int nodeFilter)
		{
			global::Android.Gms.Wearable.ICapabilityApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Common.Apis.GoogleApiClient? client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string? capability = JNIEnv.GetString (native_capability, JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Common.Apis.PendingResult __result = __this.GetCapability (client, capability, nodeFilter);
			// Result handed back to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for getCapability.
		/// </summary>
		IntPtr id_getCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I;
		/// <summary>
		/// Calls the Java getCapability with a client, a capability name and an int filter; the
		/// Java string made for the name is deleted after the call.
		/// </summary>
		public unsafe global::Android.Gms.Common.Apis.PendingResult GetCapability (global::Android.Gms.Common.Apis.GoogleApiClient client, string capability, int nodeFilter)
		{
			if (id_getCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I == IntPtr.Zero)
				id_getCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I = JNIEnv.GetMethodID (class_ref, "getCapability", "(Lcom/google/android/gms/common/api/GoogleApiClient;Ljava/lang/String;I)Lcom/google/android/gms/common/api/PendingResult;");
			// Temporary Java string for the capability; it lives until the delete after the call.
			IntPtr native_capability = JNIEnv.NewString (capability);
			// Three slots in descriptor order: client (object), capability (String), nodeFilter
			// (I).
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (client == null ? IntPtr.Zero : ((global::Java.Lang.Object) client).Handle);
			__args [1] = new JValue (native_capability);
			__args [2] = new JValue (nodeFilter);
			// Ownership of the returned local reference passes to the PendingResult wrapper.
			global::Android.Gms.Common.Apis.PendingResult __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_getCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_I, __args), JniHandleOwnership.TransferLocalRef);
			// Deletes the temporary string now that Java has returned.
			JNIEnv.DeleteLocalRef (native_capability);
			return __ret;
		}

		/// <summary>
		/// Shared delegate for Java calls of removeCapabilityListener.
		/// </summary>
		static Delegate cb_removeCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate once and reuses it.
		/// </summary>
		static Delegate GetRemoveCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_Handler ()
		{
			if (cb_removeCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ == null)
				cb_removeCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_RemoveCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_);
			return cb_removeCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed entry for removeCapabilityListener; all three object arguments are
		/// borrowed from the Java caller.
		/// </summary>
		static IntPtr n_RemoveCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_listener, IntPtr native_capability)
		{
			global::Android.Gms.Wearable.ICapabilityApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Common.Apis.GoogleApiClient? client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Wearable.ICapabilityApiCapabilityListener? listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApiCapabilityListener> (native_listener, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string? capability = JNIEnv.GetString (native_capability, JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Common.Apis.PendingResult __result = __this.RemoveCapabilityListener (client, listener, capability);
			// Returns the result to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for removeCapabilityListener.
		/// </summary>
		IntPtr id_removeCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_;
		/// <summary>
		/// Calls the Java removeCapabilityListener with a client, a listener and a capability name;
		/// structured the same way as AddCapabilityListener, including the string cleanup after the
		/// call.
		/// </summary>
		public unsafe global::Android.Gms.Common.Apis.PendingResult RemoveCapabilityListener (global::Android.Gms.Common.Apis.GoogleApiClient client, global::Android.Gms.Wearable.ICapabilityApiCapabilityListener listener, string capability)
		{
			if (id_removeCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ == IntPtr.Zero)
				id_removeCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "removeCapabilityListener", "(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/CapabilityApi$CapabilityListener;Ljava/lang/String;)Lcom/google/android/gms/common/api/PendingResult;");
			// Temporary Java string for the capability, freed after the call.
			IntPtr native_capability = JNIEnv.NewString (capability);
			// Three slots matching client, listener and capability in the descriptor.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (client == null ? IntPtr.Zero : ((global::Java.Lang.Object) client).Handle);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			__args [2] = new JValue (native_capability);
			// The wrapper takes ownership of the returned reference.
			global::Android.Gms.Common.Apis.PendingResult __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_removeCapabilityListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			// Frees the temporary string reference.
			JNIEnv.DeleteLocalRef (native_capability);
			return __ret;
		}

		/// <summary>
		/// Shared delegate for Java calls of removeListener.
		/// </summary>
		static Delegate cb_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates and then reuses the delegate.
		/// </summary>
		static Delegate GetRemoveListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_Handler ()
		{
			if (cb_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_ == null)
				cb_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_RemoveListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_);
			return cb_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_;
		}

		/// <summary>
		/// Java-to-managed entry for removeListener; takes only the client and listener handles,
		/// both borrowed.
		/// </summary>
		static IntPtr n_RemoveListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_listener)
		{
			global::Android.Gms.Wearable.ICapabilityApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Common.Apis.GoogleApiClient? client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Wearable.ICapabilityApiCapabilityListener? listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApiCapabilityListener> (native_listener, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Common.Apis.PendingResult __result = __this.RemoveListener (client, listener);
			// Returns the result to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for removeListener.
		/// </summary>
		IntPtr id_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_;
		/// <summary>
		/// Calls the Java removeListener with a client and a listener; no strings are created, so
		/// there is nothing to delete afterwards.
		/// </summary>
		public unsafe global::Android.Gms.Common.Apis.PendingResult RemoveListener (global::Android.Gms.Common.Apis.GoogleApiClient client, global::Android.Gms.Wearable.ICapabilityApiCapabilityListener listener)
		{
			if (id_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_ == IntPtr.Zero)
				id_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_ = JNIEnv.GetMethodID (class_ref, "removeListener", "(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/CapabilityApi$CapabilityListener;)Lcom/google/android/gms/common/api/PendingResult;");
			// Two slots: the client handle, then the listener handle.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (client == null ? IntPtr.Zero : ((global::Java.Lang.Object) client).Handle);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			// Wraps the returned reference with TransferLocalRef.
			global::Android.Gms.Common.Apis.PendingResult __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_CapabilityApi_CapabilityListener_, __args), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

		/// <summary>
		/// Shared delegate for Java calls of removeLocalCapability.
		/// </summary>
		static Delegate cb_removeLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate on first use and then returns the cached instance.
		/// </summary>
		static Delegate GetRemoveLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Handler ()
		{
			if (cb_removeLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ == null)
				cb_removeLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_RemoveLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_);
			return cb_removeLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed entry for removeLocalCapability; the client and string are borrowed and
		/// converted before the managed call.
		/// </summary>
		static IntPtr n_RemoveLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_capability)
		{
			global::Android.Gms.Wearable.ICapabilityApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.ICapabilityApi> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Common.Apis.GoogleApiClient? client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string? capability = JNIEnv.GetString (native_capability, JniHandleOwnership.DoNotTransfer);
			global::Android.Gms.Common.Apis.PendingResult __result = __this.RemoveLocalCapability (client, capability);
			// Result returned to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for removeLocalCapability.
		/// </summary>
		IntPtr id_removeLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_;
		/// <summary>
		/// Calls the Java removeLocalCapability with a client and a capability name, deleting the
		/// temporary Java string once the call returns.
		/// </summary>
		public unsafe global::Android.Gms.Common.Apis.PendingResult RemoveLocalCapability (global::Android.Gms.Common.Apis.GoogleApiClient client, string capability)
		{
			if (id_removeLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ == IntPtr.Zero)
				id_removeLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "removeLocalCapability", "(Lcom/google/android/gms/common/api/GoogleApiClient;Ljava/lang/String;)Lcom/google/android/gms/common/api/PendingResult;");
			// Java copy of capability held as a local reference for the duration of the call.
			IntPtr native_capability = JNIEnv.NewString (capability);
			// Two slots: client, then the capability string.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (client == null ? IntPtr.Zero : ((global::Java.Lang.Object) client).Handle);
			__args [1] = new JValue (native_capability);
			// PendingResult wrapper takes ownership of the returned reference.
			global::Android.Gms.Common.Apis.PendingResult __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_removeLocalCapability_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			// Frees the temporary string reference.
			JNIEnv.DeleteLocalRef (native_capability);
			return __ret;
		}

		/// <summary>
		/// Static table pairing the Java interface name with this managed type; java_class_ref,
		/// JniPeerMembers and ThresholdType all read from it, so it must name the same Java type
		/// used in the Register attribute and in the Validate message.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/wearable/CapabilityApi", typeof (ICapabilityApiInvoker));
	}

}
