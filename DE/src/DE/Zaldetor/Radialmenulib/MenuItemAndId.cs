/*
 * Managed peers for two Java classes of a radial menu library. Each wraps a Java object that
 * already exists, by its handle, and adds no members beyond the JNI lookup table. DoNotGenerateAcw
 * means no Java wrapper class is generated for them.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace DE.Zaldetor.Radialmenulib
{
    // Binding of de.zaldetor.radialmenulib.Id, the id a radial menu reports when it appears.
    [Register("de/zaldetor/radialmenulib/Id", DoNotGenerateAcw = true)]
    public class Id : global::Java.Lang.Object
    {
        /// <summary>
        /// One table per class, built from the Java class name, which the JniPeerMembers override
        /// returns so the runtime resolves members against that class.
        /// </summary>
        internal static readonly JniPeerMembers _members = new XAPeerMembers("de/zaldetor/radialmenulib/Id", typeof(Id));

        /// <summary>
        /// The runtime calls this when wrapping a reference it already holds; transfer says whether
        /// the handle is borrowed or owned.
        /// </summary>
        protected Id(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }
    }

    // Binding of de.zaldetor.radialmenulib.MenuItem, one entry of a radial menu.
    [Register("de/zaldetor/radialmenulib/MenuItem", DoNotGenerateAcw = true)]
    public class MenuItem : global::Java.Lang.Object
    {
        /// <summary>
        /// Same per-class table as in Id, here for the MenuItem Java class.
        /// </summary>
        internal static readonly JniPeerMembers _members = new XAPeerMembers("de/zaldetor/radialmenulib/MenuItem", typeof(MenuItem));

        protected MenuItem(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }
    }
}
