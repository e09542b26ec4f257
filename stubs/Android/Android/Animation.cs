// Stand-in for the Android host API: android.animation and the view interpolators; with no frames to draw, an animator sets its end values at once and tells its listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;

namespace Android.Animation
{
    [Register("android/animation/TimeInterpolator", "", "Android.Animation.ITimeInterpolatorInvoker")]
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    [Register("android/animation/Animator", DoNotGenerateAcw = true)]
    public abstract class Animator : Java.Lang.Object
    {
        readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();

        public event EventHandler AnimationStart;

        public event EventHandler AnimationEnd;

        public event EventHandler AnimationCancel;

        public bool IsRunning { get; private set; }

        public virtual long Duration { get; protected set; } = 300;

        public virtual long StartDelay { get; set; }

        public ITimeInterpolator Interpolator { get; private set; }

        public Java.Lang.Object Target { get; private set; }

        public virtual Animator SetDuration(long duration)
        {
            if (duration < 0)
            {
                throw new Java.Lang.IllegalArgumentException("Animators cannot have negative duration: " + duration);
            }
            Duration = duration;
            return this;
        }

        public virtual void SetInterpolator(ITimeInterpolator value)
        {
            Interpolator = value;
        }

        public virtual void SetTarget(Java.Lang.Object target)
        {
            Target = target;
        }

        public void AddListener(IAnimatorListener listener)
        {
            _listeners.Add(listener);
        }

        public void RemoveListener(IAnimatorListener listener)
        {
            _listeners.Remove(listener);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        /// <summary>
        /// Runs to the end within this call: start listeners, end values, then end listeners, with
        /// no frames between. Android's Start returns at once and ends later on the looper, after
        /// StartDelay and Duration; this stub ignores both, and the interpolator too.
        /// </summary>
        public virtual void Start()
        {
            IsRunning = true;
            AnimationStart?.Invoke(this, EventArgs.Empty);
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnAnimationStart(this);
            }
            Run();
            End();
        }

        public virtual void Cancel()
        {
            if (!IsRunning)
            {
                return;
            }
            AnimationCancel?.Invoke(this, EventArgs.Empty);
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnAnimationCancel(this);
            }
            End();
        }

        // Moves the animated values to their end.
        protected abstract void Run();

