/*
 * Wraps a Java Node object so managed code can read its display name, ID and nearby flag through
 * JNI. It also provides static callbacks that let Java read the same values from a managed
 * implementation. Each property looks up its method ID on first use against class_ref, the
 * object's runtime class, which is kept as a global reference until Dispose. Each callback wraps
 * the native this handle without taking ownership and returns a new Java string or a plain
 * boolean.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace Android.Gms.Wearable {

	/// <summary>
	/// Maps this invoker to the Java Node interface name; no Java-side wrapper class is produced
	/// for it.
	/// </summary>
	[Register ("com/google/android/gms/wearable/Node", DoNotGenerateAcw = true)]
	internal class INodeInvoker : global::Java.Lang.Object, global::Android.Gms.Wearable.INode {
		/// <summary>
		/// Validate throws InvalidCastException for a handle of the wrong Java type before the base
		/// constructor takes it. The runtime class is then held as a global reference, and the
		/// temporary local reference is deleted.
		/// </summary>
		public INodeInvoker(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(Validate(handle), transfer)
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
		/// Global reference to the node object's runtime class; every property's method ID lookup
		/// depends on it, and it is zero after Dispose.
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
		public static global::Android.Gms.Wearable.INode GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.INode> (handle, transfer);
		}
		static IntPtr Validate(IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf(handle, java_class_ref)) {
				throw new InvalidCastException(String.Format("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance(handle), "com.google.android.gms.wearable.Node"));
			}
			return handle;
		}
		/// <summary>
		/// Deletes the class reference only once, because zeroing it afterwards makes a repeated
		/// Dispose skip the delete.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef(this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose(disposing);
		}
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/wearable/Node", typeof (INodeInvoker));
#pragma warning disable 0169
static Delegate GetGetDisplayNameHandler ()
{
	if (cb_getDisplayName == null)
		cb_getDisplayName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDisplayName);
	return cb_getDisplayName;
}

/// <summary>
/// Called from Java on a managed implementation; it converts DisplayName into a new Java string
/// reference.
/// </summary>
static IntPtr n_GetDisplayName (IntPtr jnienv, IntPtr native__this)
{
	global::Android.Gms.Wearable.INode __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.INode> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	return JNIEnv.NewString (__this.DisplayName);
}

#pragma warning restore 0169

static Delegate cb_getDisplayName;

/// <summary>
/// Per-instance method ID cache for getDisplayName; IntPtr.Zero until the first read.
/// </summary>
IntPtr id_getDisplayName;
		/// <summary>
		/// <para>Returns the human readable display name of the node.</para>
		/// </summary>
		/// <java-name>
		/// getDisplayName
		/// </java-name>
		public unsafe string DisplayName {
			get {
				if (id_getDisplayName == IntPtr.Zero)
					id_getDisplayName = JNIEnv.GetMethodID (class_ref, "getDisplayName", "()Ljava/lang/String;");
				// The returned local reference is taken over by GetString through TransferLocalRef
				// while it builds the managed string.
				return JNIEnv.GetString  (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_getDisplayName), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
static Delegate GetGetIdHandler ()
{
	if (cb_getId == null)
		cb_getId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetId);
	return cb_getId;
}

/// <summary>
/// Returns the managed Id to Java as a new string reference.
/// </summary>
static IntPtr n_GetId (IntPtr jnienv, IntPtr native__this)
{
	global::Android.Gms.Wearable.INode __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.INode> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	return JNIEnv.NewString (__this.Id);
}

#pragma warning restore 0169

static Delegate cb_getId;

IntPtr id_getId;
		/// <summary>
		/// <para>Returns the unique ID of the node.</para>
		/// </summary>
		/// <java-name>
		/// getId
		/// </java-name>
		public unsafe string Id {
			get {
				if (id_getId == IntPtr.Zero)
					id_getId = JNIEnv.GetMethodID (class_ref, "getId", "()Ljava/lang/String;");
				// Reads the node ID the same way as DisplayName: it resolves the method on the
				// first read, then converts the returned string and takes over its reference.
				return JNIEnv.GetString  (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_getId), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
static Delegate GetIsNearbyHandler ()
{
	if (cb_isNearby == null)
		cb_isNearby = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsNearby);
	return cb_isNearby;
}

/// <summary>
/// The boolean goes back to Java by value, so no reference conversion is needed.
/// </summary>
static bool n_IsNearby (IntPtr jnienv, IntPtr native__this)
{
	global::Android.Gms.Wearable.INode __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.INode> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
	return __this.IsNearby;
}

#pragma warning restore 0169

static Delegate cb_isNearby;

IntPtr id_isNearby;
		/// <summary>
		/// <para>Returns whether the node is nearby.</para>
		/// </summary>
		/// <returns>
		/// <para>{@code true} if the node is nearby, {@code false} otherwise</para>
		/// </returns>
		/// <java-name>
		/// isNearby
		/// </java-name>
		public unsafe bool IsNearby {
			get {
				if (id_isNearby == IntPtr.Zero)
					id_isNearby = JNIEnv.GetMethodID (class_ref, "isNearby", "()Z");
				// The boolean result comes straight from CallBooleanMethod, with no local
				// reference to free.
				return JNIEnv.CallBooleanMethod  (((global::Java.Lang.Object) this).Handle, id_isNearby);
			}
		}

	}

}
