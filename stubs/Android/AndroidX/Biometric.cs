// Stand-in for AndroidX Biometric: the host has no fingerprint or face sensor, so the manager reports no hardware and
// a prompt ends at once with the "no hardware" error, delivered on the executor it was given, as on such a device.
using Android.Content;
using Android.Runtime;
using AndroidX.Fragment.App;
using Java.Util.Concurrent;

namespace AndroidX.Biometric
{
    [Register("androidx/biometric/BiometricManager", DoNotGenerateAcw = true)]
    public class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0;

        public const int BiometricErrorNoHardware = 12;

        BiometricManager()
        {
        }

        public static BiometricManager From(Context context) => new BiometricManager();

        public int CanAuthenticate() => BiometricErrorNoHardware;
    }

    [Register("androidx/biometric/BiometricPrompt", DoNotGenerateAcw = true)]
    public class BiometricPrompt : Java.Lang.Object
    {
        public const int ErrorHwNotPresent = 12;

        readonly IExecutor _executor;
        readonly AuthenticationCallback _callback;

        public BiometricPrompt(FragmentActivity fragmentActivity, IExecutor executor, AuthenticationCallback callback)
        {
            _executor = executor;
            _callback = callback;
        }

        public void Authenticate(PromptInfo info)
        {
            _executor.Execute(new Java.Lang.Runnable(() => _callback.OnAuthenticationError(ErrorHwNotPresent, new Java.Lang.String("No biometric hardware"))));
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }

            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
        }

        public class PromptInfo : Java.Lang.Object
        {
            PromptInfo()
            {
            }

            public class Builder : Java.Lang.Object
            {
                public Builder SetTitle(string title) => this;

                public Builder SetDescription(string description) => this;

                public Builder SetNegativeButtonText(string negativeButtonText) => this;

                public Builder SetConfirmationRequired(bool confirmationRequired) => this;

                /// <summary>
                /// The setters keep nothing and Build checks nothing, unlike AndroidX, which throws
                /// IllegalArgumentException when the title, or the negative button text where
                /// device credentials are not allowed, is missing or empty.
                /// </summary>
                public PromptInfo Build() => new PromptInfo();
            }
        }
    }
}
