/*
 * Exposes a Java PutDataMapRequest object to managed code through JNI. Each managed call looks up
 * its Java method in the shared _members table by a "name.signature" string, invokes it on the
 * Java peer, and wraps any returned reference as a managed object. Calls in the other direction,
 * from Java into overridable members, go through the Register attribute's handler name to a cached
 * delegate around an n_ method. That method resolves the managed instance and calls the virtual
 * member. The static factories turn their argument into a JNI value, call the Java static method,
 * and then release the local reference or keep the argument alive.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Wearable;

/// <summary>
/// DoNotGenerateAcw=true means no Java callable wrapper class is produced for this type, so it
/// binds the existing Java class rather than defining a new one.
/// </summary>
[global::Android.Runtime.Register ("com/google/android/gms/wearable/PutDataMapRequest", DoNotGenerateAcw=true)]
public class PutDataMapRequest : global::Java.Lang.Object {
	/// <summary>
	/// Pairs the Java class name with this managed type, and every instance and static invocation
	/// below resolves its method through it. The class string must match the Java class exactly, or
	/// the method lookups fail.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/wearable/PutDataMapRequest", typeof (PutDataMapRequest));

	/// <summary>
	/// Raw JNI handle of the Java class; the new modifier hides the base class member of the same
	/// name.
	/// </summary>
	internal static new IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	public override Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	/// <summary>
	/// This property and ThresholdType report the Java class and managed type this binding covers;
	/// the base class consults them when it dispatches calls.
	/// </summary>
	protected override IntPtr ThresholdClass {
		get { return _members.JniPeerType.PeerReference.Handle; }
	}

	protected override global::System.Type ThresholdType {
		get { return _members.ManagedPeerType; }
	}

	/// <summary>
	/// Wraps a Java reference that already exists; transfer says whether the wrapper takes over
	/// that handle or only borrows it.
	/// </summary>
	protected PutDataMapRequest (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
	{
	}

	static Delegate? cb_getDataMap;
	/// <summary>
	/// Creates the delegate on first request and caches it in cb_getDataMap, so later requests
	/// return the same instance.
	/// </summary>
	static Delegate GetGetDataMapHandler ()
	{
		if (cb_getDataMap is null)
			cb_getDataMap = JNINativeWrapper.CreateDelegate (n_GetDataMap);
		return cb_getDataMap;
	}

	/// <summary>
	/// Called from Java with a borrowed this reference, hence DoNotTransfer; the managed DataMap is
	/// handed back as a fresh local reference that Java receives.
	/// </summary>
	static IntPtr n_GetDataMap (IntPtr jnienv, IntPtr native__this)
	{
		PutDataMapRequest __this = global::Java.Lang.Object.GetObject<Android.Gms.Wearable.PutDataMapRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.ToLocalJniHandle (__this.DataMap);
	}

	public unsafe virtual global::Android.Gms.Wearable.DataMap? DataMap {
		[Register ("getDataMap", "()Lcom/google/android/gms/wearable/DataMap;", "GetGetDataMapHandler")]
		get {
			const string __id = "getDataMap.()Lcom/google/android/gms/wearable/DataMap;";
			// A null id object is passed because getDataMap takes no arguments.
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// TransferLocalRef makes the wrapper own the returned local reference, so it is not
			// leaked; a null Java result yields null.
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.DataMap> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate? cb_isUrgent;
	static Delegate GetIsUrgentHandler ()
	{
		if (cb_isUrgent is null)
			cb_isUrgent = JNINativeWrapper.CreateDelegate (n_IsUrgent);
		return cb_isUrgent;
	}

	/// <summary>
	/// Returns the bool directly, because a primitive needs no reference conversion.
	/// </summary>
	static bool n_IsUrgent (IntPtr jnienv, IntPtr native__this)
	{
		PutDataMapRequest __this = global::Java.Lang.Object.GetObject<Android.Gms.Wearable.PutDataMapRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.IsUrgent;
	}

	public unsafe virtual bool IsUrgent {
		[Register ("isUrgent", "()Z", "GetIsUrgentHandler")]
		get {
			const string __id = "isUrgent.()Z";
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
		}
	}

	static Delegate? cb_getUri;
	static Delegate GetGetUriHandler ()
	{
		if (cb_getUri is null)
			cb_getUri = JNINativeWrapper.CreateDelegate (n_GetUri);
		return cb_getUri;
	}

	/// <summary>
	/// Same pattern as n_GetDataMap, applied to the Uri property.
	/// </summary>
	static IntPtr n_GetUri (IntPtr jnienv, IntPtr native__this)
	{
		PutDataMapRequest __this = global::Java.Lang.Object.GetObject<Android.Gms.Wearable.PutDataMapRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.ToLocalJniHandle (__this.Uri);
	}

	public unsafe virtual global::Android.Net.Uri? Uri {
		[Register ("getUri", "()Landroid/net/Uri;", "GetGetUriHandler")]
		get {
			const string __id = "getUri.()Landroid/net/Uri;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate? cb_asPutDataRequest;
	static Delegate GetAsPutDataRequestHandler ()
	{
		if (cb_asPutDataRequest is null)
			cb_asPutDataRequest = JNINativeWrapper.CreateDelegate (n_AsPutDataRequest);
		return cb_asPutDataRequest;
	}

	/// <summary>
	/// Lets a Java caller of asPutDataRequest reach an override in a managed subclass.
	/// </summary>
	static IntPtr n_AsPutDataRequest (IntPtr jnienv, IntPtr native__this)
	{
		PutDataMapRequest __this = global::Java.Lang.Object.GetObject<Android.Gms.Wearable.PutDataMapRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.ToLocalJniHandle (__this.AsPutDataRequest ());
	}

	[Register ("asPutDataRequest", "()Lcom/google/android/gms/wearable/PutDataRequest;", "GetAsPutDataRequestHandler")]
	public virtual unsafe global::Android.Gms.Wearable.PutDataRequest? AsPutDataRequest ()
	{
		const string __id = "asPutDataRequest.()Lcom/google/android/gms/wearable/PutDataRequest;";
		var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
		return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.PutDataRequest> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
	}

	[Register ("create", "(Ljava/lang/String;)Lcom/google/android/gms/wearable/PutDataMapRequest;", "")]
	public static unsafe global::Android.Gms.Wearable.PutDataMapRequest? Create (string? p0)
	{
		// NewString makes a Java string local reference from p0, and the finally block deletes it
		// even if the call throws.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			// A one-slot argument array on the stack, valid only for the duration of this call.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_p0);
			// Static invocation, so no instance is passed; the full signature string selects the
			// overload.
			var __rm = _members.StaticMethods.InvokeObjectMethod ("create.(Ljava/lang/String;)Lcom/google/android/gms/wearable/PutDataMapRequest;", __args);
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.PutDataMapRequest> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

	[Register ("createFromDataMapItem", "(Lcom/google/android/gms/wearable/DataMapItem;)Lcom/google/android/gms/wearable/PutDataMapRequest;", "")]
	public static unsafe global::Android.Gms.Wearable.PutDataMapRequest? CreateFromDataMapItem (global::Android.Gms.Wearable.DataMapItem? p0)
	{
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null p0 is passed as a JNI null; otherwise the wrapper's existing handle is used,
			// so there is no new reference to delete.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			var __rm = _members.StaticMethods.InvokeObjectMethod ("createFromDataMapItem.(Lcom/google/android/gms/wearable/DataMapItem;)Lcom/google/android/gms/wearable/PutDataMapRequest;", __args);
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.PutDataMapRequest> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		} finally {
			// Keeps p0's wrapper from being collected while Java is still using its handle during
			// the call.
			GC.KeepAlive (p0);
		}
	}

	[Register ("createWithAutoAppendedId", "(Ljava/lang/String;)Lcom/google/android/gms/wearable/PutDataMapRequest;", "")]
	public static unsafe global::Android.Gms.Wearable.PutDataMapRequest? CreateWithAutoAppendedId (string? p0)
	{
		// Converts and frees the string the same way as Create; only the Java method invoked
		// differs.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_p0);
			var __rm = _members.StaticMethods.InvokeObjectMethod ("createWithAutoAppendedId.(Ljava/lang/String;)Lcom/google/android/gms/wearable/PutDataMapRequest;", __args);
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.PutDataMapRequest> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

	static Delegate? cb_setUrgent;
	static Delegate GetSetUrgentHandler ()
	{
		if (cb_setUrgent is null)
			cb_setUrgent = JNINativeWrapper.CreateDelegate (n_SetUrgent);
		return cb_setUrgent;
	}

	/// <summary>
	/// Although it is a setter, it returns a handle, because the Java method returns a
	/// PutDataMapRequest, which is converted to a local reference here.
	/// </summary>
	static IntPtr n_SetUrgent (IntPtr jnienv, IntPtr native__this)
	{
		PutDataMapRequest __this = global::Java.Lang.Object.GetObject<Android.Gms.Wearable.PutDataMapRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.ToLocalJniHandle (__this.SetUrgent ());
	}

	[Register ("setUrgent", "()Lcom/google/android/gms/wearable/PutDataMapRequest;", "GetSetUrgentHandler")]
	public virtual unsafe global::Android.Gms.Wearable.PutDataMapRequest? SetUrgent ()
	{
		const string __id = "setUrgent.()Lcom/google/android/gms/wearable/PutDataMapRequest;";
		// The returned reference is whatever object the Java method yields, and it is wrapped with
		// TransferLocalRef like the other getters.
		var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
		return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.PutDataMapRequest> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
	}

}
