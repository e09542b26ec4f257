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
    }

    public sealed class JniType
    {
        public JniType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        // No Java VM: the class is never loaded, so its reference stays null.
        public JniObjectReference PeerReference => default(JniObjectReference);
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

        // With no Java VM, every method and field lookup fails quietly: calls return the default value.
        public sealed unsafe class JniInstanceMethods
        {
            readonly JniPeerMembers _members;

            internal JniInstanceMethods(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) => default(JniObjectReference);
            public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }
            public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
            public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => false;
            public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0;
            public long InvokeVirtualInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0L;
            public float InvokeVirtualSingleMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0f;
            public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => default(JniObjectReference);
            public JniObjectReference InvokeNonvirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => default(JniObjectReference);
            public JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => default(JniObjectReference);
        }

        public sealed unsafe class JniStaticMethods
        {
            readonly JniPeerMembers _members;

            internal JniStaticMethods(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) => default(JniObjectReference);
        }

        public sealed class JniStaticFields
        {
            readonly JniPeerMembers _members;

            internal JniStaticFields(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference GetObjectValue(string encodedMember) => default(JniObjectReference);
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