        void End()
        {
            if (!IsRunning)
            {
                return;
            }
            IsRunning = false;
            AnimationEnd?.Invoke(this, EventArgs.Empty);
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnAnimationEnd(this);
            }
        }

        [Register("android/animation/Animator$AnimatorListener", "", "Android.Animation.Animator/IAnimatorListenerInvoker")]
        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationStart(Animator animation);

            void OnAnimationEnd(Animator animation);

            void OnAnimationCancel(Animator animation);

            void OnAnimationRepeat(Animator animation);
        }
    }

    [Register("android/animation/ValueAnimator", DoNotGenerateAcw = true)]
    public partial class ValueAnimator : Animator
    {
        readonly List<IAnimatorUpdateListener> _updateListeners = new List<IAnimatorUpdateListener>();
        float[] _values = new float[0];

        public ValueAnimator()
        {
        }

        public Java.Lang.Object AnimatedValue { get; private set; }

        public static ValueAnimator OfFloat(params float[] values)
        {
            var animator = new ValueAnimator();
            animator.SetFloatValues(values);
            return animator;
        }

        /// <summary>
        /// Null gives an empty list here, so Run sets nothing; Android ignores a null or empty
        /// array and keeps its earlier values.
        /// </summary>
        public void SetFloatValues(params float[] values)
        {
            _values = values ?? new float[0];
            _intValues = false;
        }

        public override Animator SetDuration(long duration)
        {
            base.SetDuration(duration);
            return this;
        }

        public void AddUpdateListener(IAnimatorUpdateListener listener)
        {
            _updateListeners.Add(listener);
        }

        protected float[] Values => _values;

        /// <summary>
        /// Update listeners are called once, with the last value; on Android they are called on
        /// every frame as the value passes through the interpolated ones.
        /// </summary>
        protected override void Run()
        {
            if (_values.Length == 0)
            {
                return;
            }
            AnimatedValue = _intValues ? new Java.Lang.Integer((int)_values[_values.Length - 1]) : new Java.Lang.Float(_values[_values.Length - 1]);
            foreach (var listener in _updateListeners.ToArray())
            {
                listener.OnAnimationUpdate(this);
            }
        }

        [Register("android/animation/ValueAnimator$AnimatorUpdateListener", "", "Android.Animation.ValueAnimator/IAnimatorUpdateListenerInvoker")]
        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }

    // Animates one float property of its target, found by its Java name ("alpha" is the Alpha property).
    [Register("android/animation/ObjectAnimator", DoNotGenerateAcw = true)]
    public sealed class ObjectAnimator : ValueAnimator
    {
        public string PropertyName { get; private set; }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { PropertyName = propertyName };
            animator.SetTarget(target);
            animator.SetFloatValues(values);
            return animator;
        }

        public override Animator SetDuration(long duration)
        {
            base.SetDuration(duration);
            return this;
        }

        protected override void Run()
        {
            base.Run();
            if (Target == null || Values.Length == 0 || string.IsNullOrEmpty(PropertyName))
            {
                return;
            }
            var name = char.ToUpperInvariant(PropertyName[0]) + PropertyName.Substring(1);
            // Only a writable public property named like the Java one is set, and no getter is
            // read for a missing start value. Android calls the target's setter method, and its
            // getter when only one value is given.
            var property = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite)
            {
                // As on a device: a target without the setter is logged and left as it is.
                System.Diagnostics.Debug.WriteLine($"ObjectAnimator: Method set{name}() with type float not found on target class {Target.GetType().Name}");
                return;
            }
            property.SetValue(Target, Convert.ChangeType(Values[Values.Length - 1], property.PropertyType));
        }
    }

    [Register("android/animation/AnimatorSet", DoNotGenerateAcw = true)]
    public sealed class AnimatorSet : Animator
    {
        readonly List<Animator> _children = new List<Animator>();

        public AnimatorSet()
        {
        }

        public Builder Play(Animator anim)
        {
            if (anim == null)
            {
                return null;
            }
            Add(anim);
            return new Builder(this, anim);
        }

        public void PlayTogether(params Animator[] items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public override Animator SetDuration(long duration)
        {
            base.SetDuration(duration);
            foreach (var child in _children)
            {
                child.SetDuration(duration);
            }
            return this;
        }

        public override void SetInterpolator(ITimeInterpolator value)
        {
            base.SetInterpolator(value);
            foreach (var child in _children)
            {
                child.SetInterpolator(value);
            }
        }

        protected override void Run()
        {
            foreach (var child in _children.ToArray())
            {
                child.Start();
            }
        }

        // The target goes to every child animator.
        public override void SetTarget(Java.Lang.Object target)
        {
            base.SetTarget(target);
            foreach (var child in _children)
            {
                child.SetTarget(target);
            }
        }

        void Add(Animator anim)
        {
            if (!_children.Contains(anim))
            {
                _children.Add(anim);
            }
        }

        // Names the animators that run with, before or after the one given to Play; here all run at once, in order.
        public sealed class Builder : Java.Lang.Object
        {
            readonly AnimatorSet _set;

            internal Builder(AnimatorSet set, Animator anim)
            {
                _set = set;
            }

            public Builder With(Animator anim)
            {
                _set.Add(anim);
                return this;
            }

            public Builder Before(Animator anim)
            {
                _set.Add(anim);
                return this;
            }

            public Builder After(Animator anim)
            {
                _set.Add(anim);
                return this;
            }
        }
    }
}

namespace Android.Views.Animations
{
    [Register("android/view/animation/Interpolator", "", "Android.Views.Animations.IInterpolatorInvoker")]
    public interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    [Register("android/view/animation/AccelerateDecelerateInterpolator", DoNotGenerateAcw = true)]
    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
    }

    [Register("android/view/animation/AccelerateInterpolator", DoNotGenerateAcw = true)]
    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => input * input;
    }

    [Register("android/view/animation/DecelerateInterpolator", DoNotGenerateAcw = true)]
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1.0f - (1.0f - input) * (1.0f - input);
    }

    [Register("android/view/animation/LinearInterpolator", DoNotGenerateAcw = true)]
    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => input;
    }
}
