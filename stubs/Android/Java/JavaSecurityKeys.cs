// Stand-in for the Android host API: java.security keys (RSA key pair generation, key factories over PKCS#8 and
// X.509 encodings, secure random) and java.security.cert.CertificateFactory, done by .NET's RSA and X509Certificate2.
using System;
using System.IO;
using System.Security.Cryptography;
using Android.Runtime;

namespace Java.Security
{
    public interface IKey : IJavaObject
    {
        string Algorithm { get; }

        string Format { get; }

        byte[] GetEncoded();
    }

    public interface IPrivateKey : IKey
    {
    }

    public interface IPublicKey : IKey
    {
    }

    [Register("java/security/SecureRandom", DoNotGenerateAcw = true)]
    public class SecureRandom : Java.Lang.Object
    {
        // The host's random number generator is a strong one.
        public static SecureRandom InstanceStrong { get; } = new SecureRandom();
    }

    [Register("java/security/KeyPair", DoNotGenerateAcw = true)]
    public sealed class KeyPair : Java.Lang.Object
    {
        public KeyPair(IPublicKey publicKey, IPrivateKey privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public IPublicKey Public { get; }

        public IPrivateKey Private { get; }
    }

    // An RSA key as its standard encoding: PKCS#8 for a private key, X.509 SubjectPublicKeyInfo for a public one.
    sealed class RsaKey : Java.Lang.Object, IPrivateKey, IPublicKey
    {
        readonly byte[] _encoded;

        public RsaKey(byte[] encoded, string format)
        {
            _encoded = encoded;
            Format = format;
        }

        public string Algorithm => "RSA";

        public string Format { get; }

        public byte[] GetEncoded() => (byte[])_encoded.Clone();
    }

    [Register("java/security/KeyPairGenerator", DoNotGenerateAcw = true)]
    public class KeyPairGenerator : Java.Lang.Object
    {
        int _keySize = 2048;

        KeyPairGenerator()
        {
        }

        /// <summary>
        /// Only RSA is offered; an algorithm the platform also provides, such as EC, throws
        /// NoSuchAlgorithmException here.
        /// </summary>
        public static KeyPairGenerator GetInstance(string algorithm)
        {
            if (!string.Equals(algorithm, "RSA", StringComparison.OrdinalIgnoreCase))
            {
                throw new NoSuchAlgorithmException(algorithm + " KeyPairGenerator not available");
            }
            return new KeyPairGenerator();
        }

        /// <summary>
        /// The SecureRandom is ignored, unlike the Java generator, which draws the key from it; the
        /// size is not checked here, so one .NET's RSA cannot make fails only in GenerateKeyPair.
        /// </summary>
        public void Initialize(int keysize, SecureRandom random)
        {
            _keySize = keysize;
        }

        public KeyPair GenerateKeyPair()
        {
            using (var rsa = RSA.Create(_keySize))
            {
                return new KeyPair(new RsaKey(rsa.ExportSubjectPublicKeyInfo(), "X.509"), new RsaKey(rsa.ExportPkcs8PrivateKey(), "PKCS#8"));
            }
        }
    }

    [Register("java/security/KeyFactory", DoNotGenerateAcw = true)]
    public class KeyFactory : Java.Lang.Object
    {
        KeyFactory()
        {
        }

        public static KeyFactory GetInstance(string algorithm)
        {
            if (!string.Equals(algorithm, "RSA", StringComparison.OrdinalIgnoreCase))
            {
                throw new NoSuchAlgorithmException(algorithm + " KeyFactory not available");
            }
            return new KeyFactory();
        }

        // The encoding is checked by reading it, as the Java key factory does.
        public IPrivateKey GeneratePrivate(Spec.IKeySpec keySpec)
        {
            // A spec that is not an EncodedKeySpec fails this cast with an InvalidCastException,
            // where the Java factory throws InvalidKeySpecException.
            var encoded = ((Spec.EncodedKeySpec)keySpec).GetEncoded();
            using (var rsa = RSA.Create())
            {
                try
                {
                    rsa.ImportPkcs8PrivateKey(encoded, out _);
                }
                catch (CryptographicException e)
                {
                    throw new Spec.InvalidKeySpecException(e.Message);
                }
            }
            return new RsaKey(encoded, "PKCS#8");
        }

        public IPublicKey GeneratePublic(Spec.IKeySpec keySpec)
        {
            var encoded = ((Spec.EncodedKeySpec)keySpec).GetEncoded();
            using (var rsa = RSA.Create())
            {
                try
                {
                    rsa.ImportSubjectPublicKeyInfo(encoded, out _);
                }
                catch (CryptographicException e)
                {
                    throw new Spec.InvalidKeySpecException(e.Message);
                }
            }
            return new RsaKey(encoded, "X.509");
        }
    }

    [Register("java/security/GeneralSecurityException", DoNotGenerateAcw = true)]
    public partial class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException(string message)
            : base(message)
        {
        }
    }

    [Register("java/security/NoSuchAlgorithmException", DoNotGenerateAcw = true)]
    public class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Security.Spec
{
    public interface IKeySpec : IJavaObject
    {
    }

    public abstract class EncodedKeySpec : Java.Lang.Object, IKeySpec
    {
        readonly byte[] _encodedKey;

        protected EncodedKeySpec(byte[] encodedKey)
        {
            _encodedKey = (byte[])encodedKey.Clone();
        }

        public byte[] GetEncoded() => (byte[])_encodedKey.Clone();
    }

    [Register("java/security/spec/PKCS8EncodedKeySpec", DoNotGenerateAcw = true)]
    public class PKCS8EncodedKeySpec : EncodedKeySpec
    {
        public PKCS8EncodedKeySpec(byte[] encodedKey)
            : base(encodedKey)
        {
        }
    }

    [Register("java/security/spec/X509EncodedKeySpec", DoNotGenerateAcw = true)]
    public class X509EncodedKeySpec : EncodedKeySpec
    {
        public X509EncodedKeySpec(byte[] encodedKey)
            : base(encodedKey)
        {
        }
    }

    [Register("java/security/spec/InvalidKeySpecException", DoNotGenerateAcw = true)]
    public class InvalidKeySpecException : GeneralSecurityException
    {
        public InvalidKeySpecException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Security.Cert
{
    [Register("java/security/cert/CertificateFactory", DoNotGenerateAcw = true)]
    public class CertificateFactory : Java.Lang.Object
    {
        CertificateFactory()
        {
        }

        public static CertificateFactory GetInstance(string type)
        {
            if (!string.Equals(type, "X.509", StringComparison.OrdinalIgnoreCase))
            {
                throw new CertificateException(type + " not found");
            }
            return new CertificateFactory();
        }

        // Reads one DER or PEM certificate from the stream.
        public Certificate GenerateCertificate(Stream inStream)
        {
            using (var buffer = new MemoryStream())
            {
                // The rest of the stream is always read in full, whereas the Java factory leaves a
                // stream that supports mark and reset just past the certificate it read.
                inStream.CopyTo(buffer);
                try
                {
                    return new HostX509Certificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(buffer.ToArray()));
                }
                catch (CryptographicException e)
                {
                    throw new CertificateException(e.Message);
                }
            }
        }
    }
}
