/*
 * Exposes a Java X509 trust manager class to managed code and lets managed subclasses take part in
 * it. SafeX509TrustManager either wraps an existing Java object or creates a new one around a base
 * X509TrustManager. Each Java method is paired with a managed method, a static n_ callback and a
 * cached delegate. The managed virtual methods call into Java, and the n_ callbacks let Java call
 * into managed overrides. Every crossing copies certificate arrays out and back, converts strings
 * and deletes its temporary local JNI references. SafeX509TrustManagerInvoker is a concrete
 * subclass that wraps a Java handle and forwards the two abstract failure handlers to the Java
 * object's own implementations.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Security.Cert;
using Javax.Net.Ssl;

namespace DorvaLin.Android.NativeHelpers;
  

/// <summary>
/// Binds this managed type to the Java class named in the attribute; DoNotGenerateAcw marks that no
/// Java wrapper class is produced for this managed type itself.
/// </summary>
[Register ("dorvaLin/android/nativeHelpers/SafeX509TrustManager", DoNotGenerateAcw=true)]
  
    public abstract class SafeX509TrustManager : global::Java.Lang.Object, global::Javax.Net.Ssl.IX509TrustManager {
       
        /// <summary>
        /// The JNI class handle comes from the shared peer members. The `new` modifier hides the
        /// base class_ref, so code in this type resolves to this Java class rather than
        /// java.lang.Object.
        /// </summary>
        internal static new nint class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType report this binding's Java class and managed type from
        /// _members, so Java.Lang.Object logic uses this class instead of its own.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
        protected override nint ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java object; transfer decides whether this wrapper takes over the
        /// given reference or leaves it with the caller. The invoker reaches the base class through
        /// this constructor.
        /// </summary>
        protected SafeX509TrustManager (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        /// <summary>
        /// Creates a new Java instance that is built around baseTrustManager, which may be null.
        /// </summary>
        [Register (".ctor", "(Ljavax/net/ssl/X509TrustManager;)V", "")]
        public unsafe SafeX509TrustManager (global::Javax.Net.Ssl.IX509TrustManager baseTrustManager) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            const string __id = "(Ljavax/net/ssl/X509TrustManager;)V";

            // A non-zero handle means this managed object is already bound to a Java instance, so
            // the method returns instead of creating a second Java peer.
            if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
                return;

            try {
                // Single constructor argument: the base trust manager's existing handle, or Zero,
                // which Java receives as null.
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((baseTrustManager == null) ? IntPtr.Zero : ((global::Java.Lang.Object) baseTrustManager).Handle);
                // Passing the runtime type rather than typeof(SafeX509TrustManager) lets a managed
                // subclass be created as its own Java peer class.
                var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
                // The handle is bound between StartCreateInstance and FinishCreateInstance, which
                // is the order the creation calls expect. This wrapper takes over the new local
                // reference before construction finishes.
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance (__id, this, __args);
            } finally {
                // baseTrustManager's handle was placed directly in the argument buffer, so the
                // wrapper must stay reachable until both creation calls are done. Otherwise it
                // could be collected and its reference released mid-call.
                GC.KeepAlive (baseTrustManager);
            }
        }

        /// <summary>
        /// Holds the delegate for Java's checkClientTrusted callback. It is created on first
        /// request and then reused.
        /// </summary>
        static Delegate? cb_checkClientTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_;
#pragma warning disable 0169
        /// <summary>
        /// Named as the third argument of CheckClientTrusted's Register attribute. The runtime
        /// calls it to obtain the native function it binds to the Java method.
        /// </summary>
        static Delegate GetCheckClientTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler ()
        {
            if (cb_checkClientTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ == null)
                cb_checkClientTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_CheckClientTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_);
            return cb_checkClientTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_;
        }

        /// <summary>
        /// Called when Java invokes checkClientTrusted on this object. It finds the managed peer
        /// and copies the Java array and string into managed values. It then runs the managed
        /// method, which may be overridden. Finally it copies the array elements back, so any
        /// replacements made in managed code reach the Java array. A null Java array yields a null
        /// chain and the copy back is skipped.
        /// </summary>
        static void n_CheckClientTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_chain, IntPtr native_authType)
        {
            var __this = global::Java.Lang.Object.GetObject<global::DorvaLin.Android.NativeHelpers.SafeX509TrustManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            X509Certificate[]? chain = (X509Certificate[]?) JNIEnv.GetArray (native_chain, JniHandleOwnership.DoNotTransfer, typeof (X509Certificate));
            string? authType = JNIEnv.GetString (native_authType, JniHandleOwnership.DoNotTransfer);
            __this.CheckClientTrusted (chain!, authType!);
            if (chain != null)  JNIEnv.CopyArray (chain, native_chain);
        }
#pragma warning restore 0169

        /// <summary>
        /// Calls the Java checkClientTrusted on this object. The chain is copied into a new Java
        /// array and authType into a new Java string. Both local references are released in
        /// finally, even if Java throws.
        /// </summary>
        [Register ("checkClientTrusted", "([Ljava/security/cert/X509Certificate;Ljava/lang/String;)V", "GetCheckClientTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler")]
        public virtual unsafe void CheckClientTrusted (X509Certificate[] chain, string? authType)
        {
            IntPtr native_chain = JNIEnv.NewArray (chain);
            IntPtr native_authType = JNIEnv.NewString (authType);
            try {
                JniArgumentValue* __dispatch_args = stackalloc JniArgumentValue [2];
                __dispatch_args [0] = new JniArgumentValue (native_chain);
                __dispatch_args [1] = new JniArgumentValue (native_authType);
                // The id joins the method name and its JNI signature, which selects the exact Java
                // method.
                _members.InstanceMethods.InvokeVirtualVoidMethod ("checkClientTrusted.([Ljava/security/cert/X509Certificate;Ljava/lang/String;)V", this, __dispatch_args);
            } finally {
                if (chain != null) {
                    // Java may replace array elements, so they are copied back before the
                    // temporary array is deleted. Deleting each local reference keeps repeated
                    // calls from filling the JNI local reference table.
                    JNIEnv.CopyArray (native_chain, chain);
                    JNIEnv.DeleteLocalRef (native_chain);
                }
                JNIEnv.DeleteLocalRef (native_authType);
                // The chain's elements had their handles placed in the Java array, so the chain is
                // kept reachable until the Java call has returned.
                GC.KeepAlive (chain);
            }
        }

        /// <summary>
        /// Delegate cache for the two-argument checkServerTrusted callback.
        /// </summary>
        static Delegate? cb_checkServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetCheckServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler ()
        {
            if (cb_checkServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ == null)
                cb_checkServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_CheckServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_);
            return cb_checkServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_;
        }

        /// <summary>
        /// Same marshalling as the client callback: managed copies go in and array elements are
        /// copied back to Java afterwards.
        /// </summary>
        static void n_CheckServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_chain, IntPtr native_authType)
        {
            var __this = global::Java.Lang.Object.GetObject<global::DorvaLin.Android.NativeHelpers.SafeX509TrustManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            X509Certificate[]? chain = (X509Certificate[]?) JNIEnv.GetArray (native_chain, JniHandleOwnership.DoNotTransfer, typeof (X509Certificate));
            string? authType = JNIEnv.GetString (native_authType, JniHandleOwnership.DoNotTransfer);
            __this.CheckServerTrusted (chain!, authType!);
            if (chain != null)  JNIEnv.CopyArray (chain, native_chain);
        }
#pragma warning restore 0169

        /// <summary>
        /// Calls the Java two-argument checkServerTrusted with the same conversion and cleanup as
        /// CheckClientTrusted.
        /// </summary>
        [Register ("checkServerTrusted", "([Ljava/security/cert/X509Certificate;Ljava/lang/String;)V", "GetCheckServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler")]
        public virtual unsafe void CheckServerTrusted (X509Certificate[] chain, string? authType)
        {
            IntPtr native_chain = JNIEnv.NewArray (chain);
            IntPtr native_authType = JNIEnv.NewString (authType);
            try {
                JniArgumentValue* __dispatch_args = stackalloc JniArgumentValue [2];
                __dispatch_args [0] = new JniArgumentValue (native_chain);
                __dispatch_args [1] = new JniArgumentValue (native_authType);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("checkServerTrusted.([Ljava/security/cert/X509Certificate;Ljava/lang/String;)V", this, __dispatch_args);
            } finally {
                if (chain != null) {
                    JNIEnv.CopyArray (native_chain, chain);
                    JNIEnv.DeleteLocalRef (native_chain);
                }
                JNIEnv.DeleteLocalRef (native_authType);
                GC.KeepAlive (chain);
            }
        }

        /// <summary>
        /// Delegate cache for the three-argument checkServerTrusted overload, which also takes a
        /// host string and returns a list. The extra String in its name keeps it apart from the
        /// two-argument overload.
        /// </summary>
        static Delegate? cb_checkServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetCheckServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Ljava_lang_String_Handler ()
        {
            if (cb_checkServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Ljava_lang_String_ == null)
                cb_checkServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_CheckServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Ljava_lang_String_);
            return cb_checkServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Ljava_lang_String_;
        }

        /// <summary>
        /// The managed method's list is converted to a new Java list whose local reference is
        /// returned to Java. The chain is copied back only after that result is built.
        /// </summary>
        static IntPtr n_CheckServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_chain, IntPtr native_authType, IntPtr native_host)
        {
            var __this = global::Java.Lang.Object.GetObject<global::DorvaLin.Android.NativeHelpers.SafeX509TrustManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            X509Certificate[]? chain = (X509Certificate[]?) JNIEnv.GetArray (native_chain, JniHandleOwnership.DoNotTransfer, typeof (X509Certificate));
            string? authType = JNIEnv.GetString (native_authType, JniHandleOwnership.DoNotTransfer);
            string? host = JNIEnv.GetString (native_host, JniHandleOwnership.DoNotTransfer);
            IntPtr __ret = global::Android.Runtime.JavaList<global::Java.Security.Cert.X509Certificate>.ToLocalJniHandle (__this.CheckServerTrusted (chain!, authType!, host!));
            if (chain != null)  JNIEnv.CopyArray (chain, native_chain);
            return __ret;
        }
#pragma warning restore 0169

        /// <summary>
        /// The host-aware overload passes host as a third Java string. It wraps the returned
        /// java.util.List in a JavaList that takes over the list's local reference. The declared
        /// return type allows null.
        /// </summary>
        [Register ("checkServerTrusted", "([Ljava/security/cert/X509Certificate;Ljava/lang/String;Ljava/lang/String;)Ljava/util/List;", "GetCheckServerTrusted_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Ljava_lang_String_Handler")]
        public virtual unsafe global::System.Collections.Generic.IList<global::Java.Security.Cert.X509Certificate>? CheckServerTrusted (global::Java.Security.Cert.X509Certificate[] chain, string? authType, string? host)
        {
            IntPtr native_chain = JNIEnv.NewArray (chain);
            IntPtr native_authType = JNIEnv.NewString (authType);
            IntPtr native_host = JNIEnv.NewString (host);
            try {
                JniArgumentValue* __dispatch_args = stackalloc JniArgumentValue [3];
                __dispatch_args [0] = new JniArgumentValue (native_chain);
                __dispatch_args [1] = new JniArgumentValue (native_authType);
                __dispatch_args [2] = new JniArgumentValue (native_host);
                var __rm =  _members.InstanceMethods.InvokeVirtualObjectMethod ("checkServerTrusted.([Ljava/security/cert/X509Certificate;Ljava/lang/String;Ljava/lang/String;)Ljava/util/List;", this, __dispatch_args);
                return global::Android.Runtime.JavaList<global::Java.Security.Cert.X509Certificate>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                if (chain != null) {
                    JNIEnv.CopyArray (native_chain, chain);
                    JNIEnv.DeleteLocalRef (native_chain);
                }
                JNIEnv.DeleteLocalRef (native_authType);
                // host was given its own local reference and is released just like authType.
                JNIEnv.DeleteLocalRef (native_host);
                GC.KeepAlive (chain);
            }
        }

        /// <summary>
        /// Delegate cache for the getAcceptedIssuers callback.
        /// </summary>
        static Delegate? cb_getAcceptedIssuers;
#pragma warning disable 0169
        static Delegate GetGetAcceptedIssuersHandler ()
        {
            if (cb_getAcceptedIssuers == null)
                cb_getAcceptedIssuers = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAcceptedIssuers);
            return cb_getAcceptedIssuers;
        }

        /// <summary>
        /// Builds a new Java array from the managed result and hands its local reference back to
        /// Java.
        /// </summary>
        static IntPtr n_GetAcceptedIssuers (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::DorvaLin.Android.NativeHelpers.SafeX509TrustManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            return JNIEnv.NewArray (__this.GetAcceptedIssuers ());
        }
#pragma warning restore 0169

        /// <summary>
        /// Calls Java getAcceptedIssuers with no arguments, passed as a null argument pointer. The
        /// returned Java array is copied into a managed array, and TransferLocalRef lets the
        /// conversion release its local reference.
        /// </summary>
        [Register ("getAcceptedIssuers", "()[Ljava/security/cert/X509Certificate;", "GetGetAcceptedIssuersHandler")]
        public virtual unsafe global::Java.Security.Cert.X509Certificate[] GetAcceptedIssuers ()
        {
            return (global::Java.Security.Cert.X509Certificate[]) JNIEnv.GetArray (_members.InstanceMethods.InvokeVirtualObjectMethod ("getAcceptedIssuers.()[Ljava/security/cert/X509Certificate;", this, null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Java.Security.Cert.X509Certificate))!;
        }

        /// <summary>
        /// Delegate cache for the handleFailedClientTrust callback.
        /// </summary>
        static Delegate? cb_handleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetHandleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler ()
        {
            if (cb_handleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ == null)
                cb_handleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_HandleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_);
            return cb_handleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_;
        }

        /// <summary>
        /// Java passes an exception, a certificate array and a string. The managed handler's
        /// CertificateException goes back as a local reference, and array changes are copied back
        /// as in the check callbacks.
        /// </summary>
        static IntPtr n_HandleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
        {
            var __this = global::Java.Lang.Object.GetObject<global::DorvaLin.Android.NativeHelpers.SafeX509TrustManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            var p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Exception> (native_p0, JniHandleOwnership.DoNotTransfer)!;
            X509Certificate[]? p1 = (X509Certificate[]?) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (X509Certificate));
            string? p2 = JNIEnv.GetString (native_p2, JniHandleOwnership.DoNotTransfer);
            IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.HandleFailedClientTrust (p0!, p1!, p2!));
            if (p1 != null)  JNIEnv.CopyArray (p1, native_p1);
            return __ret;
        }
#pragma warning restore 0169

        /// <summary>
        /// This method is abstract here and in the registered Java class, so a managed subclass
        /// must return the CertificateException to report when client trust fails. The invoker
        /// forwards the call to Java instead.
        /// </summary>
        [Register ("handleFailedClientTrust", "(Ljava/lang/Exception;[Ljava/security/cert/X509Certificate;Ljava/lang/String;)Ljava/security/cert/CertificateException;", "GetHandleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler")]
        protected abstract global::Java.Security.Cert.CertificateException HandleFailedClientTrust (global::Java.Lang.Exception p0, global::Java.Security.Cert.X509Certificate[] p1, string? p2);

        /// <summary>
        /// Delegate cache for the handleFailedServerTrust callback.
        /// </summary>
        static Delegate? cb_handleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetHandleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler ()
        {
            if (cb_handleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ == null)
                cb_handleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_L) n_HandleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_);
            return cb_handleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_;
        }

        /// <summary>
        /// Same flow as the client failure callback, routed to HandleFailedServerTrust.
        /// </summary>
        static IntPtr n_HandleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
        {
            var __this = global::Java.Lang.Object.GetObject<global::DorvaLin.Android.NativeHelpers.SafeX509TrustManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            var p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Exception> (native_p0, JniHandleOwnership.DoNotTransfer)!;
            X509Certificate[]? p1 = (X509Certificate[]?) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (X509Certificate));
            string? p2 = JNIEnv.GetString (native_p2, JniHandleOwnership.DoNotTransfer);
            IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.HandleFailedServerTrust (p0!, p1!, p2!));
            if (p1 != null)  JNIEnv.CopyArray (p1, native_p1);
            return __ret;
        }
#pragma warning restore 0169

        /// <summary>
        /// A subclass supplies the CertificateException for a server trust failure; p0, p1 and p2
        /// mirror the Java arguments.
        /// </summary>
        [Register ("handleFailedServerTrust", "(Ljava/lang/Exception;[Ljava/security/cert/X509Certificate;Ljava/lang/String;)Ljava/security/cert/CertificateException;", "GetHandleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler")]
        protected abstract global::Java.Security.Cert.CertificateException HandleFailedServerTrust (global::Java.Lang.Exception p0, global::Java.Security.Cert.X509Certificate[] p1, string? p2);

        /// <summary>
        /// Shared lookup table for the Java class named here. Every class handle, constructor and
        /// method call in this type resolves through it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("dorvaLin/android/nativeHelpers/SafeX509TrustManager", typeof (SafeX509TrustManager));
    }

    /// <summary>
    /// Concrete wrapper for an existing Java object of this class. It has only the handle
    /// constructor and sends both abstract handlers to the Java object, so managed callers can use
    /// them without a managed subclass.
    /// </summary>
    [global::Android.Runtime.Register ("dorvaLin/android/nativeHelpers/SafeX509TrustManager", DoNotGenerateAcw=true)]
    internal class SafeX509TrustManagerInvoker : SafeX509TrustManager {

        public SafeX509TrustManagerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            // The invoker uses its own members table, keyed to the invoker type but naming the
            // same Java class.
            get { return _members; }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        static readonly JniPeerMembers _members = new XAPeerMembers ("dorvaLin/android/nativeHelpers/SafeX509TrustManager", typeof (SafeX509TrustManagerInvoker));

        /// <summary>
        /// Uses InvokeAbstractObjectMethod because the Java method is abstract and only the
        /// object's concrete class implements it. The returned wrapper takes over the result's
        /// local reference.
        /// </summary>
        [Register ("handleFailedClientTrust", "(Ljava/lang/Exception;[Ljava/security/cert/X509Certificate;Ljava/lang/String;)Ljava/security/cert/CertificateException;", "GetHandleFailedClientTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler")]
        protected override unsafe global::Java.Security.Cert.CertificateException HandleFailedClientTrust (global::Java.Lang.Exception p0, global::Java.Security.Cert.X509Certificate[] p1, string? p2)
        {
            IntPtr native_p1 = JNIEnv.NewArray (p1);
            IntPtr native_p2 = JNIEnv.NewString (p2);
            try {
                JniArgumentValue* __dispatch_args = stackalloc JniArgumentValue [3];
                // p0 is passed by its existing handle rather than copied, with Zero standing for
                // null.
                __dispatch_args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Throwable) p0).Handle);
                __dispatch_args [1] = new JniArgumentValue (native_p1);
                __dispatch_args [2] = new JniArgumentValue (native_p2);
                var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("handleFailedClientTrust.(Ljava/lang/Exception;[Ljava/security/cert/X509Certificate;Ljava/lang/String;)Ljava/security/cert/CertificateException;", this, __dispatch_args);
                return global::Java.Lang.Object.GetObject<global::Java.Security.Cert.CertificateException> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                if (p1 != null) {
                    JNIEnv.CopyArray (native_p1, p1);
                    JNIEnv.DeleteLocalRef (native_p1);
                }
                JNIEnv.DeleteLocalRef (native_p2);
                // p0 and the elements of p1 were handed to Java by their existing handles, so both
                // are kept reachable until the call has finished.
                GC.KeepAlive (p0);
                GC.KeepAlive (p1);
            }
        }

        /// <summary>
        /// Server-side counterpart of the client failure forwarder, with the same argument handling
        /// and cleanup.
        /// </summary>
        [Register ("handleFailedServerTrust", "(Ljava/lang/Exception;[Ljava/security/cert/X509Certificate;Ljava/lang/String;)Ljava/security/cert/CertificateException;", "GetHandleFailedServerTrust_Ljava_lang_Exception_arrayLjava_security_cert_X509Certificate_Ljava_lang_String_Handler")]
        protected override unsafe global::Java.Security.Cert.CertificateException HandleFailedServerTrust (global::Java.Lang.Exception p0, global::Java.Security.Cert.X509Certificate[] p1, string? p2)
        {
            IntPtr native_p1 = JNIEnv.NewArray (p1);
            IntPtr native_p2 = JNIEnv.NewString (p2);
            try {
                JniArgumentValue* __dispatch_args = stackalloc JniArgumentValue [3];
                __dispatch_args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Throwable) p0).Handle);
                __dispatch_args [1] = new JniArgumentValue (native_p1);
                __dispatch_args [2] = new JniArgumentValue (native_p2);
                var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("handleFailedServerTrust.(Ljava/lang/Exception;[Ljava/security/cert/X509Certificate;Ljava/lang/String;)Ljava/security/cert/CertificateException;", this, __dispatch_args);
                return global::Java.Lang.Object.GetObject<global::Java.Security.Cert.CertificateException> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                if (p1 != null) {
                    JNIEnv.CopyArray (native_p1, p1);
                    JNIEnv.DeleteLocalRef (native_p1);
                }
                JNIEnv.DeleteLocalRef (native_p2);
                GC.KeepAlive (p0);
                GC.KeepAlive (p1);
            }
        }
    }
