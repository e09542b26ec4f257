/*
 * Lets managed code call onDataChanged on a Java object that implements the DataApi.DataListener
 * interface, and routes calls from Java back to a managed listener. The constructor checks the
 * handle against the interface, then keeps a global reference to the object's own class.
 * OnDataChanged uses that class to look up and cache the method ID before calling through JNI. The
 * static n_ callback goes the other way: it finds the managed peer for the Java object and
 * forwards the event. Dispose releases the class reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Wearable
{
	[global::Android.Runtime.RegisterAttribute ("com/google/android/gms/wearable/DataApi$DataListener", DoNotGenerateAcw=true)]
	internal class IDataApiDataListenerInvoker : global::Java.Lang.Object, global::Android.Gms.Wearable.IDataApiDataListener {

		static IntPtr java_class_ref {
			// This is the interface class from _members; Validate checks handles against it.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			// Returns the instance's concrete class, not the interface class.
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		IntPtr class_ref;

		public static new global::Android.Gms.Wearable.IDataApiDataListener? GetObject (IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IDataApiDataListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Runs before the base constructor, so a handle of the wrong type is rejected before
			// this wrapper takes ownership of it.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.google.android.gms.wearable.DataApi.DataListener"));
			
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			// Zeroing the field means a second Dispose call does not delete the same global
			// reference again.
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IDataApiDataListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr jclass = JNIEnv.GetObjectClass (Handle);
			// A local reference stops being valid once the current native frame returns, so it is
			// promoted to a global reference and the local one is freed.
			class_ref = JNIEnv.NewGlobalRef (jclass);
			JNIEnv.DeleteLocalRef (jclass);
		}

		static Delegate? cb_onDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_;
#pragma warning disable 0169
		static Delegate GetOnDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_Handler ()
		{
			// The delegate is created on the first request and reused on later ones.
			if (cb_onDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_ == null)
				cb_onDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_);
			return cb_onDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_;
		}

		static void n_OnDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dataEvents)
		{
			global::Android.Gms.Wearable.IDataApiDataListener __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.IDataApiDataListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The buffer is only wrapped, not owned, and a null Java argument gives null here.
			global::Android.Gms.Wearable.DataEventBuffer? dataEvents = global::Java.Lang.Object.GetObject<global::Android.Gms.Wearable.DataEventBuffer> (native_dataEvents, JniHandleOwnership.DoNotTransfer);
			__this.OnDataChanged (dataEvents!);
		}
#pragma warning restore 0169

		IntPtr id_onDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_;
		public unsafe void OnDataChanged (global::Android.Gms.Wearable.DataEventBuffer dataEvents)
		{
			// The ID is cached per instance and resolved against the instance's class.
			if (id_onDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_ == IntPtr.Zero)
				id_onDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_ = JNIEnv.GetMethodID (class_ref, "onDataChanged", "(Lcom/google/android/gms/wearable/DataEventBuffer;)V");
			JValue* __args = stackalloc JValue [1];
			// A null argument is passed to Java as a null reference.
			__args [0] = new JValue (dataEvents == null ? IntPtr.Zero : ((global::Java.Lang.Object) dataEvents).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onDataChanged_Lcom_google_android_gms_wearable_DataEventBuffer_, __args);
		}
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/wearable/DataApi$DataListener", typeof (IDataApiDataListenerInvoker));
	}
}
