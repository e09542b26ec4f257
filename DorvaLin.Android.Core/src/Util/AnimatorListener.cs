/*
 * Adapts optional .NET delegates to Android's animator listener interface, so callers supply only
 * the animation events they care about. It derives from Java.Lang.Object so the Android runtime
 * can hold it as a Java listener.
 */
using Android.Animation;
using System;

namespace DorvaLin.Android.Core.Util
{
    public class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
    {
        readonly Action<Animator> _startFunc;
        readonly Action<Animator> _endFunc;
        readonly Action<Animator> _repeatFunc;
        readonly Action<Animator> _cancelFunc;

        /// <summary>
        /// Every callback is optional. An event whose delegate was left null is received and
        /// ignored.
        /// </summary>
        public AnimatorListener(Action<Animator> startFunc = null, Action<Animator> endFunc = null, Action<Animator> repeatFunc = null, Action<Animator> cancelFunc = null)
        {
            _startFunc = startFunc;
            _endFunc = endFunc;
            _repeatFunc = repeatFunc;
            _cancelFunc = cancelFunc;
        }

        public void OnAnimationCancel(Animator animation)
        {
            _cancelFunc?.Invoke(animation);
        }

        public void OnAnimationEnd(Animator animation)
        {
            _endFunc?.Invoke(animation);
        }

        public void OnAnimationRepeat(Animator animation)
        {
            _repeatFunc?.Invoke(animation);
        }

        public void OnAnimationStart(Animator animation)
        {
            _startFunc?.Invoke(animation);
        }
    }
}
