/*
 * Exposes a Java radial menu view to C# as a RelativeLayout subclass, and forwards each
 * constructor, setter, show, hide, enable and disable call over JNI to the Java object behind it.
 * Outbound calls go through the shared _members table, which looks up and caches Java methods by
 * "name.signature" keys and chooses virtual or non-virtual dispatch. Inbound calls run the other
 * way. Java reaches the static n_ methods through delegates cached in the cb_ fields, and these
 * rebuild managed objects from raw handles before calling the virtual C# member, so subclass
 * overrides run. The visibility listener interface becomes four C# events that share one
 * implementor object. The ShowType enum constants are read from Java static fields on demand.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace DE.Zaldetor.Radialmenulib
{
	// Metadata.xml XPath class reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']"
	[global::Android.Runtime.Register("de/zaldetor/radialmenulib/RadialMenuView", DoNotGenerateAcw = true)]
	public class RadialMenuView : global::Android.Widget.RelativeLayout
	{
		/// <summary>
		/// Binds this wrapper to the Java class named by the string, and records the managed type
		/// that owns its peers. Every __id key handed to InstanceMethods below is resolved against
		/// that Java class, so a key that names no method on it fails only when the call is first
		/// made.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("de/zaldetor/radialmenulib/RadialMenuView", typeof (RadialMenuView));

		/// <summary>
		/// Returns the handle of the Java class reference that _members already holds, without
		/// making a new reference, so a caller must not delete it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base Java.Lang.Object the same member table, so inherited calls that go
		/// through JniPeerMembers resolve against this Java class and not a base one.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the base class which Java class and managed type
		/// this wrapper stands for. The base compares them with the instance's real type when it
		/// decides between a virtual and a non-virtual call to inherited Java methods.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one. The transfer value
		/// decides whether this wrapper takes over the reference it is given or makes its own, so
		/// passing the wrong ownership either leaks a reference or deletes one that the caller
		/// still uses.
		/// </summary>
		protected RadialMenuView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/constructor[@name='RadialMenuView' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet'] and parameter[3][@type='int']]"
		[global::Android.Runtime.Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
		public unsafe RadialMenuView (global::Android.Content.Context? p0, global::Android.Util.IAttributeSet? p1, int p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// JNI signature of the Java constructor taking Context, AttributeSet and int; it must
			// match the Java declaration character for character or the lookup fails at runtime.
			const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;I)V";

			// A non-zero Handle means a Java object is already bound to this managed instance, as
			// happens when Java created the view itself and the runtime is now building its C#
			// peer. Creating a second Java object here would leave one view with two Java halves.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				// The argument block lives on the stack only for this call. A null p0 or p1
				// becomes a zero handle, which JNI delivers to Java as null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				__args [2] = new JniArgumentValue (p2);
				// GetType() is passed instead of typeof(RadialMenuView) so that a C# subclass is
				// instantiated as the Java class registered for that subclass, which is what lets
				// Java call back into its overrides.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				// The handle is bound before FinishCreateInstance so that, if the Java constructor
				// calls an overridden method back into C#, it finds this object already attached.
				// TransferLocalRef hands the local reference from creation to the object to
				// manage.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Uses the same signature and arguments as the start call. For a subclass, the
				// pair separates allocating the Java object from running its constructor, which is
				// why the binding above can sit between them.
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// KeepAlive holds p0 and p1 until the Java call has returned. Only their raw
				// handles are stored in __args, so without it the collector could finalize the
				// wrappers and release their Java references while the constructor is still using
				// them.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/constructor[@name='RadialMenuView' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet']]"
		[global::Android.Runtime.Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe RadialMenuView (global::Android.Content.Context? p0, global::Android.Util.IAttributeSet? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Signature of the Java constructor taking Context and AttributeSet. It runs the same
			// create, bind and finish sequence as the three-argument form, only without the int.
			const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;)V";

			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// The runtime type is passed again, so subclasses built through this overload also
				// get their own Java class.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/constructor[@name='RadialMenuView' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::Android.Runtime.Register(".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe RadialMenuView (global::Android.Content.Context? p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Signature of the Java constructor taking only a Context. Only p0 is marshalled, and
			// only p0 needs keeping alive.
			const string __id = "(Landroid/content/Context;)V";

			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// If p0 is null, a zero handle is passed, and whether the Java constructor accepts
				// a null context is decided on the Java side.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Holds the delegate Java uses to call isVisible on a C# subclass. It stays null until the
		/// handler below is first requested, and is then reused for the life of the process.
		/// </summary>
		static Delegate? cb_isVisible;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on IsVisible. When a C# subclass overrides IsVisible,
		/// the runtime calls this to obtain the native body of its Java isVisible, so Java calls
		/// land in n_IsVisible. JNINativeWrapper wraps the method so that a managed exception is
		/// routed through the runtime's handler and does not cross raw into JNI.
		/// </summary>
		static Delegate GetIsVisibleHandler ()
		{
			if (cb_isVisible == null)
				cb_isVisible = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsVisible);
			return cb_isVisible;
		}

		/// <summary>
		/// Turns the Java this handle back into its managed peer without taking ownership of the
		/// reference, then reads the virtual property, so a C# override supplies the boolean
		/// returned to Java. The ! asserts that a peer exists for every handle that reaches here.
		/// </summary>
		static bool n_IsVisible (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsVisible;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='isVisible' and count(parameter)=0]"
		public virtual unsafe bool IsVisible {
			// Ties the getter to Java's isVisible()Z and names the connector above; the three
			// strings must agree with the handler method name exactly.
			[global::Android.Runtime.Register("isVisible", "()Z", "GetIsVisibleHandler")]
			get {
				const string __id = "isVisible.()Z";
				
				// No arguments are passed because the Java method takes none.
				// InvokeVirtualBooleanMethod makes a virtual Java call when this is exactly
				// RadialMenuView, and a non-virtual call on RadialMenuView's Java method when this
				// is a C# subclass. That way an override that calls base.IsVisible reaches the
				// Java body instead of calling itself forever.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to addOnVisibilityChangedListener on a C# subclass, built
		/// once on first request.
		/// </summary>
		static Delegate? cb_addOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_;
#pragma warning disable 0169
		static Delegate GetAddOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_Handler ()
		{
			if (cb_addOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_ == null)
				cb_addOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AddOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_);
			return cb_addOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_;
		}

		/// <summary>
		/// Converts both handles to managed objects. A listener that was not created from C# comes
		/// back wrapped in IOnVisibilityChangedListenerInvoker, so an override always receives
		/// something it can call.
		/// </summary>
		static void n_AddOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView.IOnVisibilityChangedListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddOnVisibilityChangedListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='addOnVisibilityChangedListener' and count(parameter)=1 and parameter[1][@type='de.zaldetor.radialmenulib.RadialMenuView.OnVisibilityChangedListener']]"
		[global::Android.Runtime.Register("addOnVisibilityChangedListener", "(Lde/zaldetor/radialmenulib/RadialMenuView$OnVisibilityChangedListener;)V", "GetAddOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_Handler")]
		public virtual unsafe void AddOnVisibilityChangedListener (global::DE.Zaldetor.Radialmenulib.RadialMenuView.IOnVisibilityChangedListener? p0)
		{
			// Key made of the Java method name and its JNI signature; the $ marks
			// OnVisibilityChangedListener as a nested Java type.
			const string __id = "addOnVisibilityChangedListener.(Lde/zaldetor/radialmenulib/RadialMenuView$OnVisibilityChangedListener;)V";
			// Makes a new local reference to the listener for this call only. Local references are
			// limited per JNI frame, so the finally releases it even if the Java method throws.
			var native_p0 = JNIEnv.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// Uses the same virtual or non-virtual dispatch rule as IsVisible, so a subclass
				// override that calls base still reaches the Java registration.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_disable_Lde_zaldetor_radialmenulib_MenuItem_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the one-argument disable, used only when a C# subclass overrides
		/// Disable(MenuItem).
		/// </summary>
		static Delegate GetDisable_Lde_zaldetor_radialmenulib_MenuItem_Handler ()
		{
			if (cb_disable_Lde_zaldetor_radialmenulib_MenuItem_ == null)
				cb_disable_Lde_zaldetor_radialmenulib_MenuItem_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Disable_Lde_zaldetor_radialmenulib_MenuItem_);
			return cb_disable_Lde_zaldetor_radialmenulib_MenuItem_;
		}

		/// <summary>
		/// Rebuilds the MenuItem argument from its handle without owning the reference, then calls
		/// the virtual Disable, so the override sees a normal managed object.
		/// </summary>
		static void n_Disable_Lde_zaldetor_radialmenulib_MenuItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.MenuItem> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Disable (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='disable' and count(parameter)=1 and parameter[1][@type='de.zaldetor.radialmenulib.MenuItem']]"
		[global::Android.Runtime.Register("disable", "(Lde/zaldetor/radialmenulib/MenuItem;)V", "GetDisable_Lde_zaldetor_radialmenulib_MenuItem_Handler")]
		public virtual unsafe void Disable (global::DE.Zaldetor.Radialmenulib.MenuItem? p0)
		{
			const string __id = "disable.(Lde/zaldetor/radialmenulib/MenuItem;)V";
			// A temporary local reference for p0. Deleting it in the finally releases only this
			// extra reference, not the MenuItem wrapper or its Java object.
			var native_p0 = JNIEnv.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_disable_Lde_zaldetor_radialmenulib_MenuItem_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the two-argument disable; its delegate type carries one more IntPtr than
		/// the one-argument form, for the string handle.
		/// </summary>
		static Delegate GetDisable_Lde_zaldetor_radialmenulib_MenuItem_Ljava_lang_String_Handler ()
		{
			if (cb_disable_Lde_zaldetor_radialmenulib_MenuItem_Ljava_lang_String_ == null)
				cb_disable_Lde_zaldetor_radialmenulib_MenuItem_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_Disable_Lde_zaldetor_radialmenulib_MenuItem_Ljava_lang_String_);
			return cb_disable_Lde_zaldetor_radialmenulib_MenuItem_Ljava_lang_String_;
		}

		/// <summary>
		/// The second handle is turned into a C# string by JNIEnv.GetString. Assigning a new value
		/// to p1 inside an override cannot reach the Java caller.
		/// </summary>
		static void n_Disable_Lde_zaldetor_radialmenulib_MenuItem_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.MenuItem> (native_p0, JniHandleOwnership.DoNotTransfer);
			var p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.Disable (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='disable' and count(parameter)=2 and parameter[1][@type='de.zaldetor.radialmenulib.MenuItem'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register("disable", "(Lde/zaldetor/radialmenulib/MenuItem;Ljava/lang/String;)V", "GetDisable_Lde_zaldetor_radialmenulib_MenuItem_Ljava_lang_String_Handler")]
		public virtual unsafe void Disable (global::DE.Zaldetor.Radialmenulib.MenuItem? p0, string? p1)
		{
			const string __id = "disable.(Lde/zaldetor/radialmenulib/MenuItem;Ljava/lang/String;)V";
			var native_p0 = JNIEnv.ToLocalJniHandle (p0);
			// NewString builds a Java string from p1 as a local reference. Both references made
			// for this call are released in the finally, in the order they were created.
			var native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static Delegate? cb_enable_Lde_zaldetor_radialmenulib_MenuItem_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for enable; it pairs with the one-argument Disable and has the same shape.
		/// </summary>
		static Delegate GetEnable_Lde_zaldetor_radialmenulib_MenuItem_Handler ()
		{
			if (cb_enable_Lde_zaldetor_radialmenulib_MenuItem_ == null)
				cb_enable_Lde_zaldetor_radialmenulib_MenuItem_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Enable_Lde_zaldetor_radialmenulib_MenuItem_);
			return cb_enable_Lde_zaldetor_radialmenulib_MenuItem_;
		}

		/// <summary>
		/// Same conversion as n_Disable: the Java this and the MenuItem handle become managed
		/// objects, and then the virtual Enable runs.
		/// </summary>
		static void n_Enable_Lde_zaldetor_radialmenulib_MenuItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.MenuItem> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Enable (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='enable' and count(parameter)=1 and parameter[1][@type='de.zaldetor.radialmenulib.MenuItem']]"
		[global::Android.Runtime.Register("enable", "(Lde/zaldetor/radialmenulib/MenuItem;)V", "GetEnable_Lde_zaldetor_radialmenulib_MenuItem_Handler")]
		public virtual unsafe void Enable (global::DE.Zaldetor.Radialmenulib.MenuItem? p0)
		{
			const string __id = "enable.(Lde/zaldetor/radialmenulib/MenuItem;)V";
			// Local reference for the item, created before the try so that the finally always has
			// a value to release.
			var native_p0 = JNIEnv.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_hide;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the argument-less hide, kept apart from the Hide(MenuItem) connector
		/// because Java tells overloads apart by signature.
		/// </summary>
		static Delegate GetHideHandler ()
		{
			if (cb_hide == null)
				cb_hide = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Hide);
			return cb_hide;
		}

		/// <summary>
		/// Only the receiver needs converting, because the Java method has no parameters.
		/// </summary>
		static void n_Hide (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Hide ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='hide' and count(parameter)=0]"
		[global::Android.Runtime.Register("hide", "()V", "GetHideHandler")]
		public virtual unsafe void Hide ()
		{
			const string __id = "hide.()V";
			
			// Null is passed for the argument block because hide()V takes no parameters; passing a
			// block here would not match the signature.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		static Delegate? cb_hide_Lde_zaldetor_radialmenulib_MenuItem_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the hide overload that takes a MenuItem, named after its JNI signature so
		/// that it does not clash with the argument-less one.
		/// </summary>
		static Delegate GetHide_Lde_zaldetor_radialmenulib_MenuItem_Handler ()
		{
			if (cb_hide_Lde_zaldetor_radialmenulib_MenuItem_ == null)
				cb_hide_Lde_zaldetor_radialmenulib_MenuItem_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Hide_Lde_zaldetor_radialmenulib_MenuItem_);
			return cb_hide_Lde_zaldetor_radialmenulib_MenuItem_;
		}

		/// <summary>
		/// Rebuilds the item and calls the one-argument virtual Hide. Which overload an override
		/// replaces is fixed by the parameter list, so overriding Hide() does not intercept this
		/// path.
		/// </summary>
		static void n_Hide_Lde_zaldetor_radialmenulib_MenuItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.MenuItem> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Hide (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='hide' and count(parameter)=1 and parameter[1][@type='de.zaldetor.radialmenulib.MenuItem']]"
		[global::Android.Runtime.Register("hide", "(Lde/zaldetor/radialmenulib/MenuItem;)V", "GetHide_Lde_zaldetor_radialmenulib_MenuItem_Handler")]
		public virtual unsafe void Hide (global::DE.Zaldetor.Radialmenulib.MenuItem? p0)
		{
			const string __id = "hide.(Lde/zaldetor/radialmenulib/MenuItem;)V";
			// The item's local reference is released in the finally, the same as for every other
			// object argument in this class.
			var native_p0 = JNIEnv.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_isStatusBarOnTop_Landroid_app_Activity_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for isStatusBarOnTop. Its Func type returns bool, so the override's result
		/// flows back to Java as a JNI boolean.
		/// </summary>
		static Delegate GetIsStatusBarOnTop_Landroid_app_Activity_Handler ()
		{
			if (cb_isStatusBarOnTop_Landroid_app_Activity_ == null)
				cb_isStatusBarOnTop_Landroid_app_Activity_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_IsStatusBarOnTop_Landroid_app_Activity_);
			return cb_isStatusBarOnTop_Landroid_app_Activity_;
		}

		/// <summary>
		/// The Activity handle becomes an Android.App.Activity peer, and the virtual method's
		/// result is returned straight to Java.
		/// </summary>
		static bool n_IsStatusBarOnTop_Landroid_app_Activity_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.App.Activity> (native_p0, JniHandleOwnership.DoNotTransfer);
			return __this.IsStatusBarOnTop (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='isStatusBarOnTop' and count(parameter)=1 and parameter[1][@type='android.app.Activity']]"
		[global::Android.Runtime.Register("isStatusBarOnTop", "(Landroid/app/Activity;)Z", "GetIsStatusBarOnTop_Landroid_app_Activity_Handler")]
		public virtual unsafe bool IsStatusBarOnTop (global::Android.App.Activity? p0)
		{
			const string __id = "isStatusBarOnTop.(Landroid/app/Activity;)Z";
			// Local reference for the activity, needed only while the Java call runs.
			var native_p0 = JNIEnv.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// The result is returned from inside the try; the finally still deletes the
				// activity reference before control leaves the method.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_refreshItem_Lde_zaldetor_radialmenulib_MenuItem_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for refreshItem, built once and cached in the field above.
		/// </summary>
		static Delegate GetRefreshItem_Lde_zaldetor_radialmenulib_MenuItem_Handler ()
		{
			if (cb_refreshItem_Lde_zaldetor_radialmenulib_MenuItem_ == null)
				cb_refreshItem_Lde_zaldetor_radialmenulib_MenuItem_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RefreshItem_Lde_zaldetor_radialmenulib_MenuItem_);
			return cb_refreshItem_Lde_zaldetor_radialmenulib_MenuItem_;
		}

		/// <summary>
		/// Converts the item handle and calls the virtual RefreshItem, so a subclass can take part
		/// in item refreshes started from Java.
		/// </summary>
		static void n_RefreshItem_Lde_zaldetor_radialmenulib_MenuItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.MenuItem> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RefreshItem (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='refreshItem' and count(parameter)=1 and parameter[1][@type='de.zaldetor.radialmenulib.MenuItem']]"
		[global::Android.Runtime.Register("refreshItem", "(Lde/zaldetor/radialmenulib/MenuItem;)V", "GetRefreshItem_Lde_zaldetor_radialmenulib_MenuItem_Handler")]
		public virtual unsafe void RefreshItem (global::DE.Zaldetor.Radialmenulib.MenuItem? p0)
		{
			const string __id = "refreshItem.(Lde/zaldetor/radialmenulib/MenuItem;)V";
			// A new local reference for the item, released after the call in the finally.
			var native_p0 = JNIEnv.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_removeOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for removeOnVisibilityChangedListener; it mirrors the add connector with the
		/// same delegate shape.
		/// </summary>
		static Delegate GetRemoveOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_Handler ()
		{
			if (cb_removeOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_ == null)
				cb_removeOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RemoveOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_);
			return cb_removeOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_;
		}

		/// <summary>
		/// A Java-side listener again arrives wrapped in an invoker, so the override receives the
		/// same interface type that was given at add time.
		/// </summary>
		static void n_RemoveOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView.IOnVisibilityChangedListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RemoveOnVisibilityChangedListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='removeOnVisibilityChangedListener' and count(parameter)=1 and parameter[1][@type='de.zaldetor.radialmenulib.RadialMenuView.OnVisibilityChangedListener']]"
		[global::Android.Runtime.Register("removeOnVisibilityChangedListener", "(Lde/zaldetor/radialmenulib/RadialMenuView$OnVisibilityChangedListener;)V", "GetRemoveOnVisibilityChangedListener_Lde_zaldetor_radialmenulib_RadialMenuView_OnVisibilityChangedListener_Handler")]
		public virtual unsafe void RemoveOnVisibilityChangedListener (global::DE.Zaldetor.Radialmenulib.RadialMenuView.IOnVisibilityChangedListener? p0)
		{
			const string __id = "removeOnVisibilityChangedListener.(Lde/zaldetor/radialmenulib/RadialMenuView$OnVisibilityChangedListener;)V";
			// The local reference is new, but it points at the same Java object as the one added
			// earlier, so the Java side sees the listener it already holds.
			var native_p0 = JNIEnv.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// The RadialMenu events' remove accessors reach Java through this call once their
				// shared implementor has no handlers left.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_setDisabledMenuItemAlpha_F;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setDisabledMenuItemAlpha; the float travels as a raw JNI float in the
		/// delegate, with no handle conversion.
		/// </summary>
		static Delegate GetSetDisabledMenuItemAlpha_FHandler ()
		{
			if (cb_setDisabledMenuItemAlpha_F == null)
				cb_setDisabledMenuItemAlpha_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetDisabledMenuItemAlpha_F);
			return cb_setDisabledMenuItemAlpha_F;
		}

		/// <summary>
		/// Primitive arguments arrive by value, so only the receiver needs to be looked up before
		/// the override runs.
		/// </summary>
		static void n_SetDisabledMenuItemAlpha_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetDisabledMenuItemAlpha (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setDisabledMenuItemAlpha' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register("setDisabledMenuItemAlpha", "(F)V", "GetSetDisabledMenuItemAlpha_FHandler")]
		public virtual unsafe void SetDisabledMenuItemAlpha (float p0)
		{
			const string __id = "setDisabledMenuItemAlpha.(F)V";
			
			// A float argument creates no JNI reference, so there is no try/finally to clean up;
			// the stack block is discarded when the method returns.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setDisabledSectionColor_I;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setDisabledSectionColor, taking a raw int.
		/// </summary>
		static Delegate GetSetDisabledSectionColor_IHandler ()
		{
			if (cb_setDisabledSectionColor_I == null)
				cb_setDisabledSectionColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetDisabledSectionColor_I);
			return cb_setDisabledSectionColor_I;
		}

		/// <summary>
		/// The int is passed through unchanged to the virtual setter.
		/// </summary>
		static void n_SetDisabledSectionColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetDisabledSectionColor (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setDisabledSectionColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register("setDisabledSectionColor", "(I)V", "GetSetDisabledSectionColor_IHandler")]
		public virtual unsafe void SetDisabledSectionColor (int p0)
		{
			const string __id = "setDisabledSectionColor.(I)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// The 32-bit value crosses unchanged. A value with its top bit set, such as 0xFF000000
			// cast with unchecked, arrives in Java with the same bits, as a negative int.
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setEmptySectionColor_I;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setEmptySectionColor; it has the same int shape as the disabled-section
		/// setter.
		/// </summary>
		static Delegate GetSetEmptySectionColor_IHandler ()
		{
			if (cb_setEmptySectionColor_I == null)
				cb_setEmptySectionColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetEmptySectionColor_I);
			return cb_setEmptySectionColor_I;
		}

		/// <summary>
		/// Forwards the Java int to the virtual SetEmptySectionColor, so a subclass can adjust the
		/// value before it calls base.
		/// </summary>
		static void n_SetEmptySectionColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetEmptySectionColor (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setEmptySectionColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register("setEmptySectionColor", "(I)V", "GetSetEmptySectionColor_IHandler")]
		public virtual unsafe void SetEmptySectionColor (int p0)
		{
			const string __id = "setEmptySectionColor.(I)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// The int is wrapped as a JNI int; no conversion or range check happens on this side.
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setIconSize_F;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setIconSize, taking a float.
		/// </summary>
		static Delegate GetSetIconSize_FHandler ()
		{
			if (cb_setIconSize_F == null)
				cb_setIconSize_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetIconSize_F);
			return cb_setIconSize_F;
		}

		/// <summary>
		/// Passes the float through to the virtual SetIconSize.
		/// </summary>
		static void n_SetIconSize_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetIconSize (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setIconSize' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register("setIconSize", "(F)V", "GetSetIconSize_FHandler")]
		public virtual unsafe void SetIconSize (float p0)
		{
			const string __id = "setIconSize.(F)V";
			
			// Any float, including negative values, zero or NaN, is sent as is; any checking
			// happens on the Java side.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setIconTextSize_F;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setIconTextSize, taking a float.
		/// </summary>
		static Delegate GetSetIconTextSize_FHandler ()
		{
			if (cb_setIconTextSize_F == null)
				cb_setIconTextSize_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetIconTextSize_F);
			return cb_setIconTextSize_F;
		}

		/// <summary>
		/// Forwards to the virtual SetIconTextSize so that an override sees every call Java makes.
		/// </summary>
		static void n_SetIconTextSize_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetIconTextSize (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setIconTextSize' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register("setIconTextSize", "(F)V", "GetSetIconTextSize_FHandler")]
		public virtual unsafe void SetIconTextSize (float p0)
		{
			const string __id = "setIconTextSize.(F)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setInnerButtonSize_F;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setInnerButtonSize, taking a float.
		/// </summary>
		static Delegate GetSetInnerButtonSize_FHandler ()
		{
			if (cb_setInnerButtonSize_F == null)
				cb_setInnerButtonSize_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetInnerButtonSize_F);
			return cb_setInnerButtonSize_F;
		}

		/// <summary>
		/// Forwards to the virtual SetInnerButtonSize.
		/// </summary>
		static void n_SetInnerButtonSize_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetInnerButtonSize (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setInnerButtonSize' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register("setInnerButtonSize", "(F)V", "GetSetInnerButtonSize_FHandler")]
		public virtual unsafe void SetInnerButtonSize (float p0)
		{
			const string __id = "setInnerButtonSize.(F)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setInnerCircleBackgroundColor_I;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setInnerCircleBackgroundColor, taking an int.
		/// </summary>
		static Delegate GetSetInnerCircleBackgroundColor_IHandler ()
		{
			if (cb_setInnerCircleBackgroundColor_I == null)
				cb_setInnerCircleBackgroundColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetInnerCircleBackgroundColor_I);
			return cb_setInnerCircleBackgroundColor_I;
		}

		/// <summary>
		/// Forwards to the virtual SetInnerCircleBackgroundColor.
		/// </summary>
		static void n_SetInnerCircleBackgroundColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetInnerCircleBackgroundColor (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setInnerCircleBackgroundColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register("setInnerCircleBackgroundColor", "(I)V", "GetSetInnerCircleBackgroundColor_IHandler")]
		public virtual unsafe void SetInnerCircleBackgroundColor (int p0)
		{
			const string __id = "setInnerCircleBackgroundColor.(I)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setInnerCircleLineColor_I;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setInnerCircleLineColor, taking an int.
		/// </summary>
		static Delegate GetSetInnerCircleLineColor_IHandler ()
		{
			if (cb_setInnerCircleLineColor_I == null)
				cb_setInnerCircleLineColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetInnerCircleLineColor_I);
			return cb_setInnerCircleLineColor_I;
		}

		/// <summary>
		/// Forwards to the virtual SetInnerCircleLineColor.
		/// </summary>
		static void n_SetInnerCircleLineColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetInnerCircleLineColor (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setInnerCircleLineColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register("setInnerCircleLineColor", "(I)V", "GetSetInnerCircleLineColor_IHandler")]
		public virtual unsafe void SetInnerCircleLineColor (int p0)
		{
			const string __id = "setInnerCircleLineColor.(I)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setMargin_I;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setMargin, taking an int.
		/// </summary>
		static Delegate GetSetMargin_IHandler ()
		{
			if (cb_setMargin_I == null)
				cb_setMargin_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetMargin_I);
			return cb_setMargin_I;
		}

		/// <summary>
		/// Forwards to the virtual SetMargin.
		/// </summary>
		static void n_SetMargin_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetMargin (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setMargin' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register("setMargin", "(I)V", "GetSetMargin_IHandler")]
		public virtual unsafe void SetMargin (int p0)
		{
			const string __id = "setMargin.(I)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setMaxTextSizeFactor_F;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setMaxTextSizeFactor, taking a float.
		/// </summary>
		static Delegate GetSetMaxTextSizeFactor_FHandler ()
		{
			if (cb_setMaxTextSizeFactor_F == null)
				cb_setMaxTextSizeFactor_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetMaxTextSizeFactor_F);
			return cb_setMaxTextSizeFactor_F;
		}

		/// <summary>
		/// Forwards to the virtual SetMaxTextSizeFactor.
		/// </summary>
		static void n_SetMaxTextSizeFactor_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetMaxTextSizeFactor (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setMaxTextSizeFactor' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register("setMaxTextSizeFactor", "(F)V", "GetSetMaxTextSizeFactor_FHandler")]
		public virtual unsafe void SetMaxTextSizeFactor (float p0)
		{
			const string __id = "setMaxTextSizeFactor.(F)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setNumberOfSections_I;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setNumberOfSections, taking an int.
		/// </summary>
		static Delegate GetSetNumberOfSections_IHandler ()
		{
			if (cb_setNumberOfSections_I == null)
				cb_setNumberOfSections_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetNumberOfSections_I);
			return cb_setNumberOfSections_I;
		}

		/// <summary>
		/// Forwards to the virtual SetNumberOfSections.
		/// </summary>
		static void n_SetNumberOfSections_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetNumberOfSections (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setNumberOfSections' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register("setNumberOfSections", "(I)V", "GetSetNumberOfSections_IHandler")]
		public virtual unsafe void SetNumberOfSections (int p0)
		{
			const string __id = "setNumberOfSections.(I)V";
			
			// The count is passed as given; zero or negative values are not rejected here.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setOuterRingSize_F;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setOuterRingSize, taking a float.
		/// </summary>
		static Delegate GetSetOuterRingSize_FHandler ()
		{
			if (cb_setOuterRingSize_F == null)
				cb_setOuterRingSize_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetOuterRingSize_F);
			return cb_setOuterRingSize_F;
		}

		/// <summary>
		/// Forwards to the virtual SetOuterRingSize.
		/// </summary>
		static void n_SetOuterRingSize_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetOuterRingSize (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setOuterRingSize' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register("setOuterRingSize", "(F)V", "GetSetOuterRingSize_FHandler")]
		public virtual unsafe void SetOuterRingSize (float p0)
		{
			const string __id = "setOuterRingSize.(F)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setSectionColors_arrayI;
#pragma warning disable 0169
		/// <summary>
		/// Connector for setSectionColors. The int[] arrives as a single IntPtr, because Java
		/// arrays are objects at the JNI level.
		/// </summary>
		static Delegate GetSetSectionColors_arrayIHandler ()
		{
			if (cb_setSectionColors_arrayI == null)
				cb_setSectionColors_arrayI = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSectionColors_arrayI);
			return cb_setSectionColors_arrayI;
		}

		/// <summary>
		/// GetArray builds a managed int[] from the Java array. After the override runs, CopyArray
		/// writes the managed elements back into the Java array, so entries changed by the override
		/// are seen by the Java caller. A null array skips the write-back.
		/// </summary>
		static void n_SetSectionColors_arrayI (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = (int[]?) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (int));
			__this.SetSectionColors (p0);
			if (p0 != null)
				JNIEnv.CopyArray (p0, native_p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setSectionColors' and count(parameter)=1 and parameter[1][@type='int[]']]"
		[global::Android.Runtime.Register("setSectionColors", "([I)V", "GetSetSectionColors_arrayIHandler")]
		public virtual unsafe void SetSectionColors (int[]? p0)
		{
			const string __id = "setSectionColors.([I)V";
			// NewArray creates a Java int[] holding p0's elements and returns a local reference to
			// it.
			var native_p0 = JNIEnv.NewArray (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Only when p0 is non-null does CopyArray pull the Java array's values back into
				// p0. For example, if p0 is {1, 2, 3} and the Java method sets index 0 to 9, p0
				// reads {9, 2, 3} after the call.
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
		}

		static Delegate? cb_setSelectorPaddingSize_F;
#pragma warning disable 0169
		static Delegate GetSetSelectorPaddingSize_FHandler ()
		{
			// Connector for setSelectorPaddingSize, taking a float.
			if (cb_setSelectorPaddingSize_F == null)
				cb_setSelectorPaddingSize_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetSelectorPaddingSize_F);
			return cb_setSelectorPaddingSize_F;
		}

		static void n_SetSelectorPaddingSize_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			// Forwards to the virtual SetSelectorPaddingSize.
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetSelectorPaddingSize (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setSelectorPaddingSize' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register("setSelectorPaddingSize", "(F)V", "GetSetSelectorPaddingSize_FHandler")]
		public virtual unsafe void SetSelectorPaddingSize (float p0)
		{
			const string __id = "setSelectorPaddingSize.(F)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setSelectorSize_F;
#pragma warning disable 0169
		static Delegate GetSetSelectorSize_FHandler ()
		{
			// Connector for setSelectorSize, taking a float.
			if (cb_setSelectorSize_F == null)
				cb_setSelectorSize_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetSelectorSize_F);
			return cb_setSelectorSize_F;
		}

		static void n_SetSelectorSize_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			// Forwards to the virtual SetSelectorSize.
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetSelectorSize (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setSelectorSize' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register("setSelectorSize", "(F)V", "GetSetSelectorSize_FHandler")]
		public virtual unsafe void SetSelectorSize (float p0)
		{
			const string __id = "setSelectorSize.(F)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_setSize_I;
#pragma warning disable 0169
		static Delegate GetSetSize_IHandler ()
		{
			// Connector for setSize, taking an int.
			if (cb_setSize_I == null)
				cb_setSize_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetSize_I);
			return cb_setSize_I;
		}

		static void n_SetSize_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// Forwards to the virtual SetSize.
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetSize (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='setSize' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register("setSize", "(I)V", "GetSetSize_IHandler")]
		public virtual unsafe void SetSize (int p0)
		{
			const string __id = "setSize.(I)V";
			
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the four-parameter show (List, int, Drawable, View). Each show overload
		/// has its own connector because Java tells them apart only by signature.
		/// </summary>
		static Delegate GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Handler ()
		{
			if (cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_ == null)
				cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, IntPtr, IntPtr>) n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_);
			return cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_;
		}

		/// <summary>
		/// JavaList.FromJniHandle presents the incoming Java list as an IList of MenuItem. The
		/// Drawable and View handles become peers without taking ownership, and then the matching
		/// virtual Show overload runs.
		/// </summary>
		static void n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, IntPtr native_p2, IntPtr native_p3)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Android.Runtime.JavaList<global::DE.Zaldetor.Radialmenulib.MenuItem>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			var p2 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (native_p2, JniHandleOwnership.DoNotTransfer);
			var p3 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p3, JniHandleOwnership.DoNotTransfer);
			__this.Show (p0, p1, p2, p3);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='show' and count(parameter)=4 and parameter[1][@type='java.util.List&lt;de.zaldetor.radialmenulib.MenuItem&gt;'] and parameter[2][@type='int'] and parameter[3][@type='android.graphics.drawable.Drawable'] and parameter[4][@type='android.view.View']]"
		[global::Android.Runtime.Register("show", "(Ljava/util/List;ILandroid/graphics/drawable/Drawable;Landroid/view/View;)V", "GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Handler")]
		public virtual unsafe void Show (global::System.Collections.Generic.IList<DE.Zaldetor.Radialmenulib.MenuItem>? p0, int p1, global::Android.Graphics.Drawables.Drawable? p2, global::Android.Views.View? p3)
		{
			const string __id = "show.(Ljava/util/List;ILandroid/graphics/drawable/Drawable;Landroid/view/View;)V";
			// Obtains a local reference to a Java list for p0. It is the only argument that needs
			// an extra reference, so it is the only one deleted in the finally.
			var native_p0 = global::Android.Runtime.JavaList<DE.Zaldetor.Radialmenulib.MenuItem>.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				// p2 and p3 go in through their existing Handle with no new reference, so they
				// need KeepAlive rather than DeleteLocalRef. A null Drawable or View becomes a
				// zero handle, that is, Java null.
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				// Keeps the managed list and the other wrappers reachable until Java has returned,
				// because only raw handles were placed in __args.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p3);
			}
		}

		static Delegate? cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Lde_zaldetor_radialmenulib_RadialMenuView_ShowType_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the show overload that adds a ShowType as the fifth parameter.
		/// </summary>
		static Delegate GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Lde_zaldetor_radialmenulib_RadialMenuView_ShowType_Handler ()
		{
			if (cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Lde_zaldetor_radialmenulib_RadialMenuView_ShowType_ == null)
				cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Lde_zaldetor_radialmenulib_RadialMenuView_ShowType_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, IntPtr, IntPtr, IntPtr>) n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Lde_zaldetor_radialmenulib_RadialMenuView_ShowType_);
			return cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Lde_zaldetor_radialmenulib_RadialMenuView_ShowType_;
		}

		/// <summary>
		/// The fifth handle becomes a ShowType peer. Since ShowType wraps Java enum constants, the
		/// override receives a wrapper around one of the constants that Java passed.
		/// </summary>
		static void n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Lde_zaldetor_radialmenulib_RadialMenuView_ShowType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, IntPtr native_p2, IntPtr native_p3, IntPtr native_p4)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Android.Runtime.JavaList<global::DE.Zaldetor.Radialmenulib.MenuItem>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			var p2 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (native_p2, JniHandleOwnership.DoNotTransfer);
			var p3 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p3, JniHandleOwnership.DoNotTransfer);
			var p4 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType> (native_p4, JniHandleOwnership.DoNotTransfer);
			__this.Show (p0, p1, p2, p3, p4);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='show' and count(parameter)=5 and parameter[1][@type='java.util.List&lt;de.zaldetor.radialmenulib.MenuItem&gt;'] and parameter[2][@type='int'] and parameter[3][@type='android.graphics.drawable.Drawable'] and parameter[4][@type='android.view.View'] and parameter[5][@type='de.zaldetor.radialmenulib.RadialMenuView.ShowType']]"
		[global::Android.Runtime.Register("show", "(Ljava/util/List;ILandroid/graphics/drawable/Drawable;Landroid/view/View;Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;)V", "GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_Lde_zaldetor_radialmenulib_RadialMenuView_ShowType_Handler")]
		public virtual unsafe void Show (global::System.Collections.Generic.IList<DE.Zaldetor.Radialmenulib.MenuItem>? p0, int p1, global::Android.Graphics.Drawables.Drawable? p2, global::Android.Views.View? p3, global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType? p4)
		{
			const string __id = "show.(Ljava/util/List;ILandroid/graphics/drawable/Drawable;Landroid/view/View;Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;)V";
			var native_p0 = global::Android.Runtime.JavaList<DE.Zaldetor.Radialmenulib.MenuItem>.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				// A null ShowType is sent as Java null. Whether Java then falls back to a default
				// is not visible from this side.
				__args [4] = new JniArgumentValue ((p4 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p4).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p3);
				global::System.GC.KeepAlive (p4);
			}
		}

		static Delegate? cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FF;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the show overload with View followed by two floats.
		/// </summary>
		static Delegate GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFHandler ()
		{
			if (cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FF == null)
				cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, IntPtr, IntPtr, float, float>) n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FF);
			return cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FF;
		}

		/// <summary>
		/// The two floats arrive as primitives and pass straight through; only the list, Drawable
		/// and View need converting.
		/// </summary>
		static void n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FF (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, IntPtr native_p2, IntPtr native_p3, float p4, float p5)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Android.Runtime.JavaList<global::DE.Zaldetor.Radialmenulib.MenuItem>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			var p2 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (native_p2, JniHandleOwnership.DoNotTransfer);
			var p3 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p3, JniHandleOwnership.DoNotTransfer);
			__this.Show (p0, p1, p2, p3, p4, p5);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='show' and count(parameter)=6 and parameter[1][@type='java.util.List&lt;de.zaldetor.radialmenulib.MenuItem&gt;'] and parameter[2][@type='int'] and parameter[3][@type='android.graphics.drawable.Drawable'] and parameter[4][@type='android.view.View'] and parameter[5][@type='float'] and parameter[6][@type='float']]"
		[global::Android.Runtime.Register("show", "(Ljava/util/List;ILandroid/graphics/drawable/Drawable;Landroid/view/View;FF)V", "GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFHandler")]
		public virtual unsafe void Show (global::System.Collections.Generic.IList<DE.Zaldetor.Radialmenulib.MenuItem>? p0, int p1, global::Android.Graphics.Drawables.Drawable? p2, global::Android.Views.View? p3, float p4, float p5)
		{
			const string __id = "show.(Ljava/util/List;ILandroid/graphics/drawable/Drawable;Landroid/view/View;FF)V";
			var native_p0 = global::Android.Runtime.JavaList<DE.Zaldetor.Radialmenulib.MenuItem>.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				// p4 and p5 are raw floats, placed in argument order after the View; swapping them
				// here would swap their meaning in Java silently, since both are floats.
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p3);
			}
		}

		static Delegate? cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFLde_zaldetor_radialmenulib_RadialMenuView_ShowType_;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the seven-parameter show: list, int, Drawable, View, two floats and a
		/// ShowType.
		/// </summary>
		static Delegate GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFLde_zaldetor_radialmenulib_RadialMenuView_ShowType_Handler ()
		{
			if (cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFLde_zaldetor_radialmenulib_RadialMenuView_ShowType_ == null)
				cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFLde_zaldetor_radialmenulib_RadialMenuView_ShowType_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, IntPtr, IntPtr, float, float, IntPtr>) n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFLde_zaldetor_radialmenulib_RadialMenuView_ShowType_);
			return cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFLde_zaldetor_radialmenulib_RadialMenuView_ShowType_;
		}

		/// <summary>
		/// The ShowType is the last parameter, so its handle is native_p6. The floats keep their
		/// positions as p4 and p5 in the C# call.
		/// </summary>
		static void n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFLde_zaldetor_radialmenulib_RadialMenuView_ShowType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, IntPtr native_p2, IntPtr native_p3, float p4, float p5, IntPtr native_p6)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Android.Runtime.JavaList<global::DE.Zaldetor.Radialmenulib.MenuItem>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			var p2 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (native_p2, JniHandleOwnership.DoNotTransfer);
			var p3 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p3, JniHandleOwnership.DoNotTransfer);
			var p6 = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType> (native_p6, JniHandleOwnership.DoNotTransfer);
			__this.Show (p0, p1, p2, p3, p4, p5, p6);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='show' and count(parameter)=7 and parameter[1][@type='java.util.List&lt;de.zaldetor.radialmenulib.MenuItem&gt;'] and parameter[2][@type='int'] and parameter[3][@type='android.graphics.drawable.Drawable'] and parameter[4][@type='android.view.View'] and parameter[5][@type='float'] and parameter[6][@type='float'] and parameter[7][@type='de.zaldetor.radialmenulib.RadialMenuView.ShowType']]"
		[global::Android.Runtime.Register("show", "(Ljava/util/List;ILandroid/graphics/drawable/Drawable;Landroid/view/View;FFLde/zaldetor/radialmenulib/RadialMenuView$ShowType;)V", "GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_Landroid_view_View_FFLde_zaldetor_radialmenulib_RadialMenuView_ShowType_Handler")]
		public virtual unsafe void Show (global::System.Collections.Generic.IList<DE.Zaldetor.Radialmenulib.MenuItem>? p0, int p1, global::Android.Graphics.Drawables.Drawable? p2, global::Android.Views.View? p3, float p4, float p5, global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType? p6)
		{
			const string __id = "show.(Ljava/util/List;ILandroid/graphics/drawable/Drawable;Landroid/view/View;FFLde/zaldetor/radialmenulib/RadialMenuView$ShowType;)V";
			var native_p0 = global::Android.Runtime.JavaList<DE.Zaldetor.Radialmenulib.MenuItem>.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [7];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				// The ShowType is the last JNI argument, matching the trailing ShowType in the
				// signature string; its handle is borrowed, so it is kept alive instead of
				// deleted.
				__args [6] = new JniArgumentValue ((p6 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p6).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p3);
				global::System.GC.KeepAlive (p6);
			}
		}

		static Delegate? cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_FF;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the show overload without a View: list, int, Drawable and two floats.
		/// </summary>
		static Delegate GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_FFHandler ()
		{
			if (cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_FF == null)
				cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_FF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, IntPtr, float, float>) n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_FF);
			return cb_show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_FF;
		}

		/// <summary>
		/// With no View parameter, the floats move up to p3 and p4, so this handler's parameter
		/// names differ from the View-taking overloads.
		/// </summary>
		static void n_Show_Ljava_util_List_ILandroid_graphics_drawable_Drawable_FF (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, IntPtr native_p2, float p3, float p4)
		{
			var __this = global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Android.Runtime.JavaList<global::DE.Zaldetor.Radialmenulib.MenuItem>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			var p2 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.Show (p0, p1, p2, p3, p4);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView']/method[@name='show' and count(parameter)=5 and parameter[1][@type='java.util.List&lt;de.zaldetor.radialmenulib.MenuItem&gt;'] and parameter[2][@type='int'] and parameter[3][@type='android.graphics.drawable.Drawable'] and parameter[4][@type='float'] and parameter[5][@type='float']]"
		[global::Android.Runtime.Register("show", "(Ljava/util/List;ILandroid/graphics/drawable/Drawable;FF)V", "GetShow_Ljava_util_List_ILandroid_graphics_drawable_Drawable_FFHandler")]
		public virtual unsafe void Show (global::System.Collections.Generic.IList<DE.Zaldetor.Radialmenulib.MenuItem>? p0, int p1, global::Android.Graphics.Drawables.Drawable? p2, float p3, float p4)
		{
			const string __id = "show.(Ljava/util/List;ILandroid/graphics/drawable/Drawable;FF)V";
			var native_p0 = global::Android.Runtime.JavaList<DE.Zaldetor.Radialmenulib.MenuItem>.ToLocalJniHandle (p0);
			try {
				// Five slots: one list reference, one int, one Drawable handle and two floats.
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The finally releases the list's local reference and keeps p0 and p2 alive; no
				// View is involved in this overload.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p2);
			}
		}

		/// <summary>
		/// One implementor is shared by all four visibility events and held weakly, so this field
		/// alone does not keep it alive. EventHelper creates a new implementor through the factory
		/// when the field is empty or its target has been collected.
		/// </summary>
		WeakReference? weak_implementor_AddOnVisibilityChangedListener;

		/// <summary>
		/// The first subscription to any of the four visibility events creates the implementor and
		/// registers it with Java through AddOnVisibilityChangedListener. Later subscriptions reuse
		/// it and only combine their delegate into OnRadialMenuAppearedHandler, so Java holds at
		/// most one listener from these events at a time.
		/// </summary>
		public event global::System.EventHandler<RadialMenuAppearedEventArgs> RadialMenuAppeared {
			add {
				EventHelper.AddEventHandler<IOnVisibilityChangedListener, IOnVisibilityChangedListenerImplementor> (
						ref weak_implementor_AddOnVisibilityChangedListener,
						__CreateIOnVisibilityChangedListenerImplementor,
						AddOnVisibilityChangedListener,
						__h => __h.OnRadialMenuAppearedHandler += value);
			}
			// Removes the delegate from the shared implementor. Once __IsEmpty reports that all
			// four handler fields are null, the implementor is passed to
			// RemoveOnVisibilityChangedListener, so Java stops calling it.
			remove {
				EventHelper.RemoveEventHandler<IOnVisibilityChangedListener, IOnVisibilityChangedListenerImplementor> (
						ref weak_implementor_AddOnVisibilityChangedListener,
						IOnVisibilityChangedListenerImplementor.__IsEmpty,
						(__v) => RemoveOnVisibilityChangedListener (__v),
						__h => __h.OnRadialMenuAppearedHandler -= value);
			}
		}

		/// <summary>
		/// Shares the implementor with the other three events; subscribing here after
		/// RadialMenuAppeared registers no second listener with Java.
		/// </summary>
		public event global::System.EventHandler<RadialMenuDisappearedEventArgs> RadialMenuDisappeared {
			add {
				EventHelper.AddEventHandler<IOnVisibilityChangedListener, IOnVisibilityChangedListenerImplementor> (
						ref weak_implementor_AddOnVisibilityChangedListener,
						__CreateIOnVisibilityChangedListenerImplementor,
						AddOnVisibilityChangedListener,
						__h => __h.OnRadialMenuDisappearedHandler += value);
			}
			// Unregistering with Java happens only when no handler of any of the four events is
			// left, not when this event alone becomes empty.
			remove {
				EventHelper.RemoveEventHandler<IOnVisibilityChangedListener, IOnVisibilityChangedListenerImplementor> (
						ref weak_implementor_AddOnVisibilityChangedListener,
						IOnVisibilityChangedListenerImplementor.__IsEmpty,
						(__v) => RemoveOnVisibilityChangedListener (__v),
						__h => __h.OnRadialMenuDisappearedHandler -= value);
			}
		}

		/// <summary>
		/// Fires when Java calls onRadialMenuWillAppear on the shared implementor, and carries its
		/// Id argument in the event args.
		/// </summary>
		public event global::System.EventHandler<RadialMenuWillAppearEventArgs> RadialMenuWillAppear {
			add {
				EventHelper.AddEventHandler<IOnVisibilityChangedListener, IOnVisibilityChangedListenerImplementor> (
						ref weak_implementor_AddOnVisibilityChangedListener,
						__CreateIOnVisibilityChangedListenerImplementor,
						AddOnVisibilityChangedListener,
						__h => __h.OnRadialMenuWillAppearHandler += value);
			}
			remove {
				EventHelper.RemoveEventHandler<IOnVisibilityChangedListener, IOnVisibilityChangedListenerImplementor> (
						ref weak_implementor_AddOnVisibilityChangedListener,
						IOnVisibilityChangedListenerImplementor.__IsEmpty,
						(__v) => RemoveOnVisibilityChangedListener (__v),
						__h => __h.OnRadialMenuWillAppearHandler -= value);
			}
		}

		/// <summary>
		/// Fires on Java's onRadialMenuWillDisappear and carries its MenuItem argument.
		/// </summary>
		public event global::System.EventHandler<RadialMenuWillDisappearEventArgs> RadialMenuWillDisappear {
			add {
				EventHelper.AddEventHandler<IOnVisibilityChangedListener, IOnVisibilityChangedListenerImplementor> (
						ref weak_implementor_AddOnVisibilityChangedListener,
						__CreateIOnVisibilityChangedListenerImplementor,
						AddOnVisibilityChangedListener,
						__h => __h.OnRadialMenuWillDisappearHandler += value);
			}
			remove {
				EventHelper.RemoveEventHandler<IOnVisibilityChangedListener, IOnVisibilityChangedListenerImplementor> (
						ref weak_implementor_AddOnVisibilityChangedListener,
						IOnVisibilityChangedListenerImplementor.__IsEmpty,
						(__v) => RemoveOnVisibilityChangedListener (__v),
						__h => __h.OnRadialMenuWillDisappearHandler -= value);
			}
		}

		/// <summary>
		/// Passes this so that every handler receives the view itself as sender.
		/// </summary>
		IOnVisibilityChangedListenerImplementor __CreateIOnVisibilityChangedListenerImplementor ()
		{
			return new IOnVisibilityChangedListenerImplementor (this);
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='de.zaldetor.radialmenulib']/interface[@name='RadialMenuView.OnVisibilityChangedListener']"
		[global::Android.Runtime.Register ("de/zaldetor/radialmenulib/RadialMenuView$OnVisibilityChangedListener", "", "DE.Zaldetor.Radialmenulib.RadialMenuView/IOnVisibilityChangedListenerInvoker")]
		public interface IOnVisibilityChangedListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {

			/// <summary>
			/// The third Register string names the connector in the invoker class and the assembly
			/// that holds it. Java calls on a C# implementer of this interface are routed through
			/// that connector.
			/// </summary>
			[global::Android.Runtime.Register ("onRadialMenuAppeared", "(Lde/zaldetor/radialmenulib/Id;)V", "GetOnRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_Handler:DE.Zaldetor.Radialmenulib.RadialMenuView/IOnVisibilityChangedListenerInvoker, AndroidRadialMenu")]
			void OnRadialMenuAppeared (global::DE.Zaldetor.Radialmenulib.Id? p0);

			/// <summary>
			/// The disappear callbacks carry a MenuItem, while the appear callbacks carry an Id;
			/// the event args classes below keep the same split.
			/// </summary>
			[global::Android.Runtime.Register ("onRadialMenuDisappeared", "(Lde/zaldetor/radialmenulib/MenuItem;)V", "GetOnRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_Handler:DE.Zaldetor.Radialmenulib.RadialMenuView/IOnVisibilityChangedListenerInvoker, AndroidRadialMenu")]
			void OnRadialMenuDisappeared (global::DE.Zaldetor.Radialmenulib.MenuItem? p0);

			[global::Android.Runtime.Register ("onRadialMenuWillAppear", "(Lde/zaldetor/radialmenulib/Id;)V", "GetOnRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_Handler:DE.Zaldetor.Radialmenulib.RadialMenuView/IOnVisibilityChangedListenerInvoker, AndroidRadialMenu")]
			void OnRadialMenuWillAppear (global::DE.Zaldetor.Radialmenulib.Id? p0);

			[global::Android.Runtime.Register ("onRadialMenuWillDisappear", "(Lde/zaldetor/radialmenulib/MenuItem;)V", "GetOnRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_Handler:DE.Zaldetor.Radialmenulib.RadialMenuView/IOnVisibilityChangedListenerInvoker, AndroidRadialMenu")]
			void OnRadialMenuWillDisappear (global::DE.Zaldetor.Radialmenulib.MenuItem? p0);
		}

		/// <summary>
		/// Wraps a Java object that implements the listener but has no C# class of its own, so C#
		/// code can call it through the interface.
		/// </summary>
		[global::Android.Runtime.Register ("de/zaldetor/radialmenulib/RadialMenuView$OnVisibilityChangedListener", DoNotGenerateAcw=true)]
		internal class IOnVisibilityChangedListenerInvoker : global::Java.Lang.Object, IOnVisibilityChangedListener {

			/// <summary>
			/// The new modifier hides the base member table, so member lookups for this wrapper
			/// resolve against the listener interface.
			/// </summary>
			internal static new readonly JniPeerMembers _members = new JniPeerMembers ("de/zaldetor/radialmenulib/RadialMenuView$OnVisibilityChangedListener", typeof (IOnVisibilityChangedListenerInvoker));

			/// <summary>
			/// Handle of the interface class, used by Validate to test handles. It differs from the
			/// instance field class_ref, which holds the object's concrete class.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the instance's own class reference rather than the interface's, because the
			/// methods are looked up on the concrete class that implements them.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's concrete class. It is owned by this invoker
			/// and released in Dispose.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the interface view of a handle; new hides the base GetObject so that callers
			/// of this type get the interface type back.
			/// </summary>
			public static new IOnVisibilityChangedListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IOnVisibilityChangedListener> (handle, transfer)!;
			}

			/// <summary>
			/// Runs inside the base constructor's argument list, before any wrapper exists. A
			/// handle whose object does not implement the listener therefore throws
			/// InvalidCastException naming the object's actual Java class, and no invoker is built.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "de.zaldetor.radialmenulib.RadialMenuView.OnVisibilityChangedListener"));
				return handle;
			}

			/// <summary>
			/// Deletes the class reference before the base releases the object. Zeroing the field
			/// makes a second Dispose skip the delete instead of freeing the reference twice.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// GetObjectClass yields a local reference, which lasts only for the current JNI frame.
			/// It is promoted to a global reference so it stays valid for later calls from any
			/// thread, and the local one is freed at once.
			/// </summary>
			public IOnVisibilityChangedListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}
			
			static Delegate? cb_onRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_;
#pragma warning disable 0169
			/// <summary>
			/// Connector for onRadialMenuAppeared, referenced by the interface's Register attribute
			/// for C# classes that implement the listener.
			/// </summary>
			static Delegate GetOnRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_Handler ()
			{
				if (cb_onRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_ == null)
					cb_onRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_);
				return cb_onRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_;
			}

			/// <summary>
			/// Resolves the Java this to its managed listener and converts the Id handle, then
			/// calls OnRadialMenuAppeared. For the implementor class below, this is how Java
			/// callbacks reach the C# events.
			/// </summary>
			static void n_OnRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<DE.Zaldetor.Radialmenulib.RadialMenuView.IOnVisibilityChangedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var p0 = global::Java.Lang.Object.GetObject<DE.Zaldetor.Radialmenulib.Id> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnRadialMenuAppeared (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID cached per invoker instance. Zero means it has not been looked up yet, so
			/// the first call pays for GetMethodID and later calls reuse the ID.
			/// </summary>
			IntPtr id_onRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_;
			public unsafe void OnRadialMenuAppeared (DE.Zaldetor.Radialmenulib.Id? p0)
			{
				// Looks the method up on class_ref, the object's concrete class, which is why the
				// constructor must have filled that field first.
				if (id_onRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_ == IntPtr.Zero)
					id_onRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_ = JNIEnv.GetMethodID (class_ref, "onRadialMenuAppeared", "(Lde/zaldetor/radialmenulib/Id;)V");
				JValue* __args = stackalloc JValue [1];
				// JValue wraps the Id's handle; the argument block is on the stack and lasts only
				// for this call.
				__args [0] = new JValue (p0);
				// CallVoidMethod dispatches virtually on the wrapped object, so the Java object's
				// own onRadialMenuAppeared runs.
				JNIEnv.CallVoidMethod (Handle, id_onRadialMenuAppeared_Lde_zaldetor_radialmenulib_Id_, __args);
			}
			
			static Delegate? cb_onRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_;
#pragma warning disable 0169
			static Delegate GetOnRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_Handler ()
			{
				if (cb_onRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_ == null)
					cb_onRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_);
				return cb_onRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_;
			}

			/// <summary>
			/// Same route as the appear handler, but it converts a MenuItem handle instead of an
			/// Id.
			/// </summary>
			static void n_OnRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<DE.Zaldetor.Radialmenulib.RadialMenuView.IOnVisibilityChangedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var p0 = global::Java.Lang.Object.GetObject<DE.Zaldetor.Radialmenulib.MenuItem> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnRadialMenuDisappeared (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache for the onRadialMenuDisappeared method ID, filled on first use.
			/// </summary>
			IntPtr id_onRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_;
			public unsafe void OnRadialMenuDisappeared (DE.Zaldetor.Radialmenulib.MenuItem? p0)
			{
				// The signature string must name MenuItem, not Id, or GetMethodID finds nothing on
				// the class.
				if (id_onRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_ == IntPtr.Zero)
					id_onRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_ = JNIEnv.GetMethodID (class_ref, "onRadialMenuDisappeared", "(Lde/zaldetor/radialmenulib/MenuItem;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// Virtual dispatch on Handle runs the Java implementation with the item as its
				// single argument.
				JNIEnv.CallVoidMethod (Handle, id_onRadialMenuDisappeared_Lde_zaldetor_radialmenulib_MenuItem_, __args);
			}
			
			static Delegate? cb_onRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_;
#pragma warning disable 0169
			static Delegate GetOnRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_Handler ()
			{
				if (cb_onRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_ == null)
					cb_onRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_);
				return cb_onRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_;
			}

			/// <summary>
			/// Converts the Id handle and forwards to OnRadialMenuWillAppear on the managed
			/// listener.
			/// </summary>
			static void n_OnRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<DE.Zaldetor.Radialmenulib.RadialMenuView.IOnVisibilityChangedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var p0 = global::Java.Lang.Object.GetObject<DE.Zaldetor.Radialmenulib.Id> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnRadialMenuWillAppear (p0);
			}
#pragma warning restore 0169

			IntPtr id_onRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_;
			public unsafe void OnRadialMenuWillAppear (DE.Zaldetor.Radialmenulib.Id? p0)
			{
				// Resolves onRadialMenuWillAppear once per invoker; each invoker keeps its own ID
				// cache.
				if (id_onRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_ == IntPtr.Zero)
					id_onRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_ = JNIEnv.GetMethodID (class_ref, "onRadialMenuWillAppear", "(Lde/zaldetor/radialmenulib/Id;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// Invokes the Java method on the wrapped object with the Id argument.
				JNIEnv.CallVoidMethod (Handle, id_onRadialMenuWillAppear_Lde_zaldetor_radialmenulib_Id_, __args);
			}
			
			static Delegate? cb_onRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_;
#pragma warning disable 0169
			static Delegate GetOnRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_Handler ()
			{
				if (cb_onRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_ == null)
					cb_onRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_);
				return cb_onRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_;
			}

			/// <summary>
			/// Converts the MenuItem handle and forwards to OnRadialMenuWillDisappear on the
			/// managed listener.
			/// </summary>
			static void n_OnRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<DE.Zaldetor.Radialmenulib.RadialMenuView.IOnVisibilityChangedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var p0 = global::Java.Lang.Object.GetObject<DE.Zaldetor.Radialmenulib.MenuItem> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnRadialMenuWillDisappear (p0);
			}
#pragma warning restore 0169

			IntPtr id_onRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_;
			public unsafe void OnRadialMenuWillDisappear (DE.Zaldetor.Radialmenulib.MenuItem? p0)
			{
				// Resolves onRadialMenuWillDisappear on first use, against the same concrete class
				// reference.
				if (id_onRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_ == IntPtr.Zero)
					id_onRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_ = JNIEnv.GetMethodID (class_ref, "onRadialMenuWillDisappear", "(Lde/zaldetor/radialmenulib/MenuItem;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// Invokes the Java method on the wrapped object with the item argument.
				JNIEnv.CallVoidMethod (Handle, id_onRadialMenuWillDisappear_Lde_zaldetor_radialmenulib_MenuItem_, __args);
			}

		}

		/// <summary>
		/// Carries the Id from onRadialMenuAppeared to RadialMenuAppeared handlers unchanged,
		/// including null; MenuId is read-only.
		/// </summary>
		public class RadialMenuAppearedEventArgs : global::System.EventArgs {

			public RadialMenuAppearedEventArgs (global::DE.Zaldetor.Radialmenulib.Id? p0)
			{
				this.menuId = p0;
			}

			global::DE.Zaldetor.Radialmenulib.Id? menuId;
			public global::DE.Zaldetor.Radialmenulib.Id? MenuId {
				get { return menuId; }
			}
		}

		/// <summary>
		/// Carries the MenuItem from onRadialMenuDisappeared, which may be null, to
		/// RadialMenuDisappeared handlers.
		/// </summary>
		public class RadialMenuDisappearedEventArgs : global::System.EventArgs {

			public RadialMenuDisappearedEventArgs (global::DE.Zaldetor.Radialmenulib.MenuItem? p0)
			{
				this.item = p0;
			}

			global::DE.Zaldetor.Radialmenulib.MenuItem? item;
			public global::DE.Zaldetor.Radialmenulib.MenuItem? Item {
				get { return item; }
			}
		}

		/// <summary>
		/// Same shape as RadialMenuAppearedEventArgs, used for the will-appear callback.
		/// </summary>
		public class RadialMenuWillAppearEventArgs : global::System.EventArgs {

			public RadialMenuWillAppearEventArgs (global::DE.Zaldetor.Radialmenulib.Id? p0)
			{
				this.menuId = p0;
			}

			global::DE.Zaldetor.Radialmenulib.Id? menuId;
			public global::DE.Zaldetor.Radialmenulib.Id? MenuId {
				get { return menuId; }
			}
		}

		/// <summary>
		/// Same shape as RadialMenuDisappearedEventArgs, used for the will-disappear callback.
		/// </summary>
		public class RadialMenuWillDisappearEventArgs : global::System.EventArgs {

			public RadialMenuWillDisappearEventArgs (global::DE.Zaldetor.Radialmenulib.MenuItem? p0)
			{
				this.item = p0;
			}

			global::DE.Zaldetor.Radialmenulib.MenuItem? item;
			public global::DE.Zaldetor.Radialmenulib.MenuItem? Item {
				get { return item; }
			}
		}

		/// <summary>
		/// Backed by the Java class named in Register, which implements the listener and forwards
		/// each callback to this object's On* methods. All four RadialMenu events feed their
		/// delegates into this one object.
		/// </summary>
		[global::Android.Runtime.Register ("mono/de/zaldetor/radialmenulib/RadialMenuView_OnVisibilityChangedListenerImplementor")]
		internal sealed class IOnVisibilityChangedListenerImplementor : global::Java.Lang.Object, IOnVisibilityChangedListener {
			/// <summary>
			/// Passed as sender to every handler; __CreateIOnVisibilityChangedListenerImplementor
			/// sets it to the view.
			/// </summary>
			object sender;

			/// <summary>
			/// StartCreateInstance in the base argument list creates the Java object through its
			/// no-argument constructor, and the base takes over that local reference.
			/// FinishCreateInstance then completes construction once Handle is set.
			/// </summary>
			public IOnVisibilityChangedListenerImplementor (object sender)
				: base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/de/zaldetor/radialmenulib/RadialMenuView_OnVisibilityChangedListenerImplementor", "()V"),
					JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
				this.sender = sender;
			}

			/// <summary>
			/// Public multicast field that the RadialMenuAppeared accessors combine into and
			/// subtract from; it is null when no handler is attached.
			/// </summary>
			public EventHandler<RadialMenuAppearedEventArgs>? OnRadialMenuAppearedHandler;
			public void OnRadialMenuAppeared (global::DE.Zaldetor.Radialmenulib.Id? p0)
			{
				// Copies the field into a local before the null check, so a removal on another
				// thread between check and call cannot leave the invocation with null.
				EventHandler<RadialMenuAppearedEventArgs>? handler = OnRadialMenuAppearedHandler;
				// With no subscriber, the callback returns without creating event args.
				if (handler != null)
					handler (sender, new RadialMenuAppearedEventArgs (p0));
			}

			/// <summary>
			/// Delegate list for RadialMenuDisappeared, kept apart from the other three so that
			/// each event fires only its own handlers.
			/// </summary>
			public EventHandler<RadialMenuDisappearedEventArgs>? OnRadialMenuDisappearedHandler;
			public void OnRadialMenuDisappeared (global::DE.Zaldetor.Radialmenulib.MenuItem? p0)
			{
				// Same snapshot pattern as OnRadialMenuAppeared, applied to the disappear
				// handlers.
				EventHandler<RadialMenuDisappearedEventArgs>? handler = OnRadialMenuDisappearedHandler;
				if (handler != null)
					handler (sender, new RadialMenuDisappearedEventArgs (p0));
			}

			/// <summary>
			/// Delegate list for RadialMenuWillAppear.
			/// </summary>
			public EventHandler<RadialMenuWillAppearEventArgs>? OnRadialMenuWillAppearHandler;
			public void OnRadialMenuWillAppear (global::DE.Zaldetor.Radialmenulib.Id? p0)
			{
				EventHandler<RadialMenuWillAppearEventArgs>? handler = OnRadialMenuWillAppearHandler;
				if (handler != null)
					handler (sender, new RadialMenuWillAppearEventArgs (p0));
			}

			/// <summary>
			/// Delegate list for RadialMenuWillDisappear.
			/// </summary>
			public EventHandler<RadialMenuWillDisappearEventArgs>? OnRadialMenuWillDisappearHandler;
			public void OnRadialMenuWillDisappear (global::DE.Zaldetor.Radialmenulib.MenuItem? p0)
			{
				EventHandler<RadialMenuWillDisappearEventArgs>? handler = OnRadialMenuWillDisappearHandler;
				if (handler != null)
					handler (sender, new RadialMenuWillDisappearEventArgs (p0));
			}

			/// <summary>
			/// True only when all four handler fields are null. For example, after subscribing to
			/// RadialMenuAppeared and RadialMenuDisappeared and then removing the Appeared handler,
			/// it still returns false, so the Java listener stays registered.
			/// </summary>
			internal static bool __IsEmpty (IOnVisibilityChangedListenerImplementor value)
			{
				return value.OnRadialMenuAppearedHandler == null && value.OnRadialMenuDisappearedHandler == null && value.OnRadialMenuWillAppearHandler == null && value.OnRadialMenuWillDisappearHandler == null;
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView.ShowType']"
		[global::Android.Runtime.Register ("de/zaldetor/radialmenulib/RadialMenuView$ShowType", DoNotGenerateAcw = true)]
		public sealed class ShowType : global::Java.Lang.Enum {

			/// <summary>
			/// Member table for the Java ShowType enum; static field reads and static methods below
			/// go through it.
			/// </summary>
			internal static new readonly JniPeerMembers _members = new XAPeerMembers ("de/zaldetor/radialmenulib/RadialMenuView$ShowType", typeof (ShowType));

			// Metadata.xml XPath field reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView.ShowType']/field[@name='AUTO_MOVE']"
			[global::Android.Runtime.Register ("AUTO_MOVE")]
			public static global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType? AutoMove {
				// Reads the AUTO_MOVE static field on every access rather than caching it.
				// TransferLocalRef lets the returned wrapper take over the field value's local
				// reference.
				get {
					return global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType> (_members.StaticFields.GetObjectValue ("AUTO_MOVE.Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView.ShowType']/field[@name='NO_MOVE']"
			[global::Android.Runtime.Register ("NO_MOVE")]
			public static global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType? NoMove {
				// Reads NO_MOVE the same way, with no caching on the C# side.
				get {
					return global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType> (_members.StaticFields.GetObjectValue ("NO_MOVE.Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView.ShowType']/field[@name='SEMI_AUTO_MOVE']"
			[global::Android.Runtime.Register ("SEMI_AUTO_MOVE")]
			public static global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType? SemiAutoMove {
				// Reads SEMI_AUTO_MOVE the same way; the key gives the field name and its JNI
				// type.
				get {
					return global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType> (_members.StaticFields.GetObjectValue ("SEMI_AUTO_MOVE.Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			internal static IntPtr class_ref {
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
			/// Wraps an existing enum constant; only the runtime and this assembly create ShowType
			/// wrappers, through this constructor.
			/// </summary>
			internal ShowType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView.ShowType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;", "")]
			public static unsafe global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType? ValueOf (string? p0)
			{
				// Calls the enum's static valueOf. Java enum valueOf is case-sensitive and throws
				// for a name that matches no constant exactly, so "NO_MOVE" succeeds and "no_move"
				// fails.
				const string __id = "valueOf.(Ljava/lang/String;)Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;";
				var native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					// Static call, so only the argument block is passed and no receiver.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					// Wraps the returned constant and takes over its local reference.
					return global::Java.Lang.Object.GetObject<global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='de.zaldetor.radialmenulib']/class[@name='RadialMenuView.ShowType']/method[@name='values' and count(parameter)=0]"
			[global::Android.Runtime.Register ("values", "()[Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;", "")]
			public static unsafe global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType[]? Values ()
			{
				// Calls the static values(). GetArray converts the Java array into a managed
				// ShowType array and releases the local reference, so each call returns a fresh
				// array that callers may modify freely.
				const string __id = "values.()[Lde/zaldetor/radialmenulib/RadialMenuView$ShowType;";
				return (global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType[]?)JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::DE.Zaldetor.Radialmenulib.RadialMenuView.ShowType));
			}

		}
	}
}
