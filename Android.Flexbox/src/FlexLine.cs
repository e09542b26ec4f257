/*
 * Wraps an existing Java object handle in a managed peer. It has no members of its own, only the
 * peer-member table and the base handle plumbing.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Flexbox
{
    // Binding of com.google.android.flexbox.FlexLine, one line of items that the layout manager hands out.
    [Register("com/google/android/flexbox/FlexLine", DoNotGenerateAcw = true)]
    public class FlexLine : global::Java.Lang.Object
    {
        /// <summary>
        /// Shared by every instance; its class name must match the Register attribute above.
        /// </summary>
        internal static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/flexbox/FlexLine", typeof(FlexLine));

        /// <summary>
        /// transfer tells the base whether it takes over the given reference or leaves it with the
        /// caller.
        /// </summary>
        protected FlexLine(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }
    }
}
