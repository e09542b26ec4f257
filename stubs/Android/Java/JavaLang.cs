// Stand-in for the Android host API: java.lang (Object, Throwable and the exceptions thrown here, Enum, Class, String, Float, ICharSequence, IComparable); a peer made here has a Java object behind it only where the stand-in's Java side (Runtime/JavaSide.cs) writes that class.
using System;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public partial class Object : IJavaObject, IJavaPeerable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        IntPtr _handle;

        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        public IntPtr Handle => _handle;

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual Type ThresholdType => GetType();

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            _handle = value;
            JavaSide.BindPeer(value, this);
        }

        // A handle names an object of the stand-in's Java side (Runtime/JavaSide.cs): its peer, or a new peer of T over it.
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            if (JavaSide.FindPeer(handle) is T peer)
            {
                return peer;
            }
            if (JavaSide.FromHandle(handle) is T javaObject)
            {
                return javaObject;
            }
            var type = typeof(T);
            if (type.IsInterface && JavaSide.FromHandle(handle) is object javaSideObject && !(javaSideObject is IJavaObject))
            {
                // A Java object seen through an interface: the binding's invoker that the interface's [Register] names.
                type = type.Assembly.GetType(type.GetCustomAttribute<RegisterAttribute>()?.Connector ?? "") ?? type;
            }
            if (type.IsInterface || type.IsAbstract)
            {
                return null;
            }
            var constructor = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            return (T)constructor?.Invoke(new object[] { handle, transfer });
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            _handle = IntPtr.Zero;
            _disposed = true;
        }

        bool _disposed;

        // A peer made in .NET stands for its Java object until it is disposed; a peer over a handle, while the handle is set.
        public JniObjectReference PeerReference => new JniObjectReference(_disposed ? IntPtr.Zero : _handle != IntPtr.Zero ? _handle : new IntPtr(-1));
    }

    [Register("java/lang/Throwable", DoNotGenerateAcw = true)]
    public class Throwable : System.Exception, IJavaObject, IJavaPeerable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Throwable", typeof(Throwable));

        IntPtr _handle;

        public Throwable()
        {
        }

        public Throwable(string message)
            : base(message)
        {
        }

        public Throwable(string message, Throwable cause)
            : base(message, cause)
        {
        }

        public Throwable(IntPtr handle, JniHandleOwnership transfer)
        {
            _handle = handle;
        }

        // The cause a Java throwable was made with (its inner exception here).
        public Throwable Cause => InnerException as Throwable;

        public IntPtr Handle => _handle;

        public virtual JniPeerMembers JniPeerMembers => _members;

        /// <summary>
        /// Does nothing here, whereas the library's Dispose releases the peer's Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    [Register("java/lang/Exception", DoNotGenerateAcw = true)]
    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message)
            : base(message)
        {
        }

        public Exception(string message, Throwable cause)
            : base(message, cause)
        {
        }

        public Exception(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }

    [Register("java/lang/Enum", DoNotGenerateAcw = true)]
    public abstract class Enum : Object
    {
        protected Enum(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("java/lang/Class", DoNotGenerateAcw = true)]
    public sealed class Class : Object
    {
        public Class(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        Class(Type type)
        {
            // The Java name of a managed type: its [Register] name, else its lower-cased namespace and its name,
            // as the app's manifest names its components.
            var register = (RegisterAttribute)Attribute.GetCustomAttribute(type, typeof(RegisterAttribute), false);
            Name = register != null ? register.Name.Replace('/', '.') : (type.Namespace ?? "").ToLowerInvariant() + "." + type.Name;
        }

        public string Name { get; }

        public static Class FromType(Type type)
        {
            return new Class(type ?? throw new ArgumentNullException(nameof(type)));
        }
    }

    [Register("java/lang/Comparable", "", "Java.Lang.IComparableInvoker")]
    public interface IComparable : IJavaObject
    {
        int CompareTo(Object another);
    }
}

namespace Java.Lang
{
    [Register("java/lang/RuntimeException", DoNotGenerateAcw = true)]
    public class RuntimeException : Exception
    {
        public RuntimeException(string message)
            : base(message)
        {
        }

        public RuntimeException(string message, Throwable cause)
            : base(message, cause)
        {
        }
    }

    [Register("java/lang/UnsupportedOperationException", DoNotGenerateAcw = true)]
    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException()
            : base(null)
        {
        }
    }

    [Register("java/lang/IllegalStateException", DoNotGenerateAcw = true)]
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/IndexOutOfBoundsException", DoNotGenerateAcw = true)]
    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/IllegalArgumentException", DoNotGenerateAcw = true)]
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message)
            : base(message)
        {
        }
    }

    [Register("java/lang/Float", DoNotGenerateAcw = true)]
    public sealed class Float : Object
    {
        public Float(float value)
        {
            Value = value;
        }

        public float Value { get; }
    }
}

namespace Java.Lang
{
    [Register("java/lang/NullPointerException", DoNotGenerateAcw = true)]
    public class NullPointerException : RuntimeException
    {
        public NullPointerException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/CharSequence", "", "Java.Lang.ICharSequenceInvoker")]
    public interface ICharSequence : IJavaObject, System.Collections.Generic.IEnumerable<char>
    {
        int Length();

        char CharAt(int index);

        ICharSequence SubSequenceFormatted(int start, int end);

        string ToString();
    }

    [Register("java/lang/String", DoNotGenerateAcw = true)]
    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value)
        {
            _value = value ?? throw new NullPointerException("value");
        }

        public int Length() => _value.Length;

        /// <summary>
        /// An index out of range throws .NET's IndexOutOfRangeException here, whereas Java's charAt
        /// throws StringIndexOutOfBoundsException.
        /// </summary>
        public char CharAt(int index) => _value[index];

        /// <summary>
        /// Bad bounds throw ArgumentOutOfRangeException from Substring here rather than Java's
        /// StringIndexOutOfBoundsException.
        /// </summary>
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));

        public System.Collections.Generic.IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _value.GetEnumerator();

        public override string ToString() => _value;
    }
}
