/*
 * Wraps a Java MessageEvent object so managed code can read its path, request ID, source node ID
 * and payload through JNI. It also exposes static callbacks that let Java read the same values
 * from a managed implementation. Each getter looks up its method ID lazily on class_ref, the
 * object's runtime class, which is held as a global reference from construction until Dispose. The
 * getter then converts the Java result to a managed string, int or byte[]. Each callback wraps the
 * native this handle without taking ownership and turns the managed value into a new Java string,
 * array or primitive.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace Android.Gms.Wearable {

	/// <summary>
	/// Maps this invoker to the Java MessageEvent interface name; no Java-side wrapper class is
	/// produced for it.
	/// </summary>
	[Register ("com/google/android/gms/wearable/MessageEvent", DoNotGenerateAcw = true)]
	internal class IMessageEventInvoker : global::Java.Lang.Object, global::Android.Gms.Wearable.IMessageEvent {
		/// <summary>
		/// Validate throws on a handle of the wrong Java type before the base constructor runs. The
		/// runtime class is then pinned as a global reference, and its temporary local reference is
		/// freed.
		/// </summary>
		public IMessageEventInvoker(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(Validate(handle), transfer)
		{
			IntPtr local_handle = JNIEnv.GetObjectClass(((global::Java.Lang.Object)this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef(local_handle);
			JNIEnv.DeleteLocalRef(local_handle);
		}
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
		/// Global reference to the object's runtime class that every getter below resolves its
		/// method ID against; it is IntPtr.Zero after Dispose.
		/// </summary>
		IntPtr class_ref;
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
		public static global::Android.Gms.Wearable.IMessageEvent GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageEvent> (handle, transfer);
		}
		static IntPtr Validate(IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf(handle, java_class_ref)) {
				throw new InvalidCastException(String.Format("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance(handle), "com.google.android.gms.wearable.MessageEvent"));
			}
			return handle;
		}
		/// <summary>
		/// Zeroing class_ref after the delete keeps a second Dispose from deleting the same global
		/// reference twice.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef(this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose(disposing);
		}
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/wearable/MessageEvent", typeof (IMessageEventInvoker));
#pragma warning disable 0169
/// <summary>
/// Builds the getPath callback delegate on the first request and reuses it afterwards.
/// </summary>
static Delegate GetGetPathHandler ()
{
	if (cb_getPath == null)
		cb_getPath = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPath);
	return cb_getPath;
}

/// <summary>
/// Called from Java on a managed implementation; it returns the managed Path as a new Java string
/// reference.
/// </summary>
static IntPtr n_GetPath (IntPtr jnienv, IntPtr native__this)
{
	global::Android.Gms.Wearable.IMessageEvent __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	return JNIEnv.NewString (__this.Path);
}

#pragma warning restore 0169

static Delegate cb_getPath;

/// <summary>
/// Per-instance method ID cache for getPath; IntPtr.Zero until the first read.
/// </summary>
IntPtr id_getPath;
		/// <summary>
		/// <para>Returns the path of the message event.</para>
		/// </summary>
		/// <java-name>
		/// getPath
		/// </java-name>
		public unsafe string Path {
			get {
				if (id_getPath == IntPtr.Zero)
					id_getPath = JNIEnv.GetMethodID (class_ref, "getPath", "()Ljava/lang/String;");
				// GetString with TransferLocalRef converts the returned Java string and takes over
				// its local reference.
				return JNIEnv.GetString  (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_getPath), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
static Delegate GetGetRequestIdHandler ()
{
	if (cb_getRequestId == null)
		cb_getRequestId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetRequestId);
	return cb_getRequestId;
}

/// <summary>
/// Returns the managed RequestId directly, because an int needs no reference conversion.
/// </summary>
static int n_GetRequestId (IntPtr jnienv, IntPtr native__this)
{
	global::Android.Gms.Wearable.IMessageEvent __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	return __this.RequestId;
}

#pragma warning restore 0169

static Delegate cb_getRequestId;

IntPtr id_getRequestId;
		/// <summary>
		/// <para>Returns the message request ID </para>
		/// </summary>
		/// <returns>
		/// <para>the message request ID </para>
		/// </returns>
		/// <java-name>
		/// getRequestId
		/// </java-name>
		public unsafe int RequestId {
			get {
				if (id_getRequestId == IntPtr.Zero)
					id_getRequestId = JNIEnv.GetMethodID (class_ref, "getRequestId", "()I");
				// A primitive int comes back by value from CallIntMethod, so there is no local
				// reference to release.
				return JNIEnv.CallIntMethod  (((global::Java.Lang.Object) this).Handle, id_getRequestId);
			}
		}

#pragma warning disable 0169
static Delegate GetGetSourceNodeIdHandler ()
{
	if (cb_getSourceNodeId == null)
		cb_getSourceNodeId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSourceNodeId);
	return cb_getSourceNodeId;
}

/// <summary>
/// Returns the managed SourceNodeId to Java as a new string reference.
/// </summary>
static IntPtr n_GetSourceNodeId (IntPtr jnienv, IntPtr native__this)
{
	global::Android.Gms.Wearable.IMessageEvent __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	return JNIEnv.NewString (__this.SourceNodeId);
}

#pragma warning restore 0169

static Delegate cb_getSourceNodeId;

IntPtr id_getSourceNodeId;
		/// <summary>
		/// <para>Returns the peer node ID from which the message was sent. </para>
		/// </summary>
		/// <java-name>
		/// getSourceNodeId
		/// </java-name>
		public unsafe string SourceNodeId {
			get {
				if (id_getSourceNodeId == IntPtr.Zero)
					id_getSourceNodeId = JNIEnv.GetMethodID (class_ref, "getSourceNodeId", "()Ljava/lang/String;");
				return JNIEnv.GetString  (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_getSourceNodeId), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
static Delegate GetGetDataHandler ()
{
	if (cb_getData == null)
		cb_getData = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetData);
	return cb_getData;
}

/// <summary>
/// Returns the managed payload to Java as a new Java byte array built from GetData's result.
/// </summary>
static IntPtr n_GetData (IntPtr jnienv, IntPtr native__this)
{
	global::Android.Gms.Wearable.IMessageEvent __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IMessageEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	return JNIEnv.NewArray (__this.GetData ());
}

#pragma warning restore 0169

static Delegate cb_getData;

IntPtr id_getData;
		/// <summary>
		/// <para>Returns the payload of the message.</para>
		/// </summary>
		/// <returns>
		/// <para>the payload of the message.</para>
		/// </returns>
		/// <java-name>
		/// getData
		/// </java-name>
		public unsafe byte[] GetData()
		{
			if (id_getData == IntPtr.Zero)
				id_getData = JNIEnv.GetMethodID (class_ref, "getData", "()[B");
			// Converts the returned Java byte array to a managed byte[] of element type byte and
			// takes over the local reference; the cast matches that element type.
			return (byte[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_getData), JniHandleOwnership.TransferLocalRef, typeof (byte));
		}

	}

}
