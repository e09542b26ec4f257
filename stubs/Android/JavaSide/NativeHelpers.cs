// Stand-in for the Java side of the app's native helpers (dorvaLin/android/nativeHelpers) that NativeHelpers binds:
// the Java classes its bindings call, written in C# for the stand-in's Java side (Runtime/JavaSide.cs).
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;
using Javax.Net.Ssl;

namespace Android.JavaSide.NativeHelpers
{
    // A trust manager over a base one that lets the app decide on a failed check: when the base trust manager rejects a
    // chain, the managed subclass's handleFailed...Trust is asked, and the exception it returns is thrown (none: the
    // chain is accepted).
    [JavaClass("dorvaLin/android/nativeHelpers/SafeX509TrustManager")]
    internal sealed class SafeX509TrustManager
    {
        const string HandleFailedSignature = "(Ljava/lang/Exception;[Ljava/security/cert/X509Certificate;Ljava/lang/String;)Ljava/security/cert/CertificateException;";

        readonly IX509TrustManager _baseTrustManager;

        [JavaMember("(Ljavax/net/ssl/X509TrustManager;)V")]
        public SafeX509TrustManager(IX509TrustManager baseTrustManager)
        {
            _baseTrustManager = baseTrustManager;
        }

        [JavaMember("checkClientTrusted.([Ljava/security/cert/X509Certificate;Ljava/lang/String;)V")]
        public void CheckClientTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
        {
            try
            {
                BaseTrustManager.CheckClientTrusted(chain, authType);
            }
            catch (Java.Lang.Exception e)
            {
                var rejection = CallSubclass("handleFailedClientTrust", e, chain, authType);
                if (rejection != null)
                {
                    throw rejection;
                }
            }
        }

        [JavaMember("checkServerTrusted.([Ljava/security/cert/X509Certificate;Ljava/lang/String;)V")]
        public void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
        {
            try
            {
                BaseTrustManager.CheckServerTrusted(chain, authType);
            }
            catch (Java.Lang.Exception e)
            {
                var rejection = CallSubclass("handleFailedServerTrust", e, chain, authType);
                if (rejection != null)
                {
                    throw rejection;
                }
            }
        }

        [JavaMember("getAcceptedIssuers.()[Ljava/security/cert/X509Certificate;")]
        public Java.Security.Cert.X509Certificate[] GetAcceptedIssuers()
        {
            return BaseTrustManager.GetAcceptedIssuers();
        }

        IX509TrustManager BaseTrustManager => _baseTrustManager ?? throw new Java.Lang.NullPointerException("base trust manager is null");

        // Calls the managed subclass's implementation of an abstract Java method, through the connector its
        // [Register] names, as the Java VM calls a registered native method.
        Java.Security.Cert.CertificateException CallSubclass(string name, Java.Lang.Exception exception, Java.Security.Cert.X509Certificate[] chain, string authType)
        {
            var self = global::Android.Runtime.JavaSide.ToHandle(this);
            var peer = global::Android.Runtime.JavaSide.FindPeer(self) ?? throw new Java.Lang.IllegalStateException("no managed peer");
            for (var type = peer.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.GetCustomAttribute<RegisterAttribute>() is RegisterAttribute r && r.Name == name && r.Signature == HandleFailedSignature);
                if (method == null)
                {
                    continue;
                }
                // The connector is a static member of the class that declares the registered method.
                var connector = method.GetBaseDefinition().DeclaringType.GetMethod(method.GetCustomAttribute<RegisterAttribute>().Connector, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                var callback = (Delegate)connector.Invoke(null, null);
                var result = (IntPtr)callback.DynamicInvoke(IntPtr.Zero, self,
                    global::Android.Runtime.JavaSide.ToHandle(exception),
                    JNIEnv.NewArray(chain),
                    JNIEnv.NewString(authType));
                return global::Android.Runtime.JavaSide.FromHandle(result) as Java.Security.Cert.CertificateException;
            }
            throw new Java.Lang.UnsupportedOperationException();
        }
    }
}
