/*
 * Wraps a Java object that implements the wearable MessageApi interface so managed code can call
 * its addListener, removeListener and sendMessage methods through JNI. It also provides static
 * callbacks that let Java call managed implementations of the same members. Outgoing calls look up
 * a method ID lazily against class_ref, the object's runtime Java class. They pack the arguments
 * into a stack-allocated JValue array and wrap the returned object, taking over its local
 * reference. Incoming calls go through one cached delegate per member: it wraps the native handles
 * without taking ownership, invokes the managed member and returns a new local reference. Every
 * method ID lookup uses class_ref, so it must hold a live reference from the constructor until
 * Dispose.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace Android.Gms.Wearable {

	/// <summary>
	/// Maps this invoker to the Java MessageApi interface name; DoNotGenerateAcw means no Java-side
	/// wrapper class is produced for this type.
	/// </summary>
	[Register ("com/google/android/gms/wearable/MessageApi", DoNotGenerateAcw = true)]
	internal class IMessageApiInvoker : global::Java.Lang.Object, global::Android.Gms.Wearable.IMessageApi {
		/// <summary>
		/// Validate runs as the base constructor argument, so a handle of the wrong Java type
		/// throws InvalidCastException before the base object takes it over. The object's class is
		/// then fetched as a local reference and promoted to a global reference so it stays valid
		/// across later JNI calls. The local reference is freed at once.
		/// </summary>
		public IMessageApiInvoker(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(Validate(handle), transfer)
		{
			IntPtr local_handle = JNIEnv.GetObjectClass(((global::Java.Lang.Object)this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef(local_handle);
			JNIEnv.DeleteLocalRef(local_handle);
		}
		/// <summary>
		/// Class reference of the Java interface itself, read from _members; Validate needs it
		/// because Validate is static and runs before any instance field is set.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}
		/// <summary>
		/// Global reference to the wrapped object's runtime class, which can be a concrete class
		/// rather than the interface; every method ID below is looked up on it. It is IntPtr.Zero
		/// after Dispose.
		/// </summary>
		IntPtr class_ref;
		/// <summary>
		/// Together with ThresholdType, tells the base class which Java class and managed type this
		/// peer answers for; because it returns class_ref, it yields zero once Dispose has run.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get {
				return this.class_ref;
			}
		}
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}
		/// <summary>
		/// Delegates to Java.Lang.Object.GetObject with the caller's ownership mode, so the caller
		/// decides whether the handle's reference is taken over.
		/// </summary>
		public static global::Android.Gms.Wearable.IMessageApi GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageApi> (handle, transfer);
		}
		/// <summary>
		/// Throws when the handle is not an instance of the interface class, putting the actual
		/// Java class name in the message; otherwise returns the handle unchanged so it can feed
		/// the base constructor.
		/// </summary>
		static IntPtr Validate(IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf(handle, java_class_ref)) {
				throw new InvalidCastException(String.Format("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance(handle), "com.google.android.gms.wearable.MessageApi"));
			}
			return handle;
		}
		/// <summary>
		/// Deletes the class global reference at most once, because the field is zeroed afterwards
		/// and a second Dispose skips the delete. The base dispose runs last.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef(this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose(disposing);
		}
		/// <summary>
		/// Shared member table keyed by the Java interface name; java_class_ref, JniPeerMembers and
		/// ThresholdType all read from this one instance.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/wearable/MessageApi", typeof (IMessageApiInvoker));

/// <summary>
/// Delegate for Java-to-managed addListener calls with two arguments; it stays null until first
/// requested and is then reused for every later request.
/// </summary>
static Delegate cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_;
#pragma warning disable 0169
/// <summary>
/// Builds the callback delegate on the first call only. The cast to _JniMarshal_PPLL_L must match
/// n_AddListener's four IntPtr parameters and IntPtr result, or the compile fails.
/// </summary>
static Delegate GetAddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Handler ()
{
	if (cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ == null)
		cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_AddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_);
	return cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_;
}

/// <summary>
/// Runs when Java calls addListener on a managed implementation. The this, client and listener
/// handles belong to the Java caller, so they are wrapped with DoNotTransfer. The PendingResult is
/// returned to Java as a new local reference.
/// </summary>
static IntPtr n_AddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_listener)
{
	global::Android.Gms.Wearable.IMessageApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageApi> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Common.Apis.GoogleApiClient client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Wearable.IMessageApiMessageListener listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageApiMessageListener> (native_listener, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Common.Apis.PendingResult __ret = __this.AddListener (client, listener);
	return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
}

#pragma warning restore 0169

/// <summary>
/// Per-instance method ID cache for the two-argument addListener; IntPtr.Zero means it has not been
/// looked up yet.
/// </summary>
IntPtr id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_;
		/// <summary>
		/// <para>Adds a listener to receive messages.</para>
		/// </summary>
		/// <java-name>
		/// addListener
		/// </java-name>
		public unsafe global::Android.Gms.Common.Apis.PendingResult AddListener (global::Android.Gms.Common.Apis.GoogleApiClient client, global::Android.Gms.Wearable.IMessageApiMessageListener listener)
		{
			// The lookup happens on the first call only, by name and exact JNI signature; the
			// signature string must match the Java method's parameter and return types.
			if (id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ == IntPtr.Zero)
				id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ = JNIEnv.GetMethodID (class_ref, "addListener", "(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/MessageApi$MessageListener;)Lcom/google/android/gms/common/api/PendingResult;");
			// Arguments sit in a stack buffer in Java parameter order, with client at index 0 and
			// listener at index 1; the count of 2 must match the signature.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (client);
			__args [1] = new JValue (listener);
			// TransferLocalRef hands the local reference returned by the Java call to the new
			// wrapper, so this method does not delete it itself.
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_, __args), JniHandleOwnership.TransferLocalRef);
		}

/// <summary>
/// Callback delegate for the four-argument addListener overload; it is cached separately because
/// that overload has a different signature.
/// </summary>
static Delegate cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I;
#pragma warning disable 0169
/// <summary>
/// The cast to _JniMarshal_PPLLLI_L must match n_AddListener's five IntPtr parameters, trailing int
/// and IntPtr result.
/// </summary>
static Delegate GetAddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_IHandler ()
{
	if (cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I == null)
		cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLI_L) n_AddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I);
	return cb_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I;
}

/// <summary>
/// Java-to-managed entry point for the overload that adds a Uri and an int filterType. The Uri
/// handle is wrapped without taking ownership like the others, and filterType arrives by value and
/// is forwarded unchanged.
/// </summary>
static IntPtr n_AddListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_listener, IntPtr native_uri, int filterType)
{
	global::Android.Gms.Wearable.IMessageApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageApi> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Common.Apis.GoogleApiClient client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Wearable.IMessageApiMessageListener listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageApiMessageListener> (native_listener, JniHandleOwnership.DoNotTransfer);
	global::Android.Net.Uri uri = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_uri, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Common.Apis.PendingResult __ret = __this.AddListener (client, listener, uri, filterType);
	return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
}

#pragma warning restore 0169

/// <summary>
/// Separate method ID cache for this overload: the JNI signature differs, so the ID differs from
/// the two-argument one.
/// </summary>
IntPtr id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I;
		public unsafe global::Android.Gms.Common.Apis.PendingResult AddListener (global::Android.Gms.Common.Apis.GoogleApiClient client, global::Android.Gms.Wearable.IMessageApiMessageListener listener, global::Android.Net.Uri uri, int filterType)
		{
			if (id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I == IntPtr.Zero)
				id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I = JNIEnv.GetMethodID (class_ref, "addListener", "(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/MessageApi$MessageListener;Landroid/net/Uri;I)Lcom/google/android/gms/common/api/PendingResult;");
			// Four slots in Java parameter order. Client, listener and uri are passed as object
			// handles and filterType as a primitive int JValue.
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (client);
			__args [1] = new JValue (listener);
			__args [2] = new JValue (uri);
			__args [3] = new JValue (filterType);
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_addListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Landroid_net_Uri_I, __args), JniHandleOwnership.TransferLocalRef);
		}

/// <summary>
/// Callback delegate for Java-to-managed removeListener calls, created on the first request and
/// reused afterwards.
/// </summary>
static Delegate cb_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_;
#pragma warning disable 0169
static Delegate GetRemoveListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_Handler ()
{
	if (cb_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ == null)
		cb_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_RemoveListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_);
	return cb_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_;
}

/// <summary>
/// Mirrors n_AddListener. It wraps the borrowed handles, calls the managed RemoveListener and
/// returns its PendingResult as a new local reference.
/// </summary>
static IntPtr n_RemoveListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_listener)
{
	global::Android.Gms.Wearable.IMessageApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageApi> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Common.Apis.GoogleApiClient client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Wearable.IMessageApiMessageListener listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageApiMessageListener> (native_listener, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Common.Apis.PendingResult __ret = __this.RemoveListener (client, listener);
	return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
}

#pragma warning restore 0169

/// <summary>
/// Per-instance method ID cache for removeListener; IntPtr.Zero until the first call.
/// </summary>
IntPtr id_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_;
		public unsafe global::Android.Gms.Common.Apis.PendingResult RemoveListener (global::Android.Gms.Common.Apis.GoogleApiClient client, global::Android.Gms.Wearable.IMessageApiMessageListener listener)
		{
			if (id_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ == IntPtr.Zero)
				id_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_ = JNIEnv.GetMethodID (class_ref, "removeListener", "(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/MessageApi$MessageListener;)Lcom/google/android/gms/common/api/PendingResult;");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (client);
			__args [1] = new JValue (listener);
			// The returned local reference is taken over by the PendingResult wrapper through
			// TransferLocalRef.
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_removeListener_Lcom_google_android_gms_common_api_GoogleApiClient_Lcom_google_android_gms_wearable_MessageApi_MessageListener_, __args), JniHandleOwnership.TransferLocalRef);
		}

/// <summary>
/// Callback delegate for Java-to-managed sendMessage calls, cached after its first creation.
/// </summary>
static Delegate cb_sendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB;
#pragma warning disable 0169
/// <summary>
/// The cast to _JniMarshal_PPLLLL_L must match the six IntPtr parameters and IntPtr result of
/// n_SendMessage.
/// </summary>
static Delegate GetSendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayBHandler ()
{
	if (cb_sendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB == null)
		cb_sendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_L) n_SendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB);
	return cb_sendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB;
}

/// <summary>
/// Java-to-managed sendMessage: the two Java strings become managed strings and the Java byte array
/// becomes a managed byte[] before the managed SendMessage runs.
/// </summary>
static IntPtr n_SendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB (IntPtr jnienv, IntPtr native__this, IntPtr native_client, IntPtr native_nodeId, IntPtr native_path, IntPtr native_data)
{
	global::Android.Gms.Wearable.IMessageApi __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageApi> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	global::Android.Gms.Common.Apis.GoogleApiClient client = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.GoogleApiClient> (native_client, JniHandleOwnership.DoNotTransfer);
	string nodeId = global::Android.Runtime.JNIEnv.GetString (native_nodeId, JniHandleOwnership.DoNotTransfer);
	string path = global::Android.Runtime.JNIEnv.GetString (native_path, JniHandleOwnership.DoNotTransfer);
	byte[] data = (byte[]) global::Android.Runtime.JNIEnv.GetArray (native_data, JniHandleOwnership.DoNotTransfer, typeof (byte));
	global::Android.Gms.Common.Apis.PendingResult __ret = __this.SendMessage (client, nodeId, path, data);
	// The result handle is taken before the array write-back, so the value Java receives does not
	// depend on the copy step.
	IntPtr __ret_handle = global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
	// Copies the managed array's contents back into the Java array, so changes the managed
	// implementation made to data reach the Java caller. The copy is skipped when data is null.
	if (data != null)
		global::Android.Runtime.JNIEnv.CopyArray (data, native_data);
	return __ret_handle;
}

#pragma warning restore 0169

/// <summary>
/// Per-instance method ID cache for sendMessage; IntPtr.Zero until the first call.
/// </summary>
IntPtr id_sendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB;
		/// <summary>
		/// <para>Sends a message to a peer node.</para>
		/// </summary>
		/// <java-name>
		/// sendMessage
		/// </java-name>
		public unsafe global::Android.Gms.Common.Apis.PendingResult SendMessage (global::Android.Gms.Common.Apis.GoogleApiClient client, string nodeId, string path, byte[] data)
		{
			if (id_sendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB == IntPtr.Zero)
				id_sendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB = JNIEnv.GetMethodID (class_ref, "sendMessage", "(Lcom/google/android/gms/common/api/GoogleApiClient;Ljava/lang/String;Ljava/lang/String;[B)Lcom/google/android/gms/common/api/PendingResult;");
			// The two strings and the byte array each become a new local JNI reference that this
			// method must free. The client is passed by its existing handle.
			IntPtr native_nodeId = JNIEnv.NewString (nodeId);
			IntPtr native_path = JNIEnv.NewString (path);
			IntPtr native_data = JNIEnv.NewArray (data);
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (client);
			__args [1] = new JValue (native_nodeId);
			__args [2] = new JValue (native_path);
			__args [3] = new JValue (native_data);
			// The result is captured before any cleanup, so the string and array references are
			// still live while the Java method runs.
			var __ret = global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_sendMessage_Lcom_google_android_gms_common_api_GoogleApiClient_Ljava_lang_String_Ljava_lang_String_arrayB, __args), JniHandleOwnership.TransferLocalRef);
			// Both string references are freed unconditionally after the call.
			JNIEnv.DeleteLocalRef (native_nodeId);
			JNIEnv.DeleteLocalRef (native_path);
			// Only for a non-null data: the Java array's contents are copied back into data, so
			// any writes the Java method made show up in the caller's array. The array's local
			// reference is freed after the copy.
			if (data != null) {
				JNIEnv.CopyArray (native_data, data);
				JNIEnv.DeleteLocalRef (native_data);
			}
			return __ret;
		}

	}

}
