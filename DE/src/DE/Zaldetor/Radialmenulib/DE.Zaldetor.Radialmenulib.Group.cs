/*
 * Exposes a Java Group class to managed code and lets Java call back into managed overrides. Each
 * property or method looks up its Java member through the shared _members table and invokes it
 * virtually. Each n_ callback wraps the incoming Java object and calls the managed member. The
 * handler methods named in the Register attributes create these callbacks once and cache them in
 * the static cb_ fields.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace DE.Zaldetor.Radialmenulib
{
	[Register ("de/zaldetor/radialmenulib/Group", DoNotGenerateAcw = true)]
	public partial class Group : global::Java.Lang.Object
	{
		[Register ("NO_GROUP_COLOR")]
		public const int NoGroupColor = -1;

		/// <summary>
		/// Shared by every member of the class, keyed by the Java class name, so method and field
		/// IDs are resolved against that one class.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("de/zaldetor/radialmenulib/Group", typeof (Group));

		static Delegate cb_isDefault;
		static Delegate cb_getNextColor;
		static Delegate cb_compareTo_Lde_zaldetor_radialmenulib_Group_;

		[Register ("defaultGroup")]
		protected static Group DefaultGroup {
			get {
				const string fieldId = "defaultGroup.Lde/zaldetor/radialmenulib/Group;";
				var value = _members.StaticFields.GetObjectValue (fieldId);
				// TransferLocalRef hands the local reference returned by the static field read to
				// the wrapper, which takes care of releasing it.
				return global::Java.Lang.Object.GetObject<Group> (value.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an already existing Java object instead of creating a new
		/// one.
		/// </summary>
		protected Group (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static Delegate GetIsDefaultHandler ()
		{
			// The delegate is created on first request and reused, so Java gets the same callback
			// on every registration.
			if (cb_isDefault == null)
				cb_isDefault = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDefault);
			return cb_isDefault;
		}

		static bool n_IsDefault (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer leaves the reference with the Java caller, since the callback does not
			// own it.
			var group = global::Java.Lang.Object.GetObject<Group> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return group.IsDefault;
		}

		public virtual unsafe bool IsDefault {
			[Register ("isDefault", "()Z", "GetIsDefaultHandler")]
			get {
				const string methodId = "isDefault.()Z";
				// Virtual dispatch means a Java subclass override of isDefault is the one that
				// runs; null is passed because the method takes no arguments.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (methodId, this, null);
			}
		}

		static Delegate GetGetNextColorHandler ()
		{
			if (cb_getNextColor == null)
				cb_getNextColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetNextColor);
			return cb_getNextColor;
		}

		static int n_GetNextColor (IntPtr jnienv, IntPtr native__this)
		{
			var group = global::Java.Lang.Object.GetObject<Group> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return group.NextColor;
		}

		public virtual unsafe int NextColor {
			[Register ("getNextColor", "()I", "GetGetNextColorHandler")]
			get {
				const string methodId = "getNextColor.()I";
				// Same pattern as IsDefault: the Java getNextColor result is returned unchanged as
				// an int.
				return _members.InstanceMethods.InvokeVirtualInt32Method (methodId, this, null);
			}
		}

		static Delegate GetCompareTo_Lde_zaldetor_radialmenulib_Group_Handler ()
		{
			if (cb_compareTo_Lde_zaldetor_radialmenulib_Group_ == null)
				cb_compareTo_Lde_zaldetor_radialmenulib_Group_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int>) n_CompareTo_Lde_zaldetor_radialmenulib_Group_);
			return cb_compareTo_Lde_zaldetor_radialmenulib_Group_;
		}

		static int n_CompareTo_Lde_zaldetor_radialmenulib_Group_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var self = global::Java.Lang.Object.GetObject<Group> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var other = global::Java.Lang.Object.GetObject<Group> (native_p0, JniHandleOwnership.DoNotTransfer);
			return self.CompareTo (other);
		}

		[Register ("compareTo", "(Lde/zaldetor/radialmenulib/Group;)I", "GetCompareTo_Lde_zaldetor_radialmenulib_Group_Handler")]
		public virtual unsafe int CompareTo (Group p0)
		{
			const string methodId = "compareTo.(Lde/zaldetor/radialmenulib/Group;)I";
			JniArgumentValue* args = stackalloc JniArgumentValue [1];
			// A null argument reaches Java as a null reference rather than failing here.
			args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : p0.Handle);
			int result = _members.InstanceMethods.InvokeVirtualInt32Method (methodId, this, args);
			// Only the raw handle of p0 went into args, so this keeps the managed wrapper alive
			// until the Java call has returned.
			GC.KeepAlive (p0);
			return result;
		}
	}
}
