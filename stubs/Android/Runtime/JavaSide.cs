// Stand-in for the Android host API: the Java side that JNI calls reach. No Java VM runs here; a Java class that a
// binding calls is written in C# (a class marked [JavaClass] with its members marked [JavaMember]), its objects are
// kept under handles, and the bindings' JNI calls (create instance, invoke method, strings) go to them.
// A call to a Java class that is not written here finds nothing and returns the default value, as before.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Java.Interop;

namespace Android.Runtime
{
    // Names the Java class (JNI name, "pkg/Class$Inner") that a C# class plays on the Java side.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string jniName)
        {
            JniName = jniName;
        }

        public string JniName { get; }
    }

    // Names the Java member a method or constructor plays: "name.(signature)return", or "(signature)V" for a constructor.
    // A static property plays a static field: "name.type".
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false)]
    internal sealed class JavaMemberAttribute : Attribute
    {
        public JavaMemberAttribute(string encodedMember)
        {
            EncodedMember = encodedMember;
        }

        public string EncodedMember { get; }
    }

    internal static unsafe class JavaSide
    {
        static readonly object _lock = new object();
        static readonly Dictionary<IntPtr, object> _objects = new Dictionary<IntPtr, object>();
        static readonly Dictionary<object, IntPtr> _handles = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<IntPtr, WeakReference<IJavaObject>> _peers = new Dictionary<IntPtr, WeakReference<IJavaObject>>();
        static Dictionary<string, Type> _classes;
        static long _nextHandle = 0x1000;

        static Dictionary<string, Type> Classes
        {
            get
            {
                if (_classes == null)
                {
                    _classes = typeof(JavaSide).Assembly.GetTypes()
                        .Select(t => (Type: t, Attribute: t.GetCustomAttribute<JavaClassAttribute>()))
                        .Where(x => x.Attribute != null)
                        .ToDictionary(x => x.Attribute.JniName, x => x.Type);
                }
                return _classes;
            }
        }

        // The handle of a Java-side object (a string, or an object of a Java-side class); the same object keeps its handle.
        public static IntPtr ToHandle(object javaObject)
        {
            if (javaObject == null)
            {
                return IntPtr.Zero;
            }
            // A peer made in .NET without a Java object yet gets a handle of its own here, as its Java peer would.
            if (javaObject is IJavaObject peer && peer.Handle != IntPtr.Zero)
            {
                return peer.Handle;
            }
            lock (_lock)
            {
                if (!_handles.TryGetValue(javaObject, out var handle))
                {
                    handle = new IntPtr(++_nextHandle);
                    _handles[javaObject] = handle;
                    _objects[handle] = javaObject;
                }
                return handle;
            }
        }

        public static object FromHandle(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            lock (_lock)
            {
                if (_objects.TryGetValue(handle, out var javaObject))
                {
                    return javaObject;
                }
                if (_peers.TryGetValue(handle, out var weak) && weak.TryGetTarget(out var peer))
                {
                    return peer;
                }
                return null;
            }
        }

        public static void BindPeer(IntPtr handle, IJavaObject peer)
        {
            if (handle == IntPtr.Zero)
            {
                return;
            }
            lock (_lock)
            {
                _peers[handle] = new WeakReference<IJavaObject>(peer);
            }
        }

        public static IJavaObject FindPeer(IntPtr handle)
        {
            lock (_lock)
            {
                return _peers.TryGetValue(handle, out var weak) && weak.TryGetTarget(out var peer) ? peer : null;
            }
        }

        // Creates the Java object of the first class in the managed type's line that the Java side has.
        public static IntPtr NewObject(Type managedType, string constructorSignature, JniArgumentValue* parameters)
        {
            for (var type = managedType; type != null; type = type.BaseType)
            {
                var register = type.GetCustomAttribute<RegisterAttribute>(false);
                if (register != null && Classes.TryGetValue(register.Name, out var javaClass))
                {
                    var constructor = javaClass.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(c => c.GetCustomAttribute<JavaMemberAttribute>()?.EncodedMember == constructorSignature);
                    if (constructor == null)
                    {
                        throw new MissingMethodException(register.Name, constructorSignature);
                    }
                    return ToHandle(constructor.Invoke(Arguments(constructorSignature, parameters)));
                }
            }
            return IntPtr.Zero;
        }

        // The handle of a Java class that the Java side plays, for IsInstanceOf; none for the others.
        public static IntPtr ClassHandle(string jniName) => Classes.TryGetValue(jniName, out var javaClass) ? ToHandle(javaClass) : IntPtr.Zero;

        public static bool IsInstanceOf(IntPtr self, IntPtr javaClass) => FromHandle(javaClass) is Type type && type.IsInstanceOfType(FromHandle(self));

        // A static member (method or field) of a Java class that the Java side plays; null for the others.
        public static object InvokeStatic(string jniName, string encodedMember, JniArgumentValue* parameters)
        {
            if (!Classes.TryGetValue(jniName, out var javaClass))
            {
                return null;
            }
            var member = javaClass.GetMembers(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<JavaMemberAttribute>()?.EncodedMember == encodedMember) ?? throw new MissingMethodException(jniName, encodedMember);
            try
            {
                return member is PropertyInfo field ? field.GetValue(null) : ((MethodInfo)member).Invoke(null, Arguments(encodedMember, parameters));
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
        }

        // Calls a member of the Java object behind the handle; null when the Java side has no such object.
        public static object Invoke(IntPtr self, string encodedMember, JniArgumentValue* parameters, out bool found)
        {
            found = false;
            var target = FromHandle(self);
            if (target == null || target is IJavaObject)
            {
                return null;
            }
            var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<JavaMemberAttribute>()?.EncodedMember == encodedMember);
            if (method == null)
            {
                throw new MissingMethodException(target.GetType().Name, encodedMember);
            }
            found = true;
            try
            {
                return method.Invoke(target, Arguments(encodedMember, parameters));
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
        }

        // The JNI signature's parameter types tell how each argument slot reads: objects as handles, the rest as values.
        static object[] Arguments(string encodedMember, JniArgumentValue* parameters)
        {
            int open = encodedMember.IndexOf('(');
            int close = encodedMember.IndexOf(')', open);
            var arguments = new List<object>();
            for (int i = open + 1; i < close; i++)
            {
                long value = parameters[arguments.Count].Value;
                bool array = false;
                while (encodedMember[i] == '[')
                {
                    array = true;
                    i++;
                }
                char kind = array ? 'L' : encodedMember[i];
                if (encodedMember[i] == 'L')
                {
                    i = encodedMember.IndexOf(';', i);
                }
                arguments.Add(kind switch
                {
                    'I' => (object)(int)value,
                    'J' => value,
                    'Z' => value != 0,
                    'F' => BitConverter.Int32BitsToSingle((int)value),
                    'D' => BitConverter.Int64BitsToDouble(value),
                    _ => FromHandle(new IntPtr(value)),
                });
            }
            return arguments.ToArray();
        }
    }
}
