/*
 * Exposes the Java class io/github/inflationx/viewpump/InflateRequest and its nested Builder and
 * Companion classes to managed code by forwarding each call across JNI. Each method names a Java
 * method by a name-plus-descriptor string, packs arguments as JNI handles, calls through its
 * class's JniPeerMembers table, and wraps the returned local reference as a managed peer that
 * takes ownership of it. Temporary Java strings are deleted in finally blocks, and managed
 * arguments are kept alive with GC.KeepAlive until the Java call has returned. A request holds
 * five values and can be made by the constructor, by Copy, or by a Builder from InvokeBuilder,
 * ToBuilder or Companion.Builder.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Inflationx.ViewPump
{
    /// <summary>
    /// Register ties this managed type to the Java class path, and DoNotGenerateAcw = true means no
    /// Android callable wrapper is produced, so this type wraps the existing Java class rather than
    /// defining a new one.
    /// </summary>
    [Register("io/github/inflationx/viewpump/InflateRequest", DoNotGenerateAcw = true)]
    public sealed class InflateRequest : Java.Lang.Object
    {
       
        /// <summary>
        /// Chaining to base with IntPtr.Zero and DoNotTransfer makes a managed peer with no Java
        /// object yet; the body then creates one with the five arguments in descriptor order:
        /// String, Context, AttributeSet, View, FallbackViewCreator.
        /// </summary>
        [Register(".ctor", "(Ljava/lang/String;Landroid/content/Context;Landroid/util/AttributeSet;Landroid/view/View;Lio/github/inflationx/viewpump/FallbackViewCreator;)V", "")]
        public unsafe InflateRequest(global::System.String name, global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, global::Android.Views.View parent, global::Inflationx.ViewPump.IFallbackViewCreator fallbackViewCreator) : base(global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
        {
            // When a Java handle is already attached by the time the body runs, no second Java
            // object is created and the arguments are ignored.
            if (Handle != global::System.IntPtr.Zero)
                return;

            // NewString makes a JNI local reference to a Java copy of name; the finally block
            // deletes it so local references do not build up across calls.
            global::System.IntPtr native_name = global::Android.Runtime.JNIEnv.NewString(name);
            try
            {
                // Five stack slots, one per constructor parameter in the same order as the
                // descriptor; the buffer lives only for this call.
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue[5];
                __args[0] = new global::Java.Interop.JniArgumentValue(native_name);
                // Interface arguments are cast to Java.Lang.Object to read their JNI handle, so an
                // implementation not derived from Java.Lang.Object throws InvalidCastException
                // here; a null argument is sent as IntPtr.Zero, which Java sees as null.
                __args[1] = new global::Java.Interop.JniArgumentValue((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object)context).Handle);
                __args[2] = new global::Java.Interop.JniArgumentValue((attrs == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object)attrs).Handle);
                __args[3] = new global::Java.Interop.JniArgumentValue((parent == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object)parent).Handle);
                __args[4] = new global::Java.Interop.JniArgumentValue((fallbackViewCreator == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object)fallbackViewCreator).Handle);
                // StartCreateInstance allocates the Java object for this descriptor and returns
                // its reference; the descriptor string must match the one in the Register
                // attribute and in FinishCreateInstance.
                var __id = _members.InstanceMethods.StartCreateInstance("(Ljava/lang/String;Landroid/content/Context;Landroid/util/AttributeSet;Landroid/view/View;Lio/github/inflationx/viewpump/FallbackViewCreator;)V", this.GetType(), __args);
                // The handle is set between Start and Finish so that FinishCreateInstance runs the
                // Java constructor on the object now bound to this peer; TransferLocalRef hands
                // the local reference over to the peer.
                SetHandle(__id.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance("(Ljava/lang/String;Landroid/content/Context;Landroid/util/AttributeSet;Landroid/view/View;Lio/github/inflationx/viewpump/FallbackViewCreator;)V", this, __args);
            }
            finally
            {
                // Runs on success and on exception: the temporary string reference is freed, and
                // the KeepAlive calls stop the four wrappers from being collected while their
                // handles were still in use by the native call.
                global::Android.Runtime.JNIEnv.DeleteLocalRef(native_name);
                global::System.GC.KeepAlive(context);
                global::System.GC.KeepAlive(attrs);
                global::System.GC.KeepAlive(parent);
                global::System.GC.KeepAlive(fallbackViewCreator);
            }
        }
       
        
        /// <summary>
        /// Calls Java attrs() nonvirtually and wraps the result; GetObject with TransferLocalRef
        /// takes over the returned local reference, and a Java null comes back as a managed null.
        /// </summary>
        [Register("attrs", "()Landroid/util/AttributeSet;", "")]
        public unsafe global::Android.Util.IAttributeSet Attrs()
        {
            // The key joins the Java method name and its JNI descriptor with a dot; _members uses
            // it to find and cache the method ID, so it must match the Register attribute exactly.
            const string __id = "attrs.()Landroid/util/AttributeSet;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Android.Util.IAttributeSet> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }

        /// <summary>
        /// Calls the static Java builder() and wraps the returned Builder; a method named Builder
        /// would clash with the nested Builder class in this type, so the name differs.
        /// </summary>
        [Register("builder", "()Lio/github/inflationx/viewpump/InflateRequest$Builder;", "")]
        public static unsafe global::Inflationx.ViewPump.InflateRequest.Builder InvokeBuilder()
        {
            const string __id = "builder.()Lio/github/inflationx/viewpump/InflateRequest$Builder;";
                
            // A static call needs no instance, and null means no arguments are passed.
            var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
            return global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }

        /// <summary>
        /// Component1 to Component5 call the Java component1 to component5 methods; their return
        /// types, String, Context, AttributeSet, View and FallbackViewCreator, match the five
        /// constructor parameters in order.
        /// </summary>
        [Register("component1", "()Ljava/lang/String;", "")]
        public unsafe global::System.String Component1()
        {
            const string __id = "component1.()Ljava/lang/String;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            // GetString turns the returned java.lang.String into a managed string, and with
            // TransferLocalRef also releases the local reference.
            return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }

        /// <summary>
        /// Returns the Java component2 result wrapped as a Context peer, or null when Java returns
        /// null.
        /// </summary>
        [Register("component2", "()Landroid/content/Context;", "")]
        public unsafe global::Android.Content.Context Component2()
        {
            const string __id = "component2.()Landroid/content/Context;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Android.Content.Context> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }

        /// <summary>
        /// Returns the Java component3 result as an IAttributeSet wrapper.
        /// </summary>
        [Register("component3", "()Landroid/util/AttributeSet;", "")]
        public unsafe global::Android.Util.IAttributeSet Component3()
        {
            const string __id = "component3.()Landroid/util/AttributeSet;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Android.Util.IAttributeSet> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }

        /// <summary>
        /// Returns the Java component4 result as a View peer.
        /// </summary>
        [Register("component4", "()Landroid/view/View;", "")]
        public unsafe global::Android.Views.View Component4()
        {
            const string __id = "component4.()Landroid/view/View;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Android.Views.View> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }

        /// <summary>
        /// Returns the Java component5 result as an IFallbackViewCreator wrapper.
        /// </summary>
        [Register("component5", "()Lio/github/inflationx/viewpump/FallbackViewCreator;", "")]
        public unsafe global::Inflationx.ViewPump.IFallbackViewCreator Component5()
        {
            const string __id = "component5.()Lio/github/inflationx/viewpump/FallbackViewCreator;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.IFallbackViewCreator> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }
       
        /// <summary>
        /// Calls Java context() on this instance and wraps the returned Context.
        /// </summary>
        [Register("context", "()Landroid/content/Context;", "")]
        public unsafe global::Android.Content.Context Context()
        {
            const string __id = "context.()Landroid/content/Context;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Android.Content.Context> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }
        
        
        /// <summary>
        /// Passes five new values to Java copy() and wraps whatever InflateRequest it returns;
        /// arguments are packed and cleaned up exactly as in the constructor.
        /// </summary>
        [Register("copy", "(Ljava/lang/String;Landroid/content/Context;Landroid/util/AttributeSet;Landroid/view/View;Lio/github/inflationx/viewpump/FallbackViewCreator;)Lio/github/inflationx/viewpump/InflateRequest;", "")]
        public unsafe global::Inflationx.ViewPump.InflateRequest Copy(global::System.String name, global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, global::Android.Views.View parent, global::Inflationx.ViewPump.IFallbackViewCreator fallbackViewCreator)
        {
            const string __id = "copy.(Ljava/lang/String;Landroid/content/Context;Landroid/util/AttributeSet;Landroid/view/View;Lio/github/inflationx/viewpump/FallbackViewCreator;)Lio/github/inflationx/viewpump/InflateRequest;";
            // Freed in the finally block below even when the call throws.
            global::System.IntPtr native_name = global::Android.Runtime.JNIEnv.NewString (name);
            try {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [5];
                __args [0] = new global::Java.Interop.JniArgumentValue (native_name);
                __args [1] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
                __args [2] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
                __args [3] = new global::Java.Interop.JniArgumentValue ((parent == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) parent).Handle);
                __args [4] = new global::Java.Interop.JniArgumentValue ((fallbackViewCreator == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) fallbackViewCreator).Handle);
                // Nonvirtual instance call on this object's handle with the five packed arguments.
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
                return global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
                global::System.GC.KeepAlive (context);
                global::System.GC.KeepAlive (attrs);
                global::System.GC.KeepAlive (parent);
                global::System.GC.KeepAlive (fallbackViewCreator);
            }
        }
        
        /// <summary>
        /// Calls Java fallbackViewCreator() and wraps the result as an IFallbackViewCreator.
        /// </summary>
        [Register("fallbackViewCreator", "()Lio/github/inflationx/viewpump/FallbackViewCreator;", "")]
        public unsafe global::Inflationx.ViewPump.IFallbackViewCreator FallbackViewCreator()
        {
            const string __id = "fallbackViewCreator.()Lio/github/inflationx/viewpump/FallbackViewCreator;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.IFallbackViewCreator> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }
        
        /// <summary>
        /// Calls Java name() and converts the returned Java string to a managed string.
        /// </summary>
        [Register("name", "()Ljava/lang/String;", "")]
        public unsafe global::System.String Name()
        {
            const string __id = "name.()Ljava/lang/String;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }
        
        /// <summary>
        /// Calls Java parent() and wraps the returned View, or null when Java returns null.
        /// </summary>
        [Register("parent", "()Landroid/view/View;", "")]
        public unsafe global::Android.Views.View Parent()
        {
            const string __id = "parent.()Landroid/view/View;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Android.Views.View> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }
        
        /// <summary>
        /// Calls Java toBuilder() and wraps the returned Builder, whose setters and Build can then
        /// give a request with some values changed.
        /// </summary>
        [Register("toBuilder", "()Lio/github/inflationx/viewpump/InflateRequest$Builder;", "")]
        public unsafe global::Inflationx.ViewPump.InflateRequest.Builder ToBuilder()
        {
            const string __id = "toBuilder.()Lio/github/inflationx/viewpump/InflateRequest$Builder;";
                
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            
        }

        /// <summary>
        /// The JNI reference to the Java class held by _members; new hides the inherited member of
        /// the same name.
        /// </summary>
        internal static new IntPtr class_ref
        {
            get
            {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Static table of the Java class and cached method IDs for this type, keyed by the __id
        /// strings and shared by every instance.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("io/github/inflationx/viewpump/InflateRequest", typeof(InflateRequest));

        /// <summary>
        /// Gives the Java.Lang.Object base class this type's member table instead of the one for
        /// java.lang.Object.
        /// </summary>
        public override global::Java.Interop.JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        /// <summary>
        /// Reports the Java class bound to this wrapper to the Java.Lang.Object base class.
        /// </summary>
        protected override IntPtr ThresholdClass
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// Reports the managed type bound by _members to the base class.
        /// </summary>
        protected override global::System.Type ThresholdType
        {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java reference, as GetObject does for returned values; transfer
        /// decides whether the reference is taken over or only borrowed.
        /// </summary>
        internal InflateRequest(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Each setter calls the matching Java setter and wraps the Builder it returns, so calls
        /// can be chained before Build makes the InflateRequest.
        /// </summary>
        [Register("io/github/inflationx/viewpump/InflateRequest$Builder", DoNotGenerateAcw=true)]
        public sealed class Builder : Java.Lang.Object
        {
            [Register("attrs", "(Landroid/util/AttributeSet;)Lio/github/inflationx/viewpump/InflateRequest$Builder;", "")]
            public unsafe global::Inflationx.ViewPump.InflateRequest.Builder Attrs(global::Android.Util.IAttributeSet attrs)
            {
                const string __id = "attrs.(Landroid/util/AttributeSet;)Lio/github/inflationx/viewpump/InflateRequest$Builder;";
                // One slot for the single AttributeSet argument.
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                // A null attrs is passed as IntPtr.Zero, i.e. a Java null.
                __args [0] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
                var __r = global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                // Kept alive until after the call and wrapping so the wrapper's handle stays valid
                // during the native call.
                global::System.GC.KeepAlive (attrs);
                return __r;
            }

            /// <summary>
            /// Calls Java build() on this builder and wraps the returned InflateRequest.
            /// </summary>
            [Register("build", "()Lio/github/inflationx/viewpump/InflateRequest;", "")]
            public unsafe global::Inflationx.ViewPump.InflateRequest Build()
            {
                const string __id = "build.()Lio/github/inflationx/viewpump/InflateRequest;";

                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                return global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);

            }

            /// <summary>
            /// Passes the Context handle, or a Java null, to Java context(Context) and wraps the
            /// returned Builder.
            /// </summary>
            [Register("context", "(Landroid/content/Context;)Lio/github/inflationx/viewpump/InflateRequest$Builder;", "")]
            public unsafe global::Inflationx.ViewPump.InflateRequest.Builder Context(global::Android.Content.Context context)
            {
                const string __id = "context.(Landroid/content/Context;)Lio/github/inflationx/viewpump/InflateRequest$Builder;";
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                __args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
                var __r = global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                // Keeps the context wrapper alive until the Java call has finished with its
                // handle.
                global::System.GC.KeepAlive (context);
                return __r;
            }

            /// <summary>
            /// Passes the creator's handle, or a Java null, to the Java setter; a
            /// non-Java.Lang.Object implementation throws InvalidCastException at the cast.
            /// </summary>
            [Register("fallbackViewCreator", "(Lio/github/inflationx/viewpump/FallbackViewCreator;)Lio/github/inflationx/viewpump/InflateRequest$Builder;", "")]
            public unsafe global::Inflationx.ViewPump.InflateRequest.Builder FallbackViewCreator(global::Inflationx.ViewPump.IFallbackViewCreator fallbackViewCreator)
            {
                const string __id = "fallbackViewCreator.(Lio/github/inflationx/viewpump/FallbackViewCreator;)Lio/github/inflationx/viewpump/InflateRequest$Builder;";
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                __args [0] = new global::Java.Interop.JniArgumentValue ((fallbackViewCreator == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) fallbackViewCreator).Handle);
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
                var __r = global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                global::System.GC.KeepAlive (fallbackViewCreator);
                return __r;
            }

            /// <summary>
            /// Copies name into a temporary Java string, passes it to the Java setter and wraps the
            /// returned Builder.
            /// </summary>
            [Register("name", "(Ljava/lang/String;)Lio/github/inflationx/viewpump/InflateRequest$Builder;", "")]
            public unsafe global::Inflationx.ViewPump.InflateRequest.Builder Name(global::System.String name)
            {
                const string __id = "name.(Ljava/lang/String;)Lio/github/inflationx/viewpump/InflateRequest$Builder;";
                // This local reference is deleted in the finally block whether or not the call
                // succeeds.
                global::System.IntPtr native_name = global::Android.Runtime.JNIEnv.NewString (name);
                try {
                    global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                    __args [0] = new global::Java.Interop.JniArgumentValue (native_name);
                    var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
                    return global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                } finally {
                    global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
                }
            }

            /// <summary>
            /// Passes the parent View's handle, or a Java null, to the Java setter and wraps the
            /// returned Builder.
            /// </summary>
            [Register("parent", "(Landroid/view/View;)Lio/github/inflationx/viewpump/InflateRequest$Builder;", "")]
            public unsafe global::Inflationx.ViewPump.InflateRequest.Builder Parent(global::Android.Views.View parent)
            {
                const string __id = "parent.(Landroid/view/View;)Lio/github/inflationx/viewpump/InflateRequest$Builder;";
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                __args [0] = new global::Java.Interop.JniArgumentValue ((parent == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) parent).Handle);
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
                var __r = global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                global::System.GC.KeepAlive (parent);
                return __r;
            }

            /// <summary>
            /// The JNI reference to the Java Builder class, hiding the inherited member of the same
            /// name.
            /// </summary>
            internal static new IntPtr class_ref
            {
                get {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            /// <summary>
            /// Static method table for the Java Builder class, separate from the outer class's
            /// table, so Builder method keys resolve against Builder.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("io/github/inflationx/viewpump/InflateRequest$Builder", typeof (Builder));

            /// <summary>
            /// Supplies the Builder member table to the Java.Lang.Object base class.
            /// </summary>
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get {
                    return _members;
                }
            }

            /// <summary>
            /// Reports the Java Builder class to the base class.
            /// </summary>
            protected override IntPtr ThresholdClass {
                get {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            /// <summary>
            /// Reports the managed Builder type to the base class.
            /// </summary>
            protected override global::System.Type ThresholdType {
                get {
                    return _members.ManagedPeerType;
                }
            }

            /// <summary>
            /// Wraps an existing Java Builder reference; used when a Builder comes back from a Java
            /// call.
            /// </summary>
            internal Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        }

        /// <summary>
        /// Wraps the Java InflateRequest$Companion class, whose one bound method returns a new
        /// Builder.
        /// </summary>
        [Register("io/github/inflationx/viewpump/InflateRequest$Companion", DoNotGenerateAcw=true)]
        public sealed class Companion : Java.Lang.Object
        {
            /// <summary>
            /// Unlike InvokeBuilder, this is an instance call, so it needs a Companion wrapper
            /// bound to a Java object.
            /// </summary>
            [Register("builder", "()Lio/github/inflationx/viewpump/InflateRequest$Builder;", "")]
            public unsafe global::Inflationx.ViewPump.InflateRequest.Builder Builder()
            {
                const string __id = "builder.()Lio/github/inflationx/viewpump/InflateRequest$Builder;";
                    
                // Nonvirtual call on this Companion's handle with no arguments; the result is
                // wrapped and its local reference taken over.
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                return global::Java.Lang.Object.GetObject<global::Inflationx.ViewPump.InflateRequest.Builder> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
                
            }

            /// <summary>
            /// The JNI reference to the Java Companion class, hiding the inherited member of the
            /// same name.
            /// </summary>
            internal static new IntPtr class_ref
            {
                get
                {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            /// <summary>
            /// Static method table for the Java Companion class, used to resolve the builder key
            /// above.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers("io/github/inflationx/viewpump/InflateRequest$Companion", typeof(Companion));

            /// <summary>
            /// Supplies the Companion member table to the Java.Lang.Object base class.
            /// </summary>
            public override global::Java.Interop.JniPeerMembers JniPeerMembers
            {
                get { return _members; }
            }

            /// <summary>
            /// Reports the Java Companion class to the base class.
            /// </summary>
            protected override IntPtr ThresholdClass
            {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            /// <summary>
            /// Reports the managed Companion type to the base class.
            /// </summary>
            protected override global::System.Type ThresholdType
            {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Wraps an existing Java Companion reference, with transfer deciding who owns that
            /// reference.
            /// </summary>
            internal Companion(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }
        }
    }
}
