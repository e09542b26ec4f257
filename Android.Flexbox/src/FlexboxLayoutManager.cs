/*
 * Makes a Java flexbox layout manager for RecyclerView, and its nested layout-parameter class,
 * usable from managed code through JNI. Each managed member forwards to the Java member named in
 * its Register attribute: it packs the arguments into JniArgumentValue slots and calls through the
 * shared _members table, which finds methods by a "name.signature" string. Calls also run the
 * other way. Each static n_ method is handed to the runtime as a cached delegate, finds the
 * managed peer of the Java receiver and calls the virtual member, so a managed subclass override
 * runs when Java calls that method. Constructors create the Java object first and then bind this
 * wrapper to its handle; neither class adds instance fields of its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;

namespace Android.Flexbox
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxLayoutManager']"
	[global::Android.Runtime.Register("com/google/android/flexbox/FlexboxLayoutManager", DoNotGenerateAcw=true)]
	public class FlexboxLayoutManager : global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager, global::AndroidX.RecyclerView.Widget.RecyclerView.SmoothScroller.IScrollVectorProvider
	{
		/// <summary>
		/// Returns the JNI class reference that _members resolved from the Java class name
		/// "com/google/android/flexbox/FlexboxLayoutManager". It is read on every access rather
		/// than stored here, so it always matches whatever _members holds.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		/// <summary>
		/// Reports the Java class this wrapper declares. The runtime base classes compare it and
		/// ThresholdType with the runtime type of the instance to tell a call on this exact type
		/// from a call on a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed type registered with _members, typeof(FlexboxLayoutManager), paired with
		/// ThresholdClass above. A subclass instance still reports this type here, because the
		/// property reads the shared static table and not GetType().
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists, for example when the runtime needs a managed
		/// peer for a handle it received. The transfer value says whether this wrapper takes over
		/// the given reference or leaves it with the caller.
		/// </summary>
		protected FlexboxLayoutManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// The JNI descriptor "(Landroid/content/Context;)V" means one Context argument and a void
		/// return, as every constructor has. The empty third argument names no connector, so Java
		/// has no managed callback to reach for this constructor.
		/// </summary>
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe FlexboxLayoutManager (global::Android.Content.Context context)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means the wrapper was already bound to a Java object before
			// this body ran. Returning early stops a second Java instance from being created and
			// overwriting that binding.
			if (Handle != IntPtr.Zero)
				return;

			// This descriptor selects the constructor overload. It must agree with the number and
			// types of the JniArgumentValue slots filled below, or the lookup or the call fails at
			// run time.
			const string __id = "(Landroid/content/Context;)V";
			try {
				// The argument block lives on the stack only for this call, so no heap allocation
				// is made. One slot matches the single Context parameter in the descriptor.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is sent as IntPtr.Zero, which Java receives as null. The cast to
				// Java.Lang.Object only reaches the Handle property of the wrapper.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Passing GetType() rather than this class lets a managed subclass get a Java
				// object of its own Java type, so its overrides can later be reached through the
				// n_ connectors.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				// The wrapper takes over the local reference returned by StartCreateInstance. From
				// this point Handle is non-zero, so the check at the top would skip creation if
				// the constructor body ran again.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Completes construction with the same descriptor and arguments used to start it.
				// StartCreateInstance and FinishCreateInstance must be called as a pair and in
				// this order.
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps the managed Context wrapper reachable until the JNI calls have returned,
				// so its Java reference cannot be released by a collection while Java is still
				// using it.
				global::System.GC.KeepAlive (context);
			}
		}

		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;II)V", "")]
		public unsafe FlexboxLayoutManager (global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;II)V";
			try {
				// Four slots, one for each parameter in the descriptor. Swapping the two int slots
				// would still match the signature, yet Java would receive defStyleRes as
				// defStyleAttr without any error.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
				__args [2] = new JniArgumentValue (defStyleAttr);
				__args [3] = new JniArgumentValue (defStyleRes);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Both reference-typed arguments are kept alive. The two ints are copied into the
				// argument block by value and need no such care.
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (attrs);
			}
		}

		/// <summary>
		/// "(Landroid/content/Context;I)V" adds one int after the Context, and that int is
		/// flexDirection. Its value is passed to Java unchanged, with no range check made on the
		/// managed side.
		/// </summary>
		[Register (".ctor", "(Landroid/content/Context;I)V", "")]
		public unsafe FlexboxLayoutManager (global::Android.Content.Context context, int flexDirection)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Landroid/content/Context;I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (flexDirection);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (context);
			}
		}

		/// <summary>
		/// Same pattern as the two-argument overload, with flexWrap as a second int. The slots are
		/// Context, flexDirection, flexWrap, matching the "II" at the end of the descriptor.
		/// </summary>
		[Register (".ctor", "(Landroid/content/Context;II)V", "")]
		public unsafe FlexboxLayoutManager (global::Android.Content.Context context, int flexDirection, int flexWrap)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(Landroid/content/Context;II)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (flexDirection);
				__args [2] = new JniArgumentValue (flexWrap);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (context);
			}
		}

		/// <summary>
		/// Caches the marshaling delegate for getAlignContent. The static field is filled on first
		/// use and reused afterwards, and it keeps the delegate reachable for as long as the type
		/// is loaded.
		/// </summary>
		static Delegate cb_getAlignContent;
		/// <summary>
		/// This is the connector named as the third Register argument on the AlignContent getter.
		/// The runtime asks for it when it binds the Java method to managed code for a subclass;
		/// the delegate takes the JNIEnv pointer and the receiver and returns an int.
		/// </summary>
		static Delegate GetGetAlignContentHandler ()
		{
			if (cb_getAlignContent == null)
				cb_getAlignContent = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetAlignContent));
			return cb_getAlignContent;
		}

		/// <summary>
		/// Receives a Java call to getAlignContent on an object with a managed peer, and answers it
		/// by reading the virtual property so that any managed override supplies the value.
		/// </summary>
		static int n_GetAlignContent (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the receiver reference belongs to the JNI caller. The wrapper
			// only looks up or creates the peer and must not free that reference.
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AlignContent;
		}

		static Delegate cb_setAlignContent_I;
		static Delegate GetSetAlignContent_IHandler ()
		{
			if (cb_setAlignContent_I == null)
				cb_setAlignContent_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetAlignContent_I));
			return cb_setAlignContent_I;
		}

		/// <summary>
		/// Receives the int that Java passed to setAlignContent and stores it through the virtual
		/// setter, so an override of the setter runs.
		/// </summary>
		static void n_SetAlignContent_I (IntPtr jnienv, IntPtr native__this, int alignContent)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AlignContent = alignContent;
		}

		/// <summary>
		/// Each access is a JNI round trip, so the value always reflects the Java object's current
		/// state. The meaning of the int is defined on the Java side and is not checked here.
		/// </summary>
		public virtual unsafe int AlignContent {
			[Register ("getAlignContent", "()I", "GetGetAlignContentHandler")]
			get {
				// The member id joins the Java method name and its descriptor with a dot. "()I"
				// means no arguments and an int return.
				const string __id = "getAlignContent.()I";
				// Null stands for an empty argument list, since the getter takes no parameters.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
			[Register ("setAlignContent", "(I)V", "GetSetAlignContent_IHandler")]
			set {
				const string __id = "setAlignContent.(I)V";
				// One slot carries the new value. The descriptor "(I)V" used for the lookup must
				// describe an int parameter for this slot to match.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Delegate cache for the getAlignItems connector. It follows the same lazy fill-once rule
		/// as the other cb_ fields.
		/// </summary>
		static Delegate cb_getAlignItems;
		static Delegate GetGetAlignItemsHandler ()
		{
			if (cb_getAlignItems == null)
				cb_getAlignItems = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetAlignItems));
			return cb_getAlignItems;
		}

		static int n_GetAlignItems (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AlignItems;
		}

		static Delegate cb_setAlignItems_I;
		static Delegate GetSetAlignItems_IHandler ()
		{
			if (cb_setAlignItems_I == null)
				cb_setAlignItems_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetAlignItems_I));
			return cb_setAlignItems_I;
		}

		/// <summary>
		/// Incoming int from Java is written through the virtual AlignItems setter.
		/// </summary>
		static void n_SetAlignItems_I (IntPtr jnienv, IntPtr native__this, int alignItems)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AlignItems = alignItems;
		}

		/// <summary>
		/// Reads and writes the Java alignItems value through getAlignItems and setAlignItems, in
		/// the same way as AlignContent above.
		/// </summary>
		public virtual unsafe int AlignItems {
			[Register ("getAlignItems", "()I", "GetGetAlignItemsHandler")]
			get {
				const string __id = "getAlignItems.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
			[Register ("setAlignItems", "(I)V", "GetSetAlignItems_IHandler")]
			set {
				const string __id = "setAlignItems.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Delegate cache for the getFlexDirection connector.
		/// </summary>
		static Delegate cb_getFlexDirection;
		static Delegate GetGetFlexDirectionHandler ()
		{
			if (cb_getFlexDirection == null)
				cb_getFlexDirection = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetFlexDirection));
			return cb_getFlexDirection;
		}

		static int n_GetFlexDirection (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FlexDirection;
		}

		static Delegate cb_setFlexDirection_I;
		static Delegate GetSetFlexDirection_IHandler ()
		{
			if (cb_setFlexDirection_I == null)
				cb_setFlexDirection_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetFlexDirection_I));
			return cb_setFlexDirection_I;
		}

		static void n_SetFlexDirection_I (IntPtr jnienv, IntPtr native__this, int flexDirection)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.FlexDirection = flexDirection;
		}

		/// <summary>
		/// Holds the same Java value that the flexDirection constructor argument sets at creation.
		/// Reading it after construction returns whatever the Java object now holds.
		/// </summary>
		public virtual unsafe int FlexDirection {
			[Register ("getFlexDirection", "()I", "GetGetFlexDirectionHandler")]
			get {
				const string __id = "getFlexDirection.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
			[Register ("setFlexDirection", "(I)V", "GetSetFlexDirection_IHandler")]
			set {
				const string __id = "setFlexDirection.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Delegate cache for the getFlexItemCount connector. There is no setter pair because the
		/// property below has only a getter.
		/// </summary>
		static Delegate cb_getFlexItemCount;
		static Delegate GetGetFlexItemCountHandler ()
		{
			if (cb_getFlexItemCount == null)
				cb_getFlexItemCount = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetFlexItemCount));
			return cb_getFlexItemCount;
		}

		static int n_GetFlexItemCount (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FlexItemCount;
		}

		/// <summary>
		/// Read-only: only getFlexItemCount is bound, so Java can override the read but nothing is
		/// sent back the other way.
		/// </summary>
		public virtual unsafe int FlexItemCount {
			[Register ("getFlexItemCount", "()I", "GetGetFlexItemCountHandler")]
			get {
				const string __id = "getFlexItemCount.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Delegate cache for getFlexLines. Its delegate returns an IntPtr because the Java method
		/// returns a java.util.List reference.
		/// </summary>
		static Delegate cb_getFlexLines;
		static Delegate GetGetFlexLinesHandler ()
		{
			if (cb_getFlexLines == null)
				cb_getFlexLines = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GetFlexLines));
			return cb_getFlexLines;
		}

		/// <summary>
		/// Converts the managed list from the property into a new local JNI reference, which is
		/// what the Java caller receives as the return value.
		/// </summary>
		static IntPtr n_GetFlexLines (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Android.Flexbox.FlexLine>.ToLocalJniHandle (__this.FlexLines);
		}

		static Delegate cb_setFlexLines_Ljava_util_List_;
		static Delegate GetSetFlexLines_Ljava_util_List_Handler ()
		{
			if (cb_setFlexLines_Ljava_util_List_ == null)
				cb_setFlexLines_Ljava_util_List_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_SetFlexLines_Ljava_util_List_));
			return cb_setFlexLines_Ljava_util_List_;
		}

		/// <summary>
		/// Handles a Java call to setFlexLines, wrapping the incoming java.util.List before handing
		/// it to the virtual setter.
		/// </summary>
		static void n_SetFlexLines_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_flexLines)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// DoNotTransfer again: the list reference belongs to the JNI caller, so the IList
			// wrapper must not release it.
			var flexLines = global::Android.Runtime.JavaList<global::Android.Flexbox.FlexLine>.FromJniHandle (native_flexLines, JniHandleOwnership.DoNotTransfer);
			__this.FlexLines = flexLines;
		}

		/// <summary>
		/// Exposes the Java list of FlexLine objects as IList&lt;FlexLine&gt;. Each read makes a
		/// new call and a new wrapper, so two reads may give different wrapper objects.
		/// </summary>
		public virtual unsafe global::System.Collections.Generic.IList<global::Android.Flexbox.FlexLine> FlexLines {
			[Register ("getFlexLines", "()Ljava/util/List;", "GetGetFlexLinesHandler")]
			get {
				const string __id = "getFlexLines.()Ljava/util/List;";
				// InvokeVirtualObjectMethod returns a local reference, and TransferLocalRef hands
				// that reference to the list wrapper so it is released exactly once.
				return global::Android.Runtime.JavaList<global::Android.Flexbox.FlexLine>.FromJniHandle (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setFlexLines", "(Ljava/util/List;)V", "GetSetFlexLines_Ljava_util_List_Handler")]
			set {
				const string __id = "setFlexLines.(Ljava/util/List;)V";
				// Turns the managed list into a local JNI reference that exists only for this
				// call.
				IntPtr native_value = global::Android.Runtime.JavaList<global::Android.Flexbox.FlexLine>.ToLocalJniHandle (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Runs even if the Java call throws, so the temporary local reference is freed
					// on every path and local references do not pile up across repeated sets.
					JNIEnv.DeleteLocalRef (native_value);
					// Keeps the managed list reachable until the call is done, so nothing behind
					// native_value is collected while Java uses it.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for getFlexLinesInternal, a getter-only member with no setter connector.
		/// </summary>
		static Delegate cb_getFlexLinesInternal;
		static Delegate GetGetFlexLinesInternalHandler ()
		{
			if (cb_getFlexLinesInternal == null)
				cb_getFlexLinesInternal = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GetFlexLinesInternal));
			return cb_getFlexLinesInternal;
		}

		/// <summary>
		/// Converts the property value into a local reference for the Java caller, as the FlexLines
		/// connector does.
		/// </summary>
		static IntPtr n_GetFlexLinesInternal (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Android.Flexbox.FlexLine>.ToLocalJniHandle (__this.FlexLinesInternal);
		}

		/// <summary>
		/// Read-only companion to FlexLines that calls the Java getFlexLinesInternal method. It
		/// follows the same ownership rules: the returned wrapper owns the local reference.
		/// </summary>
		public virtual unsafe global::System.Collections.Generic.IList<global::Android.Flexbox.FlexLine> FlexLinesInternal {
			[Register ("getFlexLinesInternal", "()Ljava/util/List;", "GetGetFlexLinesInternalHandler")]
			get {
				const string __id = "getFlexLinesInternal.()Ljava/util/List;";
				return global::Android.Runtime.JavaList< global::Android.Flexbox.FlexLine>.FromJniHandle (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for the getFlexWrap connector.
		/// </summary>
		static Delegate cb_getFlexWrap;
		static Delegate GetGetFlexWrapHandler ()
		{
			if (cb_getFlexWrap == null)
				cb_getFlexWrap = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetFlexWrap));
			return cb_getFlexWrap;
		}

		static int n_GetFlexWrap (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FlexWrap;
		}

		static Delegate cb_setFlexWrap_I;
		static Delegate GetSetFlexWrap_IHandler ()
		{
			if (cb_setFlexWrap_I == null)
				cb_setFlexWrap_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetFlexWrap_I));
			return cb_setFlexWrap_I;
		}

		/// <summary>
		/// Passes Java's int to the virtual FlexWrap setter.
		/// </summary>
		static void n_SetFlexWrap_I (IntPtr jnienv, IntPtr native__this, int flexWrap)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.FlexWrap = flexWrap;
		}

		/// <summary>
		/// Holds the same Java value that the flexWrap constructor argument sets. Writes go
		/// straight to Java with no validation here.
		/// </summary>
		public virtual unsafe int FlexWrap {
			[Register ("getFlexWrap", "()I", "GetGetFlexWrapHandler")]
			get {
				const string __id = "getFlexWrap.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
			[Register ("setFlexWrap", "(I)V", "GetSetFlexWrap_IHandler")]
			set {
				const string __id = "setFlexWrap.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Delegate cache for isMainAxisDirectionHorizontal. Its Func returns bool because the Java
		/// method returns a boolean.
		/// </summary>
		static Delegate cb_isMainAxisDirectionHorizontal;
		static Delegate GetIsMainAxisDirectionHorizontalHandler ()
		{
			if (cb_isMainAxisDirectionHorizontal == null)
				cb_isMainAxisDirectionHorizontal = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool> (n_IsMainAxisDirectionHorizontal));
			return cb_isMainAxisDirectionHorizontal;
		}

		/// <summary>
		/// Reads the virtual property so that a managed override decides the boolean Java receives.
		/// </summary>
		static bool n_IsMainAxisDirectionHorizontal (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsMainAxisDirectionHorizontal;
		}

		/// <summary>
		/// The descriptor "()Z" marks a boolean return, so InvokeVirtualBooleanMethod is used. The
		/// Java name starts with "is" and the managed property keeps that prefix.
		/// </summary>
		public virtual unsafe bool IsMainAxisDirectionHorizontal {
			[Register ("isMainAxisDirectionHorizontal", "()Z", "GetIsMainAxisDirectionHorizontalHandler")]
			get {
				const string __id = "isMainAxisDirectionHorizontal.()Z";
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
		}

		/// <summary>
		/// Delegate cache for the getJustifyContent connector.
		/// </summary>
		static Delegate cb_getJustifyContent;
		static Delegate GetGetJustifyContentHandler ()
		{
			if (cb_getJustifyContent == null)
				cb_getJustifyContent = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetJustifyContent));
			return cb_getJustifyContent;
		}

		static int n_GetJustifyContent (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.JustifyContent;
		}

		static Delegate cb_setJustifyContent_I;
		static Delegate GetSetJustifyContent_IHandler ()
		{
			if (cb_setJustifyContent_I == null)
				cb_setJustifyContent_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetJustifyContent_I));
			return cb_setJustifyContent_I;
		}

		static void n_SetJustifyContent_I (IntPtr jnienv, IntPtr native__this, int justifyContent)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.JustifyContent = justifyContent;
		}

		/// <summary>
		/// Reads and writes the Java justifyContent value with the same int get and set pattern as
		/// AlignContent.
		/// </summary>
		public virtual unsafe int JustifyContent {
			[Register ("getJustifyContent", "()I", "GetGetJustifyContentHandler")]
			get {
				const string __id = "getJustifyContent.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
			[Register ("setJustifyContent", "(I)V", "GetSetJustifyContent_IHandler")]
			set {
				const string __id = "setJustifyContent.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Delegate cache for getLargestMainSize, read-only.
		/// </summary>
		static Delegate cb_getLargestMainSize;
		static Delegate GetGetLargestMainSizeHandler ()
		{
			if (cb_getLargestMainSize == null)
				cb_getLargestMainSize = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetLargestMainSize));
			return cb_getLargestMainSize;
		}

		static int n_GetLargestMainSize (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LargestMainSize;
		}

		/// <summary>
		/// Read-only int from Java. Because each read is a fresh call, the value can change between
		/// reads as the Java object changes.
		/// </summary>
		public virtual unsafe int LargestMainSize {
			[Register ("getLargestMainSize", "()I", "GetGetLargestMainSizeHandler")]
			get {
				const string __id = "getLargestMainSize.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Delegate cache for the getMaxLine connector.
		/// </summary>
		static Delegate cb_getMaxLine;
		static Delegate GetGetMaxLineHandler ()
		{
			if (cb_getMaxLine == null)
				cb_getMaxLine = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMaxLine));
			return cb_getMaxLine;
		}

		static int n_GetMaxLine (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.MaxLine;
		}

		static Delegate cb_setMaxLine_I;
		static Delegate GetSetMaxLine_IHandler ()
		{
			if (cb_setMaxLine_I == null)
				cb_setMaxLine_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetMaxLine_I));
			return cb_setMaxLine_I;
		}

		static void n_SetMaxLine_I (IntPtr jnienv, IntPtr native__this, int maxLine)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.MaxLine = maxLine;
		}

		/// <summary>
		/// Reads and writes the Java maxLine value. Any value, including a negative one, is
		/// forwarded without checks on the managed side.
		/// </summary>
		public virtual unsafe int MaxLine {
			[Register ("getMaxLine", "()I", "GetGetMaxLineHandler")]
			get {
				const string __id = "getMaxLine.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
			[Register ("setMaxLine", "(I)V", "GetSetMaxLine_IHandler")]
			set {
				const string __id = "setMaxLine.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Delegate cache for getRecycleChildrenOnDetach. Note the Java getter here starts with
		/// "get", not "is", even though it returns a boolean.
		/// </summary>
		static Delegate cb_getRecycleChildrenOnDetach;
		static Delegate GetGetRecycleChildrenOnDetachHandler ()
		{
			if (cb_getRecycleChildrenOnDetach == null)
				cb_getRecycleChildrenOnDetach = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool> (n_GetRecycleChildrenOnDetach));
			return cb_getRecycleChildrenOnDetach;
		}

		static bool n_GetRecycleChildrenOnDetach (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.RecycleChildrenOnDetach;
		}

		static Delegate cb_setRecycleChildrenOnDetach_Z;
		static Delegate GetSetRecycleChildrenOnDetach_ZHandler ()
		{
			if (cb_setRecycleChildrenOnDetach_Z == null)
				cb_setRecycleChildrenOnDetach_Z = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, bool> (n_SetRecycleChildrenOnDetach_Z));
			return cb_setRecycleChildrenOnDetach_Z;
		}

		/// <summary>
		/// Receives a Java boolean and forwards it to the virtual setter.
		/// </summary>
		static void n_SetRecycleChildrenOnDetach_Z (IntPtr jnienv, IntPtr native__this, bool recycleChildrenOnDetach)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RecycleChildrenOnDetach = recycleChildrenOnDetach;
		}

		/// <summary>
		/// Boolean property backed by getRecycleChildrenOnDetach and setRecycleChildrenOnDetach.
		/// The "(Z)V" descriptor marks a single boolean argument.
		/// </summary>
		public virtual unsafe bool RecycleChildrenOnDetach {
			[Register ("getRecycleChildrenOnDetach", "()Z", "GetGetRecycleChildrenOnDetachHandler")]
			get {
				const string __id = "getRecycleChildrenOnDetach.()Z";
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
			[Register ("setRecycleChildrenOnDetach", "(Z)V", "GetSetRecycleChildrenOnDetach_ZHandler")]
			set {
				const string __id = "setRecycleChildrenOnDetach.(Z)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Delegate cache for getSumOfCrossSize, read-only.
		/// </summary>
		static Delegate cb_getSumOfCrossSize;
		static Delegate GetGetSumOfCrossSizeHandler ()
		{
			if (cb_getSumOfCrossSize == null)
				cb_getSumOfCrossSize = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetSumOfCrossSize));
			return cb_getSumOfCrossSize;
		}

		static int n_GetSumOfCrossSize (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.SumOfCrossSize;
		}

		/// <summary>
		/// Read-only int from Java, fetched again on every access.
		/// </summary>
		public virtual unsafe int SumOfCrossSize {
			[Register ("getSumOfCrossSize", "()I", "GetGetSumOfCrossSizeHandler")]
			get {
				const string __id = "getSumOfCrossSize.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Delegate cache for computeScrollVectorForPosition. Its delegate takes the int position
		/// and returns a reference to an android.graphics.PointF.
		/// </summary>
		static Delegate cb_computeScrollVectorForPosition_I;
		static Delegate GetComputeScrollVectorForPosition_IHandler ()
		{
			if (cb_computeScrollVectorForPosition_I == null)
				cb_computeScrollVectorForPosition_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int, IntPtr> (n_ComputeScrollVectorForPosition_I));
			return cb_computeScrollVectorForPosition_I;
		}

		static IntPtr n_ComputeScrollVectorForPosition_I (IntPtr jnienv, IntPtr native__this, int targetPosition)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Turns the managed PointF from the virtual method into a local reference that is
			// returned to Java.
			return JNIEnv.ToLocalJniHandle (__this.ComputeScrollVectorForPosition (targetPosition));
		}

		/// <summary>
		/// Implements the IScrollVectorProvider interface declared on the class, by forwarding the
		/// target position to the Java method of the same name.
		/// </summary>
		[Register ("computeScrollVectorForPosition", "(I)Landroid/graphics/PointF;", "GetComputeScrollVectorForPosition_IHandler")]
		public virtual unsafe global::Android.Graphics.PointF ComputeScrollVectorForPosition (int targetPosition)
		{
			const string __id = "computeScrollVectorForPosition.(I)Landroid/graphics/PointF;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (targetPosition);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// TransferLocalRef gives the returned reference to the PointF wrapper. When Java
			// returns null, the handle is zero and the result is null.
			return global::Java.Lang.Object.GetObject<global::Android.Graphics.PointF> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for findFirstCompletelyVisibleItemPosition.
		/// </summary>
		static Delegate cb_findFirstCompletelyVisibleItemPosition;
		static Delegate GetFindFirstCompletelyVisibleItemPositionHandler ()
		{
			if (cb_findFirstCompletelyVisibleItemPosition == null)
				cb_findFirstCompletelyVisibleItemPosition = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_FindFirstCompletelyVisibleItemPosition));
			return cb_findFirstCompletelyVisibleItemPosition;
		}

		static int n_FindFirstCompletelyVisibleItemPosition (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FindFirstCompletelyVisibleItemPosition ();
		}

		/// <summary>
		/// Returns the int that Java computes. The four Find* methods share this shape and differ
		/// only in the Java method they name.
		/// </summary>
		[Register ("findFirstCompletelyVisibleItemPosition", "()I", "GetFindFirstCompletelyVisibleItemPositionHandler")]
		public virtual unsafe int FindFirstCompletelyVisibleItemPosition ()
		{
			const string __id = "findFirstCompletelyVisibleItemPosition.()I";
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
		}

		static Delegate cb_findFirstVisibleItemPosition;
		static Delegate GetFindFirstVisibleItemPositionHandler ()
		{
			if (cb_findFirstVisibleItemPosition == null)
				cb_findFirstVisibleItemPosition = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_FindFirstVisibleItemPosition));
			return cb_findFirstVisibleItemPosition;
		}

		static int n_FindFirstVisibleItemPosition (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FindFirstVisibleItemPosition ();
		}

		/// <summary>
		/// Same form as the method above, bound to findFirstVisibleItemPosition.
		/// </summary>
		[Register ("findFirstVisibleItemPosition", "()I", "GetFindFirstVisibleItemPositionHandler")]
		public virtual unsafe int FindFirstVisibleItemPosition ()
		{
			const string __id = "findFirstVisibleItemPosition.()I";
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
		}

		static Delegate cb_findLastCompletelyVisibleItemPosition;
		static Delegate GetFindLastCompletelyVisibleItemPositionHandler ()
		{
			if (cb_findLastCompletelyVisibleItemPosition == null)
				cb_findLastCompletelyVisibleItemPosition = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_FindLastCompletelyVisibleItemPosition));
			return cb_findLastCompletelyVisibleItemPosition;
		}

		static int n_FindLastCompletelyVisibleItemPosition (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FindLastCompletelyVisibleItemPosition ();
		}

		/// <summary>
		/// Same form, bound to findLastCompletelyVisibleItemPosition.
		/// </summary>
		[Register ("findLastCompletelyVisibleItemPosition", "()I", "GetFindLastCompletelyVisibleItemPositionHandler")]
		public virtual unsafe int FindLastCompletelyVisibleItemPosition ()
		{
			const string __id = "findLastCompletelyVisibleItemPosition.()I";
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
		}

		static Delegate cb_findLastVisibleItemPosition;
		static Delegate GetFindLastVisibleItemPositionHandler ()
		{
			if (cb_findLastVisibleItemPosition == null)
				cb_findLastVisibleItemPosition = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_FindLastVisibleItemPosition));
			return cb_findLastVisibleItemPosition;
		}

		static int n_FindLastVisibleItemPosition (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FindLastVisibleItemPosition ();
		}

		/// <summary>
		/// Same form, bound to findLastVisibleItemPosition.
		/// </summary>
		[Register ("findLastVisibleItemPosition", "()I", "GetFindLastVisibleItemPositionHandler")]
		public virtual unsafe int FindLastVisibleItemPosition ()
		{
			const string __id = "findLastVisibleItemPosition.()I";
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
		}

		/// <summary>
		/// Delegate cache for generateDefaultLayoutParams. Its delegate returns the reference of a
		/// new layout-params object.
		/// </summary>
		static Delegate cb_generateDefaultLayoutParams;
		static Delegate GetGenerateDefaultLayoutParamsHandler ()
		{
			if (cb_generateDefaultLayoutParams == null)
				cb_generateDefaultLayoutParams = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GenerateDefaultLayoutParams));
			return cb_generateDefaultLayoutParams;
		}

		static IntPtr n_GenerateDefaultLayoutParams (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GenerateDefaultLayoutParams ());
		}

		/// <summary>
		/// Overrides the base LayoutManager member, so code holding a base-class reference also
		/// reaches the Java implementation. The static return type is the RecyclerView base
		/// LayoutParams.
		/// </summary>
		[Register ("generateDefaultLayoutParams", "()Landroidx/recyclerview/widget/RecyclerView$LayoutParams;", "GetGenerateDefaultLayoutParamsHandler")]
		public override unsafe global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams GenerateDefaultLayoutParams ()
		{
			const string __id = "generateDefaultLayoutParams.()Landroidx/recyclerview/widget/RecyclerView$LayoutParams;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// The wrapper takes over the returned local reference, and GetObject creates the
			// managed wrapper for it.
			return global::Java.Lang.Object.GetObject<global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for getChildHeightMeasureSpec. It takes three ints and returns an int,
		/// which is why the Func has six type parameters: JNIEnv, receiver, three arguments and the
		/// result.
		/// </summary>
		static Delegate cb_getChildHeightMeasureSpec_III;
		static Delegate GetGetChildHeightMeasureSpec_IIIHandler ()
		{
			if (cb_getChildHeightMeasureSpec_III == null)
				cb_getChildHeightMeasureSpec_III = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int, int, int, int> (n_GetChildHeightMeasureSpec_III));
			return cb_getChildHeightMeasureSpec_III;
		}

		static int n_GetChildHeightMeasureSpec_III (IntPtr jnienv, IntPtr native__this, int heightSpec, int padding, int childDimension)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.GetChildHeightMeasureSpec (heightSpec, padding, childDimension);
		}

		/// <summary>
		/// "(III)I" means three int arguments and an int return. They go in the order heightSpec,
		/// padding, childDimension, and all three are forwarded unchanged.
		/// </summary>
		[Register ("getChildHeightMeasureSpec", "(III)I", "GetGetChildHeightMeasureSpec_IIIHandler")]
		public virtual unsafe int GetChildHeightMeasureSpec (int heightSpec, int padding, int childDimension)
		{
			const string __id = "getChildHeightMeasureSpec.(III)I";
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (heightSpec);
			__args [1] = new JniArgumentValue (padding);
			__args [2] = new JniArgumentValue (childDimension);
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
		}

		static Delegate cb_getChildWidthMeasureSpec_III;
		static Delegate GetGetChildWidthMeasureSpec_IIIHandler ()
		{
			if (cb_getChildWidthMeasureSpec_III == null)
				cb_getChildWidthMeasureSpec_III = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int, int, int, int> (n_GetChildWidthMeasureSpec_III));
			return cb_getChildWidthMeasureSpec_III;
		}

		static int n_GetChildWidthMeasureSpec_III (IntPtr jnienv, IntPtr native__this, int widthSpec, int padding, int childDimension)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.GetChildWidthMeasureSpec (widthSpec, padding, childDimension);
		}

		/// <summary>
		/// Width counterpart of the method above, bound to getChildWidthMeasureSpec with the same
		/// slot order.
		/// </summary>
		[Register ("getChildWidthMeasureSpec", "(III)I", "GetGetChildWidthMeasureSpec_IIIHandler")]
		public virtual unsafe int GetChildWidthMeasureSpec (int widthSpec, int padding, int childDimension)
		{
			const string __id = "getChildWidthMeasureSpec.(III)I";
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (widthSpec);
			__args [1] = new JniArgumentValue (padding);
			__args [2] = new JniArgumentValue (childDimension);
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for getDecorationLengthCrossAxis, which takes a View and returns an int.
		/// </summary>
		static Delegate cb_getDecorationLengthCrossAxis_Landroid_view_View_;
		static Delegate GetGetDecorationLengthCrossAxis_Landroid_view_View_Handler ()
		{
			if (cb_getDecorationLengthCrossAxis_Landroid_view_View_ == null)
				cb_getDecorationLengthCrossAxis_Landroid_view_View_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int> (n_GetDecorationLengthCrossAxis_Landroid_view_View_));
			return cb_getDecorationLengthCrossAxis_Landroid_view_View_;
		}

		static int n_GetDecorationLengthCrossAxis_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_view)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming View without taking ownership, because the reference belongs to
			// the JNI caller.
			var view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, JniHandleOwnership.DoNotTransfer);
			return __this.GetDecorationLengthCrossAxis (view);
		}

		/// <summary>
		/// Forwards the view to Java and returns its int result. A null view is passed as a Java
		/// null.
		/// </summary>
		[Register ("getDecorationLengthCrossAxis", "(Landroid/view/View;)I", "GetGetDecorationLengthCrossAxis_Landroid_view_View_Handler")]
		public virtual unsafe int GetDecorationLengthCrossAxis (global::Android.Views.View view)
		{
			const string __id = "getDecorationLengthCrossAxis.(Landroid/view/View;)I";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((view == null) ? IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (view);
			}
		}

		/// <summary>
		/// Delegate cache for getDecorationLengthMainAxis, which takes a View and two ints.
		/// </summary>
		static Delegate cb_getDecorationLengthMainAxis_Landroid_view_View_II;
		static Delegate GetGetDecorationLengthMainAxis_Landroid_view_View_IIHandler ()
		{
			if (cb_getDecorationLengthMainAxis_Landroid_view_View_II == null)
				cb_getDecorationLengthMainAxis_Landroid_view_View_II = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int, int, int> (n_GetDecorationLengthMainAxis_Landroid_view_View_II));
			return cb_getDecorationLengthMainAxis_Landroid_view_View_II;
		}

		static int n_GetDecorationLengthMainAxis_Landroid_view_View_II (IntPtr jnienv, IntPtr native__this, IntPtr native_view, int index, int indexInFlexLine)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, JniHandleOwnership.DoNotTransfer);
			return __this.GetDecorationLengthMainAxis (view, index, indexInFlexLine);
		}

		/// <summary>
		/// Forwards the view, its index and its position inside the flex line, in that order, to
		/// Java. The view is kept alive in the finally block until the call returns.
		/// </summary>
		[Register ("getDecorationLengthMainAxis", "(Landroid/view/View;II)I", "GetGetDecorationLengthMainAxis_Landroid_view_View_IIHandler")]
		public virtual unsafe int GetDecorationLengthMainAxis (global::Android.Views.View view, int index, int indexInFlexLine)
		{
			const string __id = "getDecorationLengthMainAxis.(Landroid/view/View;II)I";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((view == null) ? IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				__args [1] = new JniArgumentValue (index);
				__args [2] = new JniArgumentValue (indexInFlexLine);
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (view);
			}
		}

		/// <summary>
		/// Delegate cache for getFlexItemAt, which returns a View reference.
		/// </summary>
		static Delegate cb_getFlexItemAt_I;
		static Delegate GetGetFlexItemAt_IHandler ()
		{
			if (cb_getFlexItemAt_I == null)
				cb_getFlexItemAt_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int, IntPtr> (n_GetFlexItemAt_I));
			return cb_getFlexItemAt_I;
		}

		static IntPtr n_GetFlexItemAt_I (IntPtr jnienv, IntPtr native__this, int index)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetFlexItemAt (index));
		}

		/// <summary>
		/// The index is passed to Java as given, with no bounds check made here. The View that
		/// comes back is wrapped with ownership of its local reference.
		/// </summary>
		[Register ("getFlexItemAt", "(I)Landroid/view/View;", "GetGetFlexItemAt_IHandler")]
		public virtual unsafe global::Android.Views.View GetFlexItemAt (int index)
		{
			const string __id = "getFlexItemAt.(I)Landroid/view/View;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (index);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			return global::Java.Lang.Object.GetObject<global::Android.Views.View> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_getReorderedFlexItemAt_I;
		static Delegate GetGetReorderedFlexItemAt_IHandler ()
		{
			if (cb_getReorderedFlexItemAt_I == null)
				cb_getReorderedFlexItemAt_I = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int, IntPtr> (n_GetReorderedFlexItemAt_I));
			return cb_getReorderedFlexItemAt_I;
		}

		static IntPtr n_GetReorderedFlexItemAt_I (IntPtr jnienv, IntPtr native__this, int index)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetReorderedFlexItemAt (index));
		}

		/// <summary>
		/// Same form as GetFlexItemAt, but calls the Java getReorderedFlexItemAt method.
		/// </summary>
		[Register ("getReorderedFlexItemAt", "(I)Landroid/view/View;", "GetGetReorderedFlexItemAt_IHandler")]
		public virtual unsafe global::Android.Views.View GetReorderedFlexItemAt (int index)
		{
			const string __id = "getReorderedFlexItemAt.(I)Landroid/view/View;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (index);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			return global::Java.Lang.Object.GetObject<global::Android.Views.View> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for onNewFlexItemAdded, a void method taking a View, two ints and a
		/// FlexLine.
		/// </summary>
		static Delegate cb_onNewFlexItemAdded_Landroid_view_View_IILcom_google_android_flexbox_FlexLine_;
		static Delegate GetOnNewFlexItemAdded_Landroid_view_View_IILcom_google_android_flexbox_FlexLine_Handler ()
		{
			if (cb_onNewFlexItemAdded_Landroid_view_View_IILcom_google_android_flexbox_FlexLine_ == null)
				cb_onNewFlexItemAdded_Landroid_view_View_IILcom_google_android_flexbox_FlexLine_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr, int, int, IntPtr> (n_OnNewFlexItemAdded_Landroid_view_View_IILcom_google_android_flexbox_FlexLine_));
			return cb_onNewFlexItemAdded_Landroid_view_View_IILcom_google_android_flexbox_FlexLine_;
		}

		/// <summary>
		/// Wraps both incoming object references without taking ownership and calls the virtual
		/// method, so a subclass override sees the view and line Java passed.
		/// </summary>
		static void n_OnNewFlexItemAdded_Landroid_view_View_IILcom_google_android_flexbox_FlexLine_ (IntPtr jnienv, IntPtr native__this, IntPtr native_view, int index, int indexInFlexLine, IntPtr native_flexLine)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, JniHandleOwnership.DoNotTransfer);
			var flexLine = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexLine> (native_flexLine, JniHandleOwnership.DoNotTransfer);
			__this.OnNewFlexItemAdded (view, index, indexInFlexLine, flexLine);
		}

		/// <summary>
		/// Slot order is view, index, indexInFlexLine, flexLine, matching
		/// "(Landroid/view/View;IILcom/google/android/flexbox/FlexLine;)V".
		/// </summary>
		[Register ("onNewFlexItemAdded", "(Landroid/view/View;IILcom/google/android/flexbox/FlexLine;)V", "GetOnNewFlexItemAdded_Landroid_view_View_IILcom_google_android_flexbox_FlexLine_Handler")]
		public virtual unsafe void OnNewFlexItemAdded (global::Android.Views.View view, int index, int indexInFlexLine, global::Android.Flexbox.FlexLine flexLine)
		{
			const string __id = "onNewFlexItemAdded.(Landroid/view/View;IILcom/google/android/flexbox/FlexLine;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((view == null) ? IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				__args [1] = new JniArgumentValue (index);
				__args [2] = new JniArgumentValue (indexInFlexLine);
				__args [3] = new JniArgumentValue ((flexLine == null) ? IntPtr.Zero : ((global::Java.Lang.Object) flexLine).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Both object arguments are kept alive, because the Java call uses their handles.
				global::System.GC.KeepAlive (view);
				global::System.GC.KeepAlive (flexLine);
			}
		}

		static Delegate cb_onNewFlexLineAdded_Lcom_google_android_flexbox_FlexLine_;
		static Delegate GetOnNewFlexLineAdded_Lcom_google_android_flexbox_FlexLine_Handler ()
		{
			if (cb_onNewFlexLineAdded_Lcom_google_android_flexbox_FlexLine_ == null)
				cb_onNewFlexLineAdded_Lcom_google_android_flexbox_FlexLine_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_OnNewFlexLineAdded_Lcom_google_android_flexbox_FlexLine_));
			return cb_onNewFlexLineAdded_Lcom_google_android_flexbox_FlexLine_;
		}

		static void n_OnNewFlexLineAdded_Lcom_google_android_flexbox_FlexLine_ (IntPtr jnienv, IntPtr native__this, IntPtr native_flexLine)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var flexLine = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexLine> (native_flexLine, JniHandleOwnership.DoNotTransfer);
			__this.OnNewFlexLineAdded (flexLine);
		}

		/// <summary>
		/// Forwards one FlexLine to the Java method. Overriding it in a subclass also catches calls
		/// that come from Java, through the connector above.
		/// </summary>
		[Register ("onNewFlexLineAdded", "(Lcom/google/android/flexbox/FlexLine;)V", "GetOnNewFlexLineAdded_Lcom_google_android_flexbox_FlexLine_Handler")]
		public virtual unsafe void OnNewFlexLineAdded (global::Android.Flexbox.FlexLine flexLine)
		{
			const string __id = "onNewFlexLineAdded.(Lcom/google/android/flexbox/FlexLine;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((flexLine == null) ? IntPtr.Zero : ((global::Java.Lang.Object) flexLine).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (flexLine);
			}
		}

		/// <summary>
		/// Delegate cache for updateViewCache, which takes an int position and a View.
		/// </summary>
		static Delegate cb_updateViewCache_ILandroid_view_View_;
		static Delegate GetUpdateViewCache_ILandroid_view_View_Handler ()
		{
			if (cb_updateViewCache_ILandroid_view_View_ == null)
				cb_updateViewCache_ILandroid_view_View_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int, IntPtr> (n_UpdateViewCache_ILandroid_view_View_));
			return cb_updateViewCache_ILandroid_view_View_;
		}

		static void n_UpdateViewCache_ILandroid_view_View_ (IntPtr jnienv, IntPtr native__this, int position, IntPtr native_view)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, JniHandleOwnership.DoNotTransfer);
			__this.UpdateViewCache (position, view);
		}

		/// <summary>
		/// The position goes in the first slot and the view in the second, matching
		/// "(ILandroid/view/View;)V".
		/// </summary>
		[Register ("updateViewCache", "(ILandroid/view/View;)V", "GetUpdateViewCache_ILandroid_view_View_Handler")]
		public virtual unsafe void UpdateViewCache (int position, global::Android.Views.View view)
		{
			const string __id = "updateViewCache.(ILandroid/view/View;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (position);
				__args [1] = new JniArgumentValue ((view == null) ? IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (view);
			}
		}
		/// <summary>
		/// Gives the base Java.Lang.Object machinery the same member table that every call in this
		/// class uses.
		/// </summary>
		public override Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
		/// <summary>
		/// A single table is shared by all instances and built when the type initializes. The Java
		/// class name given here must match the one in the Register attribute on the class, or
		/// member lookups would go to a different class.
		/// </summary>
		internal static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/google/android/flexbox/FlexboxLayoutManager", typeof (FlexboxLayoutManager));
		// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxLayoutManager.LayoutParams']"
		[global::Android.Runtime.Register ("com/google/android/flexbox/FlexboxLayoutManager$LayoutParams", DoNotGenerateAcw=true)]
		public class LayoutParams : global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams
		{
			/// <summary>
			/// Constants that mirror static Java fields; each Register attribute ties a constant to
			/// its Java field name. C# const values are copied into calling code when it compiles,
			/// so a changed value only takes effect after callers are rebuilt.
			/// </summary>
			public static class InterfaceConsts {
				/// <summary>
				/// The default flex basis is a negative percentage, -1f, which sets it apart from
				/// any real percentage from 0 upward.
				/// </summary>
				[global::Android.Runtime.Register ("FLEX_BASIS_PERCENT_DEFAULT")]
				public const float FlexBasisPercentDefault = -1f;
				[global::Android.Runtime.Register ("FLEX_GROW_DEFAULT")]
				public const float FlexGrowDefault = (float) 0;
				[global::Android.Runtime.Register ("FLEX_SHRINK_DEFAULT")]
				public const float FlexShrinkDefault = (float) 1;
				/// <summary>
				/// FlexShrinkNotSet and FlexGrowDefault are both 0, while FlexShrinkDefault is 1,
				/// so a shrink value of 0 cannot be told apart from "not set" by value alone.
				/// </summary>
				[global::Android.Runtime.Register ("FLEX_SHRINK_NOT_SET")]
				public const float FlexShrinkNotSet = (float) 0;
				[global::Android.Runtime.Register ("MAX_SIZE")]
				public const int MaxSize = 16777215;
				[global::Android.Runtime.Register ("ORDER_DEFAULT")]
				public const int OrderDefault = 1;
			}

			/// <summary>
			/// JNI class reference for the nested Java class "FlexboxLayoutManager$LayoutParams",
			/// read through this type's own _members table.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Like the outer class, the nested class reports its own Java class and managed type
			/// for the runtime's exact-type check.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java layout-params object. The transfer value decides whether the
			/// wrapper takes over the reference.
			/// </summary>
			protected LayoutParams (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Builds the Java object from a Context and an AttributeSet. Either may be null and is
			/// then passed as a Java null.
			/// </summary>
			[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
			public unsafe LayoutParams (global::Android.Content.Context c, global::Android.Util.IAttributeSet attrs)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue ((c == null) ? IntPtr.Zero : ((global::Java.Lang.Object) c).Handle);
					__args [1] = new JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (c);
					global::System.GC.KeepAlive (attrs);
				}
			}

			[Register (".ctor", "(Landroid/os/Parcel;)V", "")]
			protected unsafe LayoutParams (global::Android.OS.Parcel @in)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "(Landroid/os/Parcel;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((@in == null) ? IntPtr.Zero : ((global::Java.Lang.Object) @in).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (@in);
				}
			}

			/// <summary>
			/// Copy constructors for several source types follow. C# picks the overload by the
			/// argument's static type, so a variable declared as ViewGroup.LayoutParams selects
			/// this one even when it holds a more derived object.
			/// </summary>
			[Register (".ctor", "(Landroid/view/ViewGroup$LayoutParams;)V", "")]
			public unsafe LayoutParams (global::Android.Views.ViewGroup.LayoutParams source)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "(Landroid/view/ViewGroup$LayoutParams;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((source == null) ? IntPtr.Zero : ((global::Java.Lang.Object) source).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (source);
				}
			}

			/// <summary>
			/// Chosen when the argument's static type is MarginLayoutParams, and it calls the Java
			/// constructor that takes that type.
			/// </summary>
			[Register (".ctor", "(Landroid/view/ViewGroup$MarginLayoutParams;)V", "")]
			public unsafe LayoutParams (global::Android.Views.ViewGroup.MarginLayoutParams source)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "(Landroid/view/ViewGroup$MarginLayoutParams;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((source == null) ? IntPtr.Zero : ((global::Java.Lang.Object) source).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (source);
				}
			}

			/// <summary>
			/// Chosen for an argument typed as RecyclerView.LayoutParams.
			/// </summary>
			[Register (".ctor", "(Landroidx/recyclerview/widget/RecyclerView$LayoutParams;)V", "")]
			public unsafe LayoutParams (global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams source)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "(Landroidx/recyclerview/widget/RecyclerView$LayoutParams;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((source == null) ? IntPtr.Zero : ((global::Java.Lang.Object) source).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (source);
				}
			}

			/// <summary>
			/// Chosen for an argument already typed as this class. The "$" in the descriptor is how
			/// JNI names a nested Java class.
			/// </summary>
			[Register (".ctor", "(Lcom/google/android/flexbox/FlexboxLayoutManager$LayoutParams;)V", "")]
			public unsafe LayoutParams (global::Android.Flexbox.FlexboxLayoutManager.LayoutParams source)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "(Lcom/google/android/flexbox/FlexboxLayoutManager$LayoutParams;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((source == null) ? IntPtr.Zero : ((global::Java.Lang.Object) source).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (source);
				}
			}

			/// <summary>
			/// Width and height are plain ints, so there is no reference to keep alive and the
			/// finally block below is empty.
			/// </summary>
			[Register (".ctor", "(II)V", "")]
			public unsafe LayoutParams (int width, int height)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "(II)V";
				try {
						JniArgumentValue* __args = stackalloc JniArgumentValue [2];
						__args [0] = new JniArgumentValue (width);
						__args [1] = new JniArgumentValue (height);
						var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
						SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
						_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
				}
			}

			/// <summary>
			/// Delegate cache for the getAlignSelf connector on the nested class. Nested connectors
			/// look up peers as FlexboxLayoutManager.LayoutParams.
			/// </summary>
			static Delegate cb_getAlignSelf;
			static Delegate GetGetAlignSelfHandler ()
			{
				if (cb_getAlignSelf == null)
					cb_getAlignSelf = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetAlignSelf));
				return cb_getAlignSelf;
			}

			static int n_GetAlignSelf (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.AlignSelf;
			}

			static Delegate cb_setAlignSelf_I;
			static Delegate GetSetAlignSelf_IHandler ()
			{
				if (cb_setAlignSelf_I == null)
					cb_setAlignSelf_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetAlignSelf_I));
				return cb_setAlignSelf_I;
			}

			static void n_SetAlignSelf_I (IntPtr jnienv, IntPtr native__this, int alignSelf)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.AlignSelf = alignSelf;
			}

			/// <summary>
			/// A per-item int read and written through the Java getAlignSelf and setAlignSelf
			/// methods.
			/// </summary>
			public virtual unsafe int AlignSelf {
				[Register ("getAlignSelf", "()I", "GetGetAlignSelfHandler")]
				get {
					const string __id = "getAlignSelf.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
				[Register ("setAlignSelf", "(I)V", "GetSetAlignSelf_IHandler")]
				set {
					const string __id = "setAlignSelf.(I)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			/// <summary>
			/// Reads the Java static field CREATOR on every access. The field id joins the field
			/// name and its type descriptor with a dot.
			/// </summary>
			[Register ("CREATOR")]
			public static global::Android.OS.IParcelableCreator Creator {
				get {
					const string __id = "CREATOR.Landroid/os/Parcelable$Creator;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					// The wrapper takes over the local reference that the static field read
					// returned.
					return global::Java.Lang.Object.GetObject<global::Android.OS.IParcelableCreator> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Delegate cache for getFlexBasisPercent; the Func returns float because the Java
			/// method returns a float.
			/// </summary>
			static Delegate cb_getFlexBasisPercent;
			static Delegate GetGetFlexBasisPercentHandler ()
			{
				if (cb_getFlexBasisPercent == null)
					cb_getFlexBasisPercent = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, float> (n_GetFlexBasisPercent));
				return cb_getFlexBasisPercent;
			}

			static float n_GetFlexBasisPercent (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.FlexBasisPercent;
			}

			static Delegate cb_setFlexBasisPercent_F;
			static Delegate GetSetFlexBasisPercent_FHandler ()
			{
				if (cb_setFlexBasisPercent_F == null)
					cb_setFlexBasisPercent_F = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, float> (n_SetFlexBasisPercent_F));
				return cb_setFlexBasisPercent_F;
			}

			static void n_SetFlexBasisPercent_F (IntPtr jnienv, IntPtr native__this, float flexBasisPercent)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.FlexBasisPercent = flexBasisPercent;
			}

			/// <summary>
			/// "()F" marks a Java float, which maps to System.Single, hence
			/// InvokeVirtualSingleMethod. InterfaceConsts.FlexBasisPercentDefault gives the -1f
			/// default value.
			/// </summary>
			public virtual unsafe float FlexBasisPercent {
				[Register ("getFlexBasisPercent", "()F", "GetGetFlexBasisPercentHandler")]
				get {
					const string __id = "getFlexBasisPercent.()F";
					return _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
				}
				[Register ("setFlexBasisPercent", "(F)V", "GetSetFlexBasisPercent_FHandler")]
				set {
					const string __id = "setFlexBasisPercent.(F)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			/// <summary>
			/// Delegate cache for getFlexGrow.
			/// </summary>
			static Delegate cb_getFlexGrow;
			static Delegate GetGetFlexGrowHandler ()
			{
				if (cb_getFlexGrow == null)
					cb_getFlexGrow = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, float> (n_GetFlexGrow));
				return cb_getFlexGrow;
			}

			static float n_GetFlexGrow (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.FlexGrow;
			}

			static Delegate cb_setFlexGrow_F;
			static Delegate GetSetFlexGrow_FHandler ()
			{
				if (cb_setFlexGrow_F == null)
					cb_setFlexGrow_F = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, float> (n_SetFlexGrow_F));
				return cb_setFlexGrow_F;
			}

			static void n_SetFlexGrow_F (IntPtr jnienv, IntPtr native__this, float flexGrow)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.FlexGrow = flexGrow;
			}

			/// <summary>
			/// Float property backed by getFlexGrow and setFlexGrow.
			/// InterfaceConsts.FlexGrowDefault is 0.
			/// </summary>
			public virtual unsafe float FlexGrow {
				[Register ("getFlexGrow", "()F", "GetGetFlexGrowHandler")]
				get {
					const string __id = "getFlexGrow.()F";
					return _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
				}
				[Register ("setFlexGrow", "(F)V", "GetSetFlexGrow_FHandler")]
				set {
					const string __id = "setFlexGrow.(F)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			/// <summary>
			/// Delegate cache for getFlexShrink.
			/// </summary>
			static Delegate cb_getFlexShrink;
			static Delegate GetGetFlexShrinkHandler ()
			{
				if (cb_getFlexShrink == null)
					cb_getFlexShrink = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, float> (n_GetFlexShrink));
				return cb_getFlexShrink;
			}

			static float n_GetFlexShrink (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.FlexShrink;
			}

			static Delegate cb_setFlexShrink_F;
			static Delegate GetSetFlexShrink_FHandler ()
			{
				if (cb_setFlexShrink_F == null)
					cb_setFlexShrink_F = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, float> (n_SetFlexShrink_F));
				return cb_setFlexShrink_F;
			}

			static void n_SetFlexShrink_F (IntPtr jnienv, IntPtr native__this, float flexShrink)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.FlexShrink = flexShrink;
			}

			/// <summary>
			/// Float property backed by getFlexShrink and setFlexShrink.
			/// InterfaceConsts.FlexShrinkDefault is 1.
			/// </summary>
			public virtual unsafe float FlexShrink {
				[Register ("getFlexShrink", "()F", "GetGetFlexShrinkHandler")]
				get {
					const string __id = "getFlexShrink.()F";
					return _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
				}
				[Register ("setFlexShrink", "(F)V", "GetSetFlexShrink_FHandler")]
				set {
					const string __id = "setFlexShrink.(F)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			/// <summary>
			/// Delegate cache for getHeight on the nested class.
			/// </summary>
			static Delegate cb_getHeight;
			static Delegate GetGetHeightHandler ()
			{
				if (cb_getHeight == null)
					cb_getHeight = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetHeight));
				return cb_getHeight;
			}

			static int n_GetHeight (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.Height;
			}

			static Delegate cb_setHeight_I;
			static Delegate GetSetHeight_IHandler ()
			{
				if (cb_setHeight_I == null)
					cb_setHeight_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetHeight_I));
				return cb_setHeight_I;
			}

			static void n_SetHeight_I (IntPtr jnienv, IntPtr native__this, int height)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Height = height;
			}

			/// <summary>
			/// Reads and writes through the Java getHeight and setHeight methods, so any logic in
			/// those methods applies to every access.
			/// </summary>
			public virtual unsafe int Height {
				[Register ("getHeight", "()I", "GetGetHeightHandler")]
				get {
					const string __id = "getHeight.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
				[Register ("setHeight", "(I)V", "GetSetHeight_IHandler")]
				set {
					const string __id = "setHeight.(I)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			/// <summary>
			/// Delegate cache for getMarginBottom. The four margin properties have getters only, so
			/// none has a setter connector.
			/// </summary>
			static Delegate cb_getMarginBottom;
			static Delegate GetGetMarginBottomHandler ()
			{
				if (cb_getMarginBottom == null)
					cb_getMarginBottom = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMarginBottom));
				return cb_getMarginBottom;
			}

			static int n_GetMarginBottom (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.MarginBottom;
			}

			/// <summary>
			/// Read-only from this wrapper. Margins can only be changed through other members that
			/// are not declared in this class.
			/// </summary>
			public virtual unsafe int MarginBottom {
				[Register ("getMarginBottom", "()I", "GetGetMarginBottomHandler")]
				get {
					const string __id = "getMarginBottom.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
			}

			static Delegate cb_getMarginLeft;
			static Delegate GetGetMarginLeftHandler ()
			{
				if (cb_getMarginLeft == null)
					cb_getMarginLeft = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMarginLeft));
				return cb_getMarginLeft;
			}

			static int n_GetMarginLeft (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.MarginLeft;
			}

			/// <summary>
			/// Read-only left margin from getMarginLeft.
			/// </summary>
			public virtual unsafe int MarginLeft {
				[Register ("getMarginLeft", "()I", "GetGetMarginLeftHandler")]
				get {
					const string __id = "getMarginLeft.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
			}

			static Delegate cb_getMarginRight;
			static Delegate GetGetMarginRightHandler ()
			{
				if (cb_getMarginRight == null)
					cb_getMarginRight = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMarginRight));
				return cb_getMarginRight;
			}

			static int n_GetMarginRight (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.MarginRight;
			}

			/// <summary>
			/// Read-only right margin from getMarginRight.
			/// </summary>
			public virtual unsafe int MarginRight {
				[Register ("getMarginRight", "()I", "GetGetMarginRightHandler")]
				get {
					const string __id = "getMarginRight.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
			}

			static Delegate cb_getMarginTop;
			static Delegate GetGetMarginTopHandler ()
			{
				if (cb_getMarginTop == null)
					cb_getMarginTop = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMarginTop));
				return cb_getMarginTop;
			}

			static int n_GetMarginTop (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.MarginTop;
			}

			/// <summary>
			/// Read-only top margin from getMarginTop.
			/// </summary>
			public virtual unsafe int MarginTop {
				[Register ("getMarginTop", "()I", "GetGetMarginTopHandler")]
				get {
					const string __id = "getMarginTop.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
			}

			/// <summary>
			/// Delegate cache for getMaxHeight.
			/// </summary>
			static Delegate cb_getMaxHeight;
			static Delegate GetGetMaxHeightHandler ()
			{
				if (cb_getMaxHeight == null)
					cb_getMaxHeight = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMaxHeight));
				return cb_getMaxHeight;
			}

			static int n_GetMaxHeight (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.MaxHeight;
			}

			static Delegate cb_setMaxHeight_I;
			static Delegate GetSetMaxHeight_IHandler ()
			{
				if (cb_setMaxHeight_I == null)
					cb_setMaxHeight_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetMaxHeight_I));
				return cb_setMaxHeight_I;
			}

			static void n_SetMaxHeight_I (IntPtr jnienv, IntPtr native__this, int maxHeight)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.MaxHeight = maxHeight;
			}

			/// <summary>
			/// Int property backed by getMaxHeight and setMaxHeight. No check here that it stays at
			/// or above MinHeight.
			/// </summary>
			public virtual unsafe int MaxHeight {
				[Register ("getMaxHeight", "()I", "GetGetMaxHeightHandler")]
				get {
					const string __id = "getMaxHeight.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
				[Register ("setMaxHeight", "(I)V", "GetSetMaxHeight_IHandler")]
				set {
					const string __id = "setMaxHeight.(I)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			static Delegate cb_getMaxWidth;
			static Delegate GetGetMaxWidthHandler ()
			{
				if (cb_getMaxWidth == null)
					cb_getMaxWidth = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMaxWidth));
				return cb_getMaxWidth;
			}

			static int n_GetMaxWidth (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.MaxWidth;
			}

			static Delegate cb_setMaxWidth_I;
			static Delegate GetSetMaxWidth_IHandler ()
			{
				if (cb_setMaxWidth_I == null)
					cb_setMaxWidth_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetMaxWidth_I));
				return cb_setMaxWidth_I;
			}

			static void n_SetMaxWidth_I (IntPtr jnienv, IntPtr native__this, int maxWidth)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.MaxWidth = maxWidth;
			}

			/// <summary>
			/// Int property backed by getMaxWidth and setMaxWidth. It has the same int range as the
			/// other size properties and is not checked here.
			/// </summary>
			public virtual unsafe int MaxWidth {
				[Register ("getMaxWidth", "()I", "GetGetMaxWidthHandler")]
				get {
					const string __id = "getMaxWidth.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
				[Register ("setMaxWidth", "(I)V", "GetSetMaxWidth_IHandler")]
				set {
					const string __id = "setMaxWidth.(I)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			static Delegate cb_getMinHeight;
			static Delegate GetGetMinHeightHandler ()
			{
				if (cb_getMinHeight == null)
					cb_getMinHeight = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMinHeight));
				return cb_getMinHeight;
			}

			static int n_GetMinHeight (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.MinHeight;
			}

			static Delegate cb_setMinHeight_I;
			static Delegate GetSetMinHeight_IHandler ()
			{
				if (cb_setMinHeight_I == null)
					cb_setMinHeight_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetMinHeight_I));
				return cb_setMinHeight_I;
			}

			static void n_SetMinHeight_I (IntPtr jnienv, IntPtr native__this, int minHeight)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.MinHeight = minHeight;
			}

			/// <summary>
			/// Int property backed by getMinHeight and setMinHeight.
			/// </summary>
			public virtual unsafe int MinHeight {
				[Register ("getMinHeight", "()I", "GetGetMinHeightHandler")]
				get {
					const string __id = "getMinHeight.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
				[Register ("setMinHeight", "(I)V", "GetSetMinHeight_IHandler")]
				set {
					const string __id = "setMinHeight.(I)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			static Delegate cb_getMinWidth;
			static Delegate GetGetMinWidthHandler ()
			{
				if (cb_getMinWidth == null)
					cb_getMinWidth = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetMinWidth));
				return cb_getMinWidth;
			}

			static int n_GetMinWidth (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.MinWidth;
			}

			static Delegate cb_setMinWidth_I;
			static Delegate GetSetMinWidth_IHandler ()
			{
				if (cb_setMinWidth_I == null)
					cb_setMinWidth_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetMinWidth_I));
				return cb_setMinWidth_I;
			}

			static void n_SetMinWidth_I (IntPtr jnienv, IntPtr native__this, int minWidth)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.MinWidth = minWidth;
			}

			/// <summary>
			/// Int property backed by getMinWidth and setMinWidth.
			/// </summary>
			public virtual unsafe int MinWidth {
				[Register ("getMinWidth", "()I", "GetGetMinWidthHandler")]
				get {
					const string __id = "getMinWidth.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
				[Register ("setMinWidth", "(I)V", "GetSetMinWidth_IHandler")]
				set {
					const string __id = "setMinWidth.(I)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			static Delegate cb_getOrder;
			static Delegate GetGetOrderHandler ()
			{
				if (cb_getOrder == null)
					cb_getOrder = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetOrder));
				return cb_getOrder;
			}

			static int n_GetOrder (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.Order;
			}

			static Delegate cb_setOrder_I;
			static Delegate GetSetOrder_IHandler ()
			{
				if (cb_setOrder_I == null)
					cb_setOrder_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetOrder_I));
				return cb_setOrder_I;
			}

			static void n_SetOrder_I (IntPtr jnienv, IntPtr native__this, int order)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Order = order;
			}

			/// <summary>
			/// Int property backed by getOrder and setOrder. InterfaceConsts.OrderDefault is 1.
			/// </summary>
			public virtual unsafe int Order {
				[Register ("getOrder", "()I", "GetGetOrderHandler")]
				get {
					const string __id = "getOrder.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
				[Register ("setOrder", "(I)V", "GetSetOrder_IHandler")]
				set {
					const string __id = "setOrder.(I)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			static Delegate cb_getWidth;
			static Delegate GetGetWidthHandler ()
			{
				if (cb_getWidth == null)
					cb_getWidth = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetWidth));
				return cb_getWidth;
			}

			static int n_GetWidth (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.Width;
			}

			static Delegate cb_setWidth_I;
			static Delegate GetSetWidth_IHandler ()
			{
				if (cb_setWidth_I == null)
					cb_setWidth_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetWidth_I));
				return cb_setWidth_I;
			}

			static void n_SetWidth_I (IntPtr jnienv, IntPtr native__this, int width)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Width = width;
			}

			/// <summary>
			/// Reads and writes through the Java getWidth and setWidth methods, the width
			/// counterpart of Height.
			/// </summary>
			public virtual unsafe int Width {
				[Register ("getWidth", "()I", "GetGetWidthHandler")]
				get {
					const string __id = "getWidth.()I";
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				}
				[Register ("setWidth", "(I)V", "GetSetWidth_IHandler")]
				set {
					const string __id = "setWidth.(I)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			/// <summary>
			/// Delegate cache for isWrapBefore, which returns a boolean.
			/// </summary>
			static Delegate cb_isWrapBefore;
			static Delegate GetIsWrapBeforeHandler ()
			{
				if (cb_isWrapBefore == null)
					cb_isWrapBefore = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool> (n_IsWrapBefore));
				return cb_isWrapBefore;
			}

			static bool n_IsWrapBefore (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.WrapBefore;
			}

			static Delegate cb_setWrapBefore_Z;
			static Delegate GetSetWrapBefore_ZHandler ()
			{
				if (cb_setWrapBefore_Z == null)
					cb_setWrapBefore_Z = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, bool> (n_SetWrapBefore_Z));
				return cb_setWrapBefore_Z;
			}

			static void n_SetWrapBefore_Z (IntPtr jnienv, IntPtr native__this, bool wrapBefore)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.WrapBefore = wrapBefore;
			}

			/// <summary>
			/// The Java getter is isWrapBefore and the setter is setWrapBefore. The managed
			/// property drops the "is" prefix and pairs the two under one name.
			/// </summary>
			public virtual unsafe bool WrapBefore {
				[Register ("isWrapBefore", "()Z", "GetIsWrapBeforeHandler")]
				get {
					const string __id = "isWrapBefore.()Z";
					return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				}
				[Register ("setWrapBefore", "(Z)V", "GetSetWrapBefore_ZHandler")]
				set {
					const string __id = "setWrapBefore.(Z)V";
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				}
			}

			/// <summary>
			/// Delegate cache for describeContents, part of the Parcelable pair with writeToParcel.
			/// </summary>
			static Delegate cb_describeContents;
			static Delegate GetDescribeContentsHandler ()
			{
				if (cb_describeContents == null)
					cb_describeContents = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_DescribeContents));
				return cb_describeContents;
			}

			static int n_DescribeContents (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.DescribeContents ();
			}

			/// <summary>
			/// Returns the int that Java computes, with no arguments.
			/// </summary>
			[Register ("describeContents", "()I", "GetDescribeContentsHandler")]
			public virtual unsafe int DescribeContents ()
			{
				const string __id = "describeContents.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}

			static Delegate cb_writeToParcel_Landroid_os_Parcel_I;
			static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
			{
				if (cb_writeToParcel_Landroid_os_Parcel_I == null)
					cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr, int> (n_WriteToParcel_Landroid_os_Parcel_I));
				return cb_writeToParcel_Landroid_os_Parcel_I;
			}

			/// <summary>
			/// Casts the incoming int flags to ParcelableWriteFlags before calling the virtual
			/// method. Any int, including an undefined flag combination, survives the cast
			/// unchanged.
			/// </summary>
			static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native_dest, int native_flags)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Flexbox.FlexboxLayoutManager.LayoutParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				var dest = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native_dest, JniHandleOwnership.DoNotTransfer);
				var flags = (global::Android.OS.ParcelableWriteFlags) native_flags;
				__this.WriteToParcel (dest, flags);
			}

			/// <summary>
			/// Writes this object into the given Parcel on the Java side; the protected Parcel
			/// constructor reads one back.
			/// </summary>
			[Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
			public virtual unsafe void WriteToParcel (global::Android.OS.Parcel dest, [global::Android.Runtime.GeneratedEnum] global::Android.OS.ParcelableWriteFlags flags)
			{
				const string __id = "writeToParcel.(Landroid/os/Parcel;I)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue ((dest == null) ? IntPtr.Zero : ((global::Java.Lang.Object) dest).Handle);
					// Converts the enum back to its underlying int, because the descriptor
					// "(Landroid/os/Parcel;I)V" expects a Java int.
					__args [1] = new JniArgumentValue ((int) flags);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (dest);
				}
			}
			/// <summary>
			/// Member table for the nested class. It is separate from the outer one, so calls made
			/// here resolve against "FlexboxLayoutManager$LayoutParams".
			/// </summary>
			internal static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/google/android/flexbox/FlexboxLayoutManager$LayoutParams", typeof (LayoutParams));
		}

		/// <summary>
		/// Outer-class constant mirroring the Java field NOT_SET, which has the value -1. Like the
		/// nested constants, it is copied into callers when they compile.
		/// </summary>
		public static class InterfaceConsts {
			[global::Android.Runtime.Register ("NOT_SET")]
			public const int NotSet = -1;
		}
	}
}
