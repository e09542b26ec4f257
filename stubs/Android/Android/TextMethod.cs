// Stand-in for the Android host API: android.text.method (key listeners, transformation and movement methods) and the executors of java.util.concurrent.
using System;
using Android.Runtime;

namespace Android.Text.Method
{
    [Register("android/text/method/KeyListener", "", "Android.Text.Method.IKeyListenerInvoker")]
    public interface IKeyListener : IJavaObject
    {
        InputTypes InputType { get; }

        void ClearMetaKeyState(Android.Views.View view, IEditable content, Android.Views.MetaKeyStates states);

        bool OnKeyDown(Android.Views.View view, IEditable text, Android.Views.Keycode keyCode, Android.Views.KeyEvent e);

        bool OnKeyOther(Android.Views.View view, IEditable text, Android.Views.KeyEvent e);

        bool OnKeyUp(Android.Views.View view, IEditable text, Android.Views.Keycode keyCode, Android.Views.KeyEvent e);
    }

    [Register("android/text/method/TransformationMethod", "", "Android.Text.Method.ITransformationMethodInvoker")]
    public interface ITransformationMethod : IJavaObject
    {
    }

    [Register("android/text/method/MovementMethod", "", "Android.Text.Method.IMovementMethodInvoker")]
    public interface IMovementMethod : IJavaObject
    {
    }

    [Register("android/text/method/BaseKeyListener", DoNotGenerateAcw = true)]
    // The host turns no key into text (text comes in through SetText), so a key listener handles no key: the view's
    // own key handling runs.
    public abstract class BaseKeyListener : Java.Lang.Object, IKeyListener
    {
        public abstract InputTypes InputType { get; }

        public virtual void ClearMetaKeyState(Android.Views.View view, IEditable content, Android.Views.MetaKeyStates states)
        {
        }

        public virtual bool OnKeyDown(Android.Views.View view, IEditable text, Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyOther(Android.Views.View view, IEditable text, Android.Views.KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyUp(Android.Views.View view, IEditable text, Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            return false;
        }
    }

    // Lets only digits through, and a sign and a decimal separator where allowed.
    [Register("android/text/method/DigitsKeyListener", DoNotGenerateAcw = true)]
    public class DigitsKeyListener : BaseKeyListener
    {
        public DigitsKeyListener(bool sign, bool @decimal)
        {
            Sign = sign;
            Decimal = @decimal;
        }

        public bool Sign { get; }

        public bool Decimal { get; }

        /// <summary>
        /// Only the reported input type reflects Sign and Decimal; no typed character is filtered
        /// here, unlike Android's DigitsKeyListener, which as an input filter drops what is not a
        /// digit or an allowed sign or separator.
        /// </summary>
        public override InputTypes InputType => InputTypes.ClassNumber | (Sign ? InputTypes.NumberFlagSigned : 0) | (Decimal ? InputTypes.NumberFlagDecimal : 0);
    }

    [Register("android/text/method/PasswordTransformationMethod", DoNotGenerateAcw = true)]
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    [Register("android/text/method/LinkMovementMethod", DoNotGenerateAcw = true)]
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}

namespace Java.Lang
{
    [Register("java/lang/Runnable", "", "Java.Lang.IRunnableInvoker")]
    public interface IRunnable : IJavaObject
    {
        void Run();
    }
}

namespace Java.Util.Concurrent
{
    [Register("java/util/concurrent/Executor", "", "Java.Util.Concurrent.IExecutorInvoker")]
    public interface IExecutor : IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }

    [Register("java/util/concurrent/TimeUnit", DoNotGenerateAcw = true)]
    public sealed class TimeUnit : Java.Lang.Object
    {
        readonly long _millis;

        TimeUnit(long millis)
        {
            _millis = millis;
        }

        public static TimeUnit Milliseconds { get; } = new TimeUnit(1);

        public static TimeUnit Seconds { get; } = new TimeUnit(1000);

        /// <summary>
        /// Multiplies with no overflow check, so a huge duration wraps around; Java's
        /// TimeUnit.toMillis saturates at Long.MAX_VALUE or Long.MIN_VALUE instead.
        /// </summary>
        public long ToMillis(long duration) => duration * _millis;
    }
}
