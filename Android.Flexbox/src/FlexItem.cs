/*
 * Wraps a Java object that implements the flexbox FlexItem interface so managed code can read and
 * write its layout properties through JNI, and also supplies static callbacks through which Java
 * calls reach a managed IFlexItem. The constructor first checks that the handle really implements
 * FlexItem. It then keeps a global reference to the object's runtime class. Each property looks up
 * its Java method ID against that class the first time it is used, caches the ID in an instance
 * field, and then calls the method. In the other direction, each static n_ method finds the
 * managed object for an incoming handle and forwards to the matching property, and the paired
 * handler method creates that callback's delegate once and caches it. Dispose frees the class
 * reference before the base object is released.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Graphics;
using Java.Interop;
using Java.Lang;
using Java.Util;

namespace Android.Flexbox
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='FlexItem']"
	[global::Android.Runtime.RegisterAttribute("com/google/android/flexbox/FlexItem", DoNotGenerateAcw = true)]
	internal class IFlexItemInvoker : global::Java.Lang.Object, global::Android.Flexbox.IFlexItem
	{
		/// <summary>
		/// Shared by every instance of this wrapper; it is the one place the Java interface name
		/// and this managed type are tied together. Its peer type backs java_class_ref and its
		/// managed type backs ThresholdType.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/flexbox/FlexItem", typeof (IFlexItemInvoker));

		/// <summary>
		/// Handle of the FlexItem interface class itself, not of any implementing class. In the
		/// code shown it is used only by Validate for the instanceof check.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Global reference to the concrete Java class of this particular object, not the
		/// interface. Method IDs are resolved against it, so they are those of the implementing
		/// class. It is set once in the constructor and reset to zero in Dispose.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the per-instance concrete class rather than the shared interface class, matching
		/// the class_ref that the method lookups below use.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		/// <summary>
		/// Gets the managed IFlexItem for a raw handle. The transfer argument states whether the
		/// caller's ownership of that reference passes along with it.
		/// </summary>
		public static IFlexItem GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IFlexItem> (handle, transfer);
		}

		/// <summary>
		/// Runs as the argument to the base constructor, so a handle whose object does not
		/// implement FlexItem fails before any wrapper state or global reference exists. The handle
		/// is returned unchanged when the check passes.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			// The exception message names the object's actual Java class, so a mismatched cast can
			// be traced to the type that was really passed in.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.google.android.flexbox.FlexItem"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The global reference is released before base.Dispose runs. Only a non-zero reference
			// is deleted.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			// Resetting to zero makes a second Dispose call skip the delete instead of freeing the
			// same global reference twice.
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate runs first through the base call, and the base constructor takes the handle
		/// according to transfer. Only then is the class reference obtained from the now-wrapped
		/// handle.
		/// </summary>
		public IFlexItemInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, which is valid only within the current
			// native frame. The wrapper must outlive that frame, so it cannot keep the local
			// reference as it is.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			// Promoting the reference to a global one keeps the class alive until Dispose deletes
			// it.
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			// The local reference is no longer needed once the global copy exists, so it is
			// deleted at once rather than left to pile up in the local reference table.
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// One cached delegate is shared by all instances, because the callback is static and takes
		/// the target object as a handle argument.
		/// </summary>
		static Delegate cb_getAlignSelf;
		/// <summary>
		/// On the first call, wraps n_GetAlignSelf through JNINativeWrapper.CreateDelegate and
		/// stores it in cb_getAlignSelf. Later calls return that same delegate, so it is built only
		/// once. Every other Get...Handler method in this class follows the same pattern for its
		/// own callback.
		/// </summary>
		static Delegate GetGetAlignSelfHandler ()
		{
			if (cb_getAlignSelf == null)
				cb_getAlignSelf = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetAlignSelf);
			return cb_getAlignSelf;
		}

		/// <summary>
		/// Callback for the Java-to-managed direction. It looks up the managed object behind
		/// native__this with DoNotTransfer, so the incoming reference stays owned by the caller,
		/// and then returns that object's AlignSelf. The other n_ getters differ only in which
		/// property they read.
		/// </summary>
		static int n_GetAlignSelf (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AlignSelf;
		}

		static Delegate cb_setAlignSelf_I;
		static Delegate GetSetAlignSelf_IHandler ()
		{
			if (cb_setAlignSelf_I == null)
				cb_setAlignSelf_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAlignSelf_I);
			return cb_setAlignSelf_I;
		}

		/// <summary>
		/// Mirrors n_GetAlignSelf for writes: the int from Java arrives as p0 and is assigned to
		/// the managed object's AlignSelf.
		/// </summary>
		static void n_SetAlignSelf_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AlignSelf = p0;
		}

		/// <summary>
		/// Each method ID field is per instance and starts at zero. Zero means not yet looked up,
		/// which triggers the lazy GetMethodID call inside the property.
		/// </summary>
		IntPtr id_getAlignSelf;
		IntPtr id_setAlignSelf_I;
		/// <summary>
		/// The getter resolves getAlignSelf with signature "()I" (no arguments, int result) on its
		/// first use. From then on it goes straight to CallIntMethod on this object's handle.
		/// </summary>
		public unsafe int AlignSelf {
			get {
				if (id_getAlignSelf == IntPtr.Zero)
					id_getAlignSelf = JNIEnv.GetMethodID (class_ref, "getAlignSelf", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getAlignSelf);
			}
			// The setter resolves setAlignSelf with "(I)V" (one int argument, no result) on its
			// first use, separately from the getter's ID.
			set {
				if (id_setAlignSelf_I == IntPtr.Zero)
					id_setAlignSelf_I = JNIEnv.GetMethodID (class_ref, "setAlignSelf", "(I)V");
				// JNI takes call arguments as an array of JValue. A one-element stack buffer holds
				// the single argument and needs no heap allocation or freeing.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setAlignSelf_I, __args);
			}
		}

		/// <summary>
		/// Same pattern as AlignSelf, but for a float: the delegate type returns float, so Java
		/// receives the managed value unchanged.
		/// </summary>
		static Delegate cb_getFlexBasisPercent;
		static Delegate GetGetFlexBasisPercentHandler ()
		{
			if (cb_getFlexBasisPercent == null)
				cb_getFlexBasisPercent = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetFlexBasisPercent);
			return cb_getFlexBasisPercent;
		}

		static float n_GetFlexBasisPercent (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FlexBasisPercent;
		}

		static Delegate cb_setFlexBasisPercent_F;
		static Delegate GetSetFlexBasisPercent_FHandler ()
		{
			if (cb_setFlexBasisPercent_F == null)
				cb_setFlexBasisPercent_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetFlexBasisPercent_F);
			return cb_setFlexBasisPercent_F;
		}

		static void n_SetFlexBasisPercent_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.FlexBasisPercent = p0;
		}

		IntPtr id_getFlexBasisPercent;
		IntPtr id_setFlexBasisPercent_F;
		/// <summary>
		/// Uses the float signatures "()F" and "(F)V" with CallFloatMethod. The value passes as a
		/// raw float, and nothing here checks or limits its range.
		/// </summary>
		public unsafe float FlexBasisPercent {
			get {
				if (id_getFlexBasisPercent == IntPtr.Zero)
					id_getFlexBasisPercent = JNIEnv.GetMethodID (class_ref, "getFlexBasisPercent", "()F");
				return JNIEnv.CallFloatMethod (((global::Java.Lang.Object) this).Handle, id_getFlexBasisPercent);
			}
			// On the first write, for example FlexBasisPercent = 0.5f, the code looks up
			// setFlexBasisPercent, caches its ID, places 0.5f in the JValue and makes the call.
			// Later writes skip the lookup.
			set {
				if (id_setFlexBasisPercent_F == IntPtr.Zero)
					id_setFlexBasisPercent_F = JNIEnv.GetMethodID (class_ref, "setFlexBasisPercent", "(F)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setFlexBasisPercent_F, __args);
			}
		}

		/// <summary>
		/// Delegate cache for the FlexGrow read callback. It is created on the first handler
		/// request and reused after that.
		/// </summary>
		static Delegate cb_getFlexGrow;
		static Delegate GetGetFlexGrowHandler ()
		{
			if (cb_getFlexGrow == null)
				cb_getFlexGrow = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetFlexGrow);
			return cb_getFlexGrow;
		}

		static float n_GetFlexGrow (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FlexGrow;
		}

		static Delegate cb_setFlexGrow_F;
		static Delegate GetSetFlexGrow_FHandler ()
		{
			if (cb_setFlexGrow_F == null)
				cb_setFlexGrow_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetFlexGrow_F);
			return cb_setFlexGrow_F;
		}

		static void n_SetFlexGrow_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.FlexGrow = p0;
		}

		IntPtr id_getFlexGrow;
		IntPtr id_setFlexGrow_F;
		/// <summary>
		/// The float FlexGrow property. Setting 2.5f on a fresh wrapper runs
		/// GetMethodID("setFlexGrow", "(F)V") once, and a second assignment reuses the cached
		/// id_setFlexGrow_F.
		/// </summary>
		public unsafe float FlexGrow {
			get {
				if (id_getFlexGrow == IntPtr.Zero)
					id_getFlexGrow = JNIEnv.GetMethodID (class_ref, "getFlexGrow", "()F");
				return JNIEnv.CallFloatMethod (((global::Java.Lang.Object) this).Handle, id_getFlexGrow);
			}
			set {
				if (id_setFlexGrow_F == IntPtr.Zero)
					id_setFlexGrow_F = JNIEnv.GetMethodID (class_ref, "setFlexGrow", "(F)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setFlexGrow_F, __args);
			}
		}

		/// <summary>
		/// Delegate cache for the FlexShrink read callback, built in the same way as the FlexGrow
		/// one.
		/// </summary>
		static Delegate cb_getFlexShrink;
		static Delegate GetGetFlexShrinkHandler ()
		{
			if (cb_getFlexShrink == null)
				cb_getFlexShrink = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetFlexShrink);
			return cb_getFlexShrink;
		}

		static float n_GetFlexShrink (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FlexShrink;
		}

		static Delegate cb_setFlexShrink_F;
		static Delegate GetSetFlexShrink_FHandler ()
		{
			if (cb_setFlexShrink_F == null)
				cb_setFlexShrink_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetFlexShrink_F);
			return cb_setFlexShrink_F;
		}

		static void n_SetFlexShrink_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.FlexShrink = p0;
		}

		IntPtr id_getFlexShrink;
		IntPtr id_setFlexShrink_F;
		/// <summary>
		/// The float FlexShrink property. Its getter and setter cache separate method IDs, so
		/// reading first does not spare the setter its own lookup.
		/// </summary>
		public unsafe float FlexShrink {
			get {
				if (id_getFlexShrink == IntPtr.Zero)
					id_getFlexShrink = JNIEnv.GetMethodID (class_ref, "getFlexShrink", "()F");
				return JNIEnv.CallFloatMethod (((global::Java.Lang.Object) this).Handle, id_getFlexShrink);
			}
			set {
				if (id_setFlexShrink_F == IntPtr.Zero)
					id_setFlexShrink_F = JNIEnv.GetMethodID (class_ref, "setFlexShrink", "(F)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setFlexShrink_F, __args);
			}
		}

		/// <summary>
		/// Delegate cache for the Height read callback.
		/// </summary>
		static Delegate cb_getHeight;
		static Delegate GetGetHeightHandler ()
		{
			if (cb_getHeight == null)
				cb_getHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetHeight);
			return cb_getHeight;
		}

		static int n_GetHeight (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Height;
		}

		static Delegate cb_setHeight_I;
		static Delegate GetSetHeight_IHandler ()
		{
			if (cb_setHeight_I == null)
				cb_setHeight_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetHeight_I);
			return cb_setHeight_I;
		}

		static void n_SetHeight_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Height = p0;
		}

		IntPtr id_getHeight;
		IntPtr id_setHeight_I;
		/// <summary>
		/// The int Height property uses "()I" and "(I)V". The int is passed to Java as it is, with
		/// no conversion of units or special values.
		/// </summary>
		public unsafe int Height {
			get {
				if (id_getHeight == IntPtr.Zero)
					id_getHeight = JNIEnv.GetMethodID (class_ref, "getHeight", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getHeight);
			}
			set {
				if (id_setHeight_I == IntPtr.Zero)
					id_setHeight_I = JNIEnv.GetMethodID (class_ref, "setHeight", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setHeight_I, __args);
			}
		}

		/// <summary>
		/// The six margin properties below (bottom, end, left, right, start, top) have only a read
		/// callback and a getter. This wrapper offers no way to assign a margin.
		/// </summary>
		static Delegate cb_getMarginBottom;
		static Delegate GetGetMarginBottomHandler ()
		{
			if (cb_getMarginBottom == null)
				cb_getMarginBottom = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMarginBottom);
			return cb_getMarginBottom;
		}

		static int n_GetMarginBottom (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MarginBottom;
		}

		IntPtr id_getMarginBottom;
		/// <summary>
		/// MarginBottom is read-only. Its getter resolves getMarginBottom "()I" once and then calls
		/// it directly.
		/// </summary>
		public unsafe int MarginBottom {
			get {
				if (id_getMarginBottom == IntPtr.Zero)
					id_getMarginBottom = JNIEnv.GetMethodID (class_ref, "getMarginBottom", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMarginBottom);
			}
		}

		static Delegate cb_getMarginEnd;
		static Delegate GetGetMarginEndHandler ()
		{
			if (cb_getMarginEnd == null)
				cb_getMarginEnd = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMarginEnd);
			return cb_getMarginEnd;
		}

		static int n_GetMarginEnd (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MarginEnd;
		}

		IntPtr id_getMarginEnd;
		/// <summary>
		/// MarginEnd is read in the same way as MarginBottom: one lazily cached ID and an int
		/// result.
		/// </summary>
		public unsafe int MarginEnd {
			get {
				if (id_getMarginEnd == IntPtr.Zero)
					id_getMarginEnd = JNIEnv.GetMethodID (class_ref, "getMarginEnd", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMarginEnd);
			}
		}

		static Delegate cb_getMarginLeft;
		static Delegate GetGetMarginLeftHandler ()
		{
			if (cb_getMarginLeft == null)
				cb_getMarginLeft = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMarginLeft);
			return cb_getMarginLeft;
		}

		static int n_GetMarginLeft (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MarginLeft;
		}

		IntPtr id_getMarginLeft;
		/// <summary>
		/// MarginLeft is read-only, and its ID is resolved against the concrete class in class_ref.
		/// </summary>
		public unsafe int MarginLeft {
			get {
				if (id_getMarginLeft == IntPtr.Zero)
					id_getMarginLeft = JNIEnv.GetMethodID (class_ref, "getMarginLeft", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMarginLeft);
			}
		}

		static Delegate cb_getMarginRight;
		static Delegate GetGetMarginRightHandler ()
		{
			if (cb_getMarginRight == null)
				cb_getMarginRight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMarginRight);
			return cb_getMarginRight;
		}

		static int n_GetMarginRight (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MarginRight;
		}

		IntPtr id_getMarginRight;
		/// <summary>
		/// MarginRight is read-only and follows the same lazy lookup.
		/// </summary>
		public unsafe int MarginRight {
			get {
				if (id_getMarginRight == IntPtr.Zero)
					id_getMarginRight = JNIEnv.GetMethodID (class_ref, "getMarginRight", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMarginRight);
			}
		}

		static Delegate cb_getMarginStart;
		static Delegate GetGetMarginStartHandler ()
		{
			if (cb_getMarginStart == null)
				cb_getMarginStart = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMarginStart);
			return cb_getMarginStart;
		}

		static int n_GetMarginStart (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MarginStart;
		}

		IntPtr id_getMarginStart;
		/// <summary>
		/// MarginStart is read-only and follows the same lazy lookup.
		/// </summary>
		public unsafe int MarginStart {
			get {
				if (id_getMarginStart == IntPtr.Zero)
					id_getMarginStart = JNIEnv.GetMethodID (class_ref, "getMarginStart", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMarginStart);
			}
		}

		static Delegate cb_getMarginTop;
		static Delegate GetGetMarginTopHandler ()
		{
			if (cb_getMarginTop == null)
				cb_getMarginTop = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMarginTop);
			return cb_getMarginTop;
		}

		static int n_GetMarginTop (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MarginTop;
		}

		IntPtr id_getMarginTop;
		/// <summary>
		/// MarginTop is the last of the read-only margins and follows the same lazy lookup.
		/// </summary>
		public unsafe int MarginTop {
			get {
				if (id_getMarginTop == IntPtr.Zero)
					id_getMarginTop = JNIEnv.GetMethodID (class_ref, "getMarginTop", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMarginTop);
			}
		}

		/// <summary>
		/// Delegate cache for the MaxHeight read callback. Unlike the margins, the size limits
		/// below have both read and write callbacks.
		/// </summary>
		static Delegate cb_getMaxHeight;
		static Delegate GetGetMaxHeightHandler ()
		{
			if (cb_getMaxHeight == null)
				cb_getMaxHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMaxHeight);
			return cb_getMaxHeight;
		}

		static int n_GetMaxHeight (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MaxHeight;
		}

		static Delegate cb_setMaxHeight_I;
		static Delegate GetSetMaxHeight_IHandler ()
		{
			if (cb_setMaxHeight_I == null)
				cb_setMaxHeight_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetMaxHeight_I);
			return cb_setMaxHeight_I;
		}

		static void n_SetMaxHeight_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MaxHeight = p0;
		}

		IntPtr id_getMaxHeight;
		IntPtr id_setMaxHeight_I;
		/// <summary>
		/// The int MaxHeight property has a getter and a setter, each with its own cached ID.
		/// </summary>
		public unsafe int MaxHeight {
			get {
				if (id_getMaxHeight == IntPtr.Zero)
					id_getMaxHeight = JNIEnv.GetMethodID (class_ref, "getMaxHeight", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMaxHeight);
			}
			set {
				if (id_setMaxHeight_I == IntPtr.Zero)
					id_setMaxHeight_I = JNIEnv.GetMethodID (class_ref, "setMaxHeight", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setMaxHeight_I, __args);
			}
		}

		static Delegate cb_getMaxWidth;
		static Delegate GetGetMaxWidthHandler ()
		{
			if (cb_getMaxWidth == null)
				cb_getMaxWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMaxWidth);
			return cb_getMaxWidth;
		}

		static int n_GetMaxWidth (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MaxWidth;
		}

		static Delegate cb_setMaxWidth_I;
		static Delegate GetSetMaxWidth_IHandler ()
		{
			if (cb_setMaxWidth_I == null)
				cb_setMaxWidth_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetMaxWidth_I);
			return cb_setMaxWidth_I;
		}

		static void n_SetMaxWidth_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MaxWidth = p0;
		}

		IntPtr id_getMaxWidth;
		IntPtr id_setMaxWidth_I;
		/// <summary>
		/// The int MaxWidth property has the same shape as MaxHeight, using getMaxWidth and
		/// setMaxWidth.
		/// </summary>
		public unsafe int MaxWidth {
			get {
				if (id_getMaxWidth == IntPtr.Zero)
					id_getMaxWidth = JNIEnv.GetMethodID (class_ref, "getMaxWidth", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMaxWidth);
			}
			set {
				if (id_setMaxWidth_I == IntPtr.Zero)
					id_setMaxWidth_I = JNIEnv.GetMethodID (class_ref, "setMaxWidth", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setMaxWidth_I, __args);
			}
		}

		static Delegate cb_getMinHeight;
		static Delegate GetGetMinHeightHandler ()
		{
			if (cb_getMinHeight == null)
				cb_getMinHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMinHeight);
			return cb_getMinHeight;
		}

		static int n_GetMinHeight (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MinHeight;
		}

		static Delegate cb_setMinHeight_I;
		static Delegate GetSetMinHeight_IHandler ()
		{
			if (cb_setMinHeight_I == null)
				cb_setMinHeight_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetMinHeight_I);
			return cb_setMinHeight_I;
		}

		static void n_SetMinHeight_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MinHeight = p0;
		}

		IntPtr id_getMinHeight;
		IntPtr id_setMinHeight_I;
		/// <summary>
		/// The int MinHeight property. Nothing here compares it with MaxHeight, so any ordering
		/// between the two is left to the Java side.
		/// </summary>
		public unsafe int MinHeight {
			get {
				if (id_getMinHeight == IntPtr.Zero)
					id_getMinHeight = JNIEnv.GetMethodID (class_ref, "getMinHeight", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMinHeight);
			}
			set {
				if (id_setMinHeight_I == IntPtr.Zero)
					id_setMinHeight_I = JNIEnv.GetMethodID (class_ref, "setMinHeight", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setMinHeight_I, __args);
			}
		}

		static Delegate cb_getMinWidth;
		static Delegate GetGetMinWidthHandler ()
		{
			if (cb_getMinWidth == null)
				cb_getMinWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetMinWidth);
			return cb_getMinWidth;
		}

		static int n_GetMinWidth (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MinWidth;
		}

		static Delegate cb_setMinWidth_I;
		static Delegate GetSetMinWidth_IHandler ()
		{
			if (cb_setMinWidth_I == null)
				cb_setMinWidth_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetMinWidth_I);
			return cb_setMinWidth_I;
		}

		static void n_SetMinWidth_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MinWidth = p0;
		}

		IntPtr id_getMinWidth;
		IntPtr id_setMinWidth_I;
		/// <summary>
		/// The int MinWidth property has the same shape as the other size limits.
		/// </summary>
		public unsafe int MinWidth {
			get {
				if (id_getMinWidth == IntPtr.Zero)
					id_getMinWidth = JNIEnv.GetMethodID (class_ref, "getMinWidth", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getMinWidth);
			}
			set {
				if (id_setMinWidth_I == IntPtr.Zero)
					id_setMinWidth_I = JNIEnv.GetMethodID (class_ref, "setMinWidth", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setMinWidth_I, __args);
			}
		}

		/// <summary>
		/// Delegate cache for the Order read callback.
		/// </summary>
		static Delegate cb_getOrder;
		static Delegate GetGetOrderHandler ()
		{
			if (cb_getOrder == null)
				cb_getOrder = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetOrder);
			return cb_getOrder;
		}

		static int n_GetOrder (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Order;
		}

		static Delegate cb_setOrder_I;
		static Delegate GetSetOrder_IHandler ()
		{
			if (cb_setOrder_I == null)
				cb_setOrder_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetOrder_I);
			return cb_setOrder_I;
		}

		static void n_SetOrder_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Order = p0;
		}

		IntPtr id_getOrder;
		IntPtr id_setOrder_I;
		/// <summary>
		/// The int Order property is passed to and from Java unchanged, including negative or zero
		/// values, through "()I" and "(I)V".
		/// </summary>
		public unsafe int Order {
			get {
				if (id_getOrder == IntPtr.Zero)
					id_getOrder = JNIEnv.GetMethodID (class_ref, "getOrder", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getOrder);
			}
			set {
				if (id_setOrder_I == IntPtr.Zero)
					id_setOrder_I = JNIEnv.GetMethodID (class_ref, "setOrder", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setOrder_I, __args);
			}
		}

		static Delegate cb_getWidth;
		static Delegate GetGetWidthHandler ()
		{
			if (cb_getWidth == null)
				cb_getWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetWidth);
			return cb_getWidth;
		}

		static int n_GetWidth (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Width;
		}

		static Delegate cb_setWidth_I;
		static Delegate GetSetWidth_IHandler ()
		{
			if (cb_setWidth_I == null)
				cb_setWidth_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetWidth_I);
			return cb_setWidth_I;
		}

		static void n_SetWidth_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Width = p0;
		}

		IntPtr id_getWidth;
		IntPtr id_setWidth_I;
		public unsafe int Width {
			get {
				if (id_getWidth == IntPtr.Zero)
					id_getWidth = JNIEnv.GetMethodID (class_ref, "getWidth", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getWidth);
			}
			set {
				if (id_setWidth_I == IntPtr.Zero)
					id_setWidth_I = JNIEnv.GetMethodID (class_ref, "setWidth", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setWidth_I, __args);
			}
		}

		/// <summary>
		/// Boolean callbacks use Func and Action types with bool, in place of the int and float
		/// forms used above.
		/// </summary>
		static Delegate cb_isWrapBefore;
		static Delegate GetIsWrapBeforeHandler ()
		{
			if (cb_isWrapBefore == null)
				cb_isWrapBefore = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsWrapBefore);
			return cb_isWrapBefore;
		}

		static bool n_IsWrapBefore (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.WrapBefore;
		}

		static Delegate cb_setWrapBefore_Z;
		static Delegate GetSetWrapBefore_ZHandler ()
		{
			if (cb_setWrapBefore_Z == null)
				cb_setWrapBefore_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetWrapBefore_Z);
			return cb_setWrapBefore_Z;
		}

		static void n_SetWrapBefore_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.WrapBefore = p0;
		}

		IntPtr id_isWrapBefore;
		IntPtr id_setWrapBefore_Z;
		/// <summary>
		/// The getter's Java name is isWrapBefore rather than getWrapBefore, and its signature
		/// "()Z" marks a boolean result read through CallBooleanMethod. The setter uses "(Z)V".
		/// </summary>
		public unsafe bool WrapBefore {
			get {
				if (id_isWrapBefore == IntPtr.Zero)
					id_isWrapBefore = JNIEnv.GetMethodID (class_ref, "isWrapBefore", "()Z");
				return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isWrapBefore);
			}
			set {
				if (id_setWrapBefore_Z == IntPtr.Zero)
					id_setWrapBefore_Z = JNIEnv.GetMethodID (class_ref, "setWrapBefore", "(Z)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setWrapBefore_Z, __args);
			}
		}

		/// <summary>
		/// Delegate cache for the describeContents callback, which comes from the parcelable
		/// contract rather than the flex properties.
		/// </summary>
		static Delegate cb_describeContents;
		static Delegate GetDescribeContentsHandler ()
		{
			if (cb_describeContents == null)
				cb_describeContents = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_DescribeContents);
			return cb_describeContents;
		}

		/// <summary>
		/// Casts the managed peer to IParcelable before calling DescribeContents. If the object
		/// were not an IParcelable, the cast would throw InvalidCastException.
		/// </summary>
		static int n_DescribeContents (IntPtr jnienv, IntPtr native__this)
		{
			return ((global::Android.OS.IParcelable) global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)).DescribeContents ();
		}

		IntPtr id_describeContents;
		/// <summary>
		/// Resolves describeContents "()I" once on class_ref and returns Java's int result as it
		/// is.
		/// </summary>
		public unsafe int DescribeContents ()
		{
			if (id_describeContents == IntPtr.Zero)
				id_describeContents = JNIEnv.GetMethodID (class_ref, "describeContents", "()I");
			return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_describeContents);
		}

		static Delegate cb_writeToParcel_Landroid_os_Parcel_I;
		static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
		{
			if (cb_writeToParcel_Landroid_os_Parcel_I == null)
				cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_WriteToParcel_Landroid_os_Parcel_I);
			return cb_writeToParcel_Landroid_os_Parcel_I;
		}

		/// <summary>
		/// Java calls arrive with three raw values: this object, the destination Parcel handle and
		/// the flags as an int.
		/// </summary>
		static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native_dest, int native_flags)
		{
			global::Android.Flexbox.IFlexItem __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.IFlexItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The destination is wrapped with DoNotTransfer, so the Parcel reference stays owned
			// by the Java caller.
			global::Android.OS.Parcel dest = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native_dest, JniHandleOwnership.DoNotTransfer);
			// The raw int is reinterpreted as the flags enum by a plain cast, so bits with no
			// named enum member are kept rather than rejected.
			global::Android.OS.ParcelableWriteFlags flags = (global::Android.OS.ParcelableWriteFlags) native_flags;
			__this.WriteToParcel (dest, flags);
		}

		IntPtr id_writeToParcel_Landroid_os_Parcel_I;
		/// <summary>
		/// Calls Java writeToParcel with the signature "(Landroid/os/Parcel;I)V": an object
		/// argument followed by an int.
		/// </summary>
		public unsafe void WriteToParcel (global::Android.OS.Parcel dest, [global::Android.Runtime.GeneratedEnum] global::Android.OS.ParcelableWriteFlags flags)
		{
			if (id_writeToParcel_Landroid_os_Parcel_I == IntPtr.Zero)
				id_writeToParcel_Landroid_os_Parcel_I = JNIEnv.GetMethodID (class_ref, "writeToParcel", "(Landroid/os/Parcel;I)V");
			// Two arguments need a two-element JValue buffer, with the Parcel handle first and the
			// flags second to match the signature's order.
			JValue* __args = stackalloc JValue [2];
			// A null dest becomes IntPtr.Zero, which JNI passes as Java null. Otherwise the
			// Parcel's own handle is used.
			__args [0] = new JValue (dest == null ? IntPtr.Zero : ((global::Java.Lang.Object) dest).Handle);
			// The enum goes back to the int form Java expects, so flags that were read in
			// n_WriteToParcel_Landroid_os_Parcel_I come back with the same value.
			__args [1] = new JValue ((int) flags);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_writeToParcel_Landroid_os_Parcel_I, __args);
		}
	}
}
