/*
 * Fades a group of views in together: Animate collects one alpha animator per view, and Start
 * plays all collected animators at once with the set's 250 ms accelerating timing.
 */
using Android.Animation;
using Android.Views;
using Android.Views.Animations;
using Java.Lang;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Android.Core.Views.Login
{
    public class FadeInAnimation
    {
        private readonly AnimatorSet _animationSet;
        private readonly List<Animator> _animatorItems;

        public FadeInAnimation()
        {
            _animationSet = new AnimatorSet();
            _animationSet.SetDuration(250);
            _animationSet.SetInterpolator(new AccelerateInterpolator());

            _animatorItems = new List<Animator>();
        }

        public void Animate(params View[] views)
        {
            foreach (var view in views)
            {
                _animatorItems.Add(ObjectAnimator.OfFloat(view, "alpha", 0f, 1f));
            }
        }

        public void Start()
        {
            // The list is never cleared, so views must be passed to Animate before this call, and
            // a second Start replays every view collected so far.
            _animationSet.PlayTogether(_animatorItems.ToArray());
            _animationSet.Start();
        }
    }
}
