// Stand-in for the Android host API: Java.Interop peer members and JNI values; no Java VM runs here, so calls do nothing.
using System;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable
    {
        JniPeerMembers JniPeerMembers { get; }
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public bool IsValid => Handle != IntPtr.Zero;
    }

    public struct JniArgumentValue
    {
        readonly long _value;

        public JniArgumentValue(IntPtr value) { _value = (long)value; }
        public JniArgumentValue(int value) { _value = value; }
        public JniArgumentValue(long value) { _value = value; }
        public JniArgumentValue(bool value) { _value = value ? 1 : 0; }
        public JniArgumentValue(float value) { _value = BitConverter.SingleToInt32Bits(value); }
        public JniArgumentValue(double value) { _value = BitConverter.DoubleToInt64Bits(value); }

        internal long Value => _value;
    }

    public sealed class JniType
    {
        public JniType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        // No Java VM: a class that the stand-in's Java side plays has a handle there; the others stay null.
        public JniObjectReference PeerReference => new JniObjectReference(Android.Runtime.JavaSide.ClassHandle(Name));
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
            StaticFields = new JniStaticFields(this);
        }

        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }
        public JniStaticFields StaticFields { get; }

        // With no Java VM, calls go to the Java side of the stand-in (Runtime/JavaSide.cs); a class it lacks answers with the default value.
        public sealed unsafe class JniInstanceMethods
        {
            readonly JniPeerMembers _members;

            internal JniInstanceMethods(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) => new JniObjectReference(Android.Runtime.JavaSide.NewObject(declaringType, constructorSignature, parameters));
            public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }
            public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Call(encodedMember, self, parameters);
            public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Call(encodedMember, self, parameters) is bool b && b;
            public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Call(encodedMember, self, parameters) is int i ? i : 0;
            public long InvokeVirtualInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Call(encodedMember, self, parameters) is long l ? l : 0L;
            public float InvokeVirtualSingleMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => Call(encodedMember, self, parameters) is float f ? f : 0f;
            public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => new JniObjectReference(Android.Runtime.JavaSide.ToHandle(Call(encodedMember, self, parameters)));
            /// <summary>
            /// In Java.Interop a nonvirtual call runs the declaring class's own implementation;
            /// this stub sends it through the same lookup as a virtual call on the object's runtime
            /// type.
            /// </summary>
            public JniObjectReference InvokeNonvirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => InvokeVirtualObjectMethod(encodedMember, self, parameters);
            public JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => InvokeVirtualObjectMethod(encodedMember, self, parameters);

            static object Call(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                var handle = (self as Android.Runtime.IJavaObject)?.Handle ?? IntPtr.Zero;
                return Android.Runtime.JavaSide.Invoke(handle, encodedMember, parameters, out _);
            }
        }

        public sealed unsafe class JniStaticMethods
        {
            readonly JniPeerMembers _members;

            internal JniStaticMethods(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) => new JniObjectReference(Android.Runtime.JavaSide.ToHandle(Android.Runtime.JavaSide.InvokeStatic(_members.JniPeerType.Name, encodedMember, parameters)));
        }

        public sealed class JniStaticFields
        {
            readonly JniPeerMembers _members;

            internal JniStaticFields(JniPeerMembers members)
            {
                _members = members;
            }

            public unsafe JniObjectReference GetObjectValue(string encodedMember) => new JniObjectReference(Android.Runtime.JavaSide.ToHandle(Android.Runtime.JavaSide.InvokeStatic(_members.JniPeerType.Name, encodedMember, null)));
        }
    }

    // Maps Java package names to lookup delegates, as the bindings' __TypeRegistrations hand them in.
    public static class TypeManager
    {
        static readonly System.Collections.Generic.Dictionary<string, Converter<string, Type>> _packages = new System.Collections.Generic.Dictionary<string, Converter<string, Type>>();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (_packages)
            {
                for (int i = 0; i < packages.Length; i++)
                {
                    _packages[packages[i]] = lookups[i];
                }
            }
        }

        // Each mapping reads "java/name:Managed.Name".
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            foreach (var mapping in mappings)
            {
                int colon = mapping.IndexOf(':');
                if (colon > 0 && string.CompareOrdinal(mapping, 0, javaType, 0, colon) == 0 && javaType.Length == colon)
                {
                    return mapping.Substring(colon + 1);
                }
            }
            return null;
        }
    }
}
