using System;
using Android.Runtime;
using Java.Interop;

namespace DE.Zaldetor.Radialmenulib
{
	public partial class Group
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Group"/> class.
		/// </summary>
		/// <param name="p0">The id of this group.</param>		
		[Register (".ctor", "(I)V", "")]
		public unsafe Group (int p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A derived Java type may already have created the peer while the base constructor
			// ran; creating a second Java object here would orphan the first.
			if (Handle != IntPtr.Zero)
				return;

			const string signature = "(I)V";
			JniArgumentValue* args = stackalloc JniArgumentValue [1];
			args [0] = new JniArgumentValue (p0);
			var instance = _members.InstanceMethods.StartCreateInstance (signature, GetType (), args);
			// The handle must be set between the two create calls, so that the Java constructor
			// can call back into this managed instance.
			SetHandle (instance.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (signature, this, args);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Group"/> class.
		/// </summary>
		/// <param name="p0">The id of this group.</param>
		/// <param name="p1">The <see cref="IColorGenerator"/> to use for this group.</param>
		[Register (".ctor", "(ILde/zaldetor/radialmenulib/ColorGenerator;)V", "")]
		public unsafe Group (int p0, global::DE.Zaldetor.Radialmenulib.IColorGenerator p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			const string signature = "(ILde/zaldetor/radialmenulib/ColorGenerator;)V";
			JniArgumentValue* args = stackalloc JniArgumentValue [2];
			args [0] = new JniArgumentValue (p0);
			// A null generator is passed to Java as a null reference.
			args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
			var instance = _members.InstanceMethods.StartCreateInstance (signature, GetType (), args);
			SetHandle (instance.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (signature, this, args);
			// Keeps the generator's managed wrapper alive until the Java constructor has used its
			// handle.
			GC.KeepAlive (p1);
		}

	}
}
