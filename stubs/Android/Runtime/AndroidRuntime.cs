// Stand-in for the Android host API: Android.Runtime (Register attribute, handle ownership, JNIEnv); no Java VM runs here, so JNI calls do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Java.Interop;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
            : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType)
            : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    public static class JNINativeWrapper
    {
        // Java would call the delegate; here it is handed back as it is.
        public static Delegate CreateDelegate(Delegate dlg)
        {
            if (dlg == null)
            {
                throw new ArgumentNullException(nameof(dlg));
            }
            return dlg;
        }
    }

    public struct JValue
    {
        readonly long _value;

        public JValue(IntPtr value) { _value = (long)value; }
        public JValue(int value) { _value = value; }
        public JValue(long value) { _value = value; }
        public JValue(bool value) { _value = value ? 1 : 0; }
        public JValue(float value) { _value = BitConverter.SingleToInt32Bits(value); }
        public JValue(double value) { _value = BitConverter.DoubleToInt64Bits(value); }
        public JValue(IJavaObject value) { _value = value == null ? 0 : (long)value.Handle; }
    }

    // No Java VM: strings live on the stand-in's Java side (JavaSide.cs); a method id names the member, object calls go to
    // the Java side's objects, and the other raw calls return the default value.
    public static unsafe class JNIEnv
    {
        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => JavaSide.ToHandle(string.Intern(name + "." + signature));
        public static IntPtr GetObjectClass(IntPtr jobject) => JavaSide.ToHandle(JavaSide.FromHandle(jobject)?.GetType());
        public static string GetClassNameFromInstance(IntPtr jobject) => null;
        public static bool IsInstanceOf(IntPtr jobject, IntPtr jclass) => JavaSide.IsInstanceOf(jobject, jclass);
        public static IntPtr NewGlobalRef(IntPtr jobject) => jobject;
        public static void DeleteGlobalRef(IntPtr jobject) { }
        public static void DeleteLocalRef(IntPtr jobject) { }
        public static IntPtr ToLocalJniHandle(IJavaObject value) => JavaSide.ToHandle(value);
        public static IntPtr NewString(string text) => JavaSide.ToHandle(text);
        public static string GetString(IntPtr value, JniHandleOwnership transfer) => JavaSide.FromHandle(value)?.ToString();
        // An array handed to the Java side is kept there as it is; reading it back gives the same elements.
        public static IntPtr NewArray<T>(T[] array) => JavaSide.ToHandle(array);
        public static Array GetArray(IntPtr arrayPtr, JniHandleOwnership transfer, Type elementType) => JavaSide.FromHandle(arrayPtr) as Array;
        public static void CopyArray<T>(IntPtr src, T[] dest) { if (JavaSide.FromHandle(src) is T[] source && !ReferenceEquals(source, dest)) Array.Copy(source, dest, Math.Min(source.Length, dest.Length)); }
        public static void CopyArray<T>(T[] src, IntPtr dest) { if (JavaSide.FromHandle(dest) is T[] target && !ReferenceEquals(src, target)) Array.Copy(src, target, Math.Min(src.Length, target.Length)); }
        public static IntPtr StartCreateInstance(string jniClassName, string signature, params JValue[] parms) => IntPtr.Zero;
        public static void FinishCreateInstance(IntPtr instance, string signature, params JValue[] parms) { }
        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod) { }
        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) { }
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) => CallObjectMethod(jobject, jmethod, null);
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => JavaSide.ToHandle(JavaSide.Invoke(jobject, JavaSide.FromHandle(jmethod) as string, (JniArgumentValue*)parms, out _));
        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod) => 0;
        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => 0;
        public static float CallFloatMethod(IntPtr jobject, IntPtr jmethod) => 0f;
        public static float CallFloatMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => 0f;
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod) => false;
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => false;
    }

    // A java.util.Collection seen from C#: the Java side's collection behind the handle, each element as a T.
    public static class JavaCollection<T>
        where T : class, IJavaObject
    {
        public static ICollection<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) =>
            JavaSide.FromHandle(handle) is System.Collections.IEnumerable items ? items.Cast<object>().Select(item => Java.Lang.Object.GetObject<T>(JavaSide.ToHandle(item), transfer)).ToList() : null;
    }

    // A java.util.List seen from C#; with no Java VM a handle never names a list.
    public static class JavaList<T>
    {
        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => null;
        public static IntPtr ToLocalJniHandle(IList<T> items) => IntPtr.Zero;
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        // Without a Java VM a peer's Java type is its C# type, so the cast is a checked C# cast, or the binding's invoker over
        // an object of the stand-in's Java side.
        public static TResult JavaCast<TResult>(this IJavaObject instance)
            where TResult : class, IJavaObject
        {
            if (instance == null)
            {
                return null;
            }
            return instance as TResult ?? Java.Lang.Object.GetObject<TResult>(instance.Handle, JniHandleOwnership.DoNotTransfer) ?? throw new InvalidCastException($"Unable to convert instance of type '{instance.GetType().FullName}' to type '{typeof(TResult).FullName}'.");
        }
    }
}
