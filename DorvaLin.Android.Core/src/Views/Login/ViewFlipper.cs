using Android.Animation;
using Android.Content;
using Android.Views;
using DorvaLin.Core.CrossApplication;

namespace DorvaLin.Android.Core.Views.Login
{
    /// <summary>
    /// Flips between two views with paired out/in animator sets, alternating direction on each
    /// completed flip.
    /// </summary>
    public sealed class ViewFlipper
    {
        private readonly View _front;
        private readonly View _back;
        private readonly Context _context;
        private AnimatorSet _outForwardAnimator;
        private AnimatorSet _inForwardAnimator;
        private AnimatorSet _outBackwardAnimator;
        private AnimatorSet _inBackwardAnimator;
        /// <summary>
        /// True while the front view is showing, so the next flip goes forward; it toggles only
        /// when an out animation ends.
        /// </summary>
        private bool _forward = true;

        public ViewFlipper(View front, View back, Context context)
        {
            _front = front;
            _back = back;
            _context = context;
            LoadAnimations();
            ChangeCameraDistance();
        }

        /// <summary>
		/// Loads the animations.
        /// </summary>
        private void LoadAnimations()
        {
            _outForwardAnimator = (AnimatorSet)AnimatorInflater.LoadAnimator(_context, Resource.Animator.flip_out_left);
            _inForwardAnimator = (AnimatorSet)AnimatorInflater.LoadAnimator(_context, Resource.Animator.flip_in_left);
            _outBackwardAnimator = (AnimatorSet)AnimatorInflater.LoadAnimator(_context, Resource.Animator.flip_out_right);
            _inBackwardAnimator = (AnimatorSet)AnimatorInflater.LoadAnimator(_context, Resource.Animator.flip_in_right);

            // Need to activate a view on animation start for it to start receiving clicks.
            _inForwardAnimator.AnimationStart += SetVisible;

            // Need to disable back views once they faded away.
            _outForwardAnimator.AnimationEnd += SetInvisible;

            // Need to activate a view on animation start for it to start receiving clicks.
            _inBackwardAnimator.AnimationStart += SetVisible;

            // Need to disable back views once they faded away.
            _outBackwardAnimator.AnimationEnd += SetInvisible;
        }

        private void SetInvisible(object sender, System.EventArgs e)
        {
            // _forward has not been toggled yet here, so it still names the direction of the flip
            // that just finished.
            if (_forward)
            {
                _front.Visibility = ViewStates.Invisible;
            }
            else
            {
                _back.Visibility = ViewStates.Invisible;
            }

            // Toggling at the end means a second Flip called mid-animation reuses the same
            // direction.
            _forward = !_forward;
        }

        private void SetVisible(object sender, System.EventArgs e)
        {
            if (_forward)
            {
                _back.Visibility = ViewStates.Visible;
            }
            else
            {
                _front.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Changes the camera distance to make the cards flip-out effect more realistic.
        /// </summary>
        private void ChangeCameraDistance()
        {
            // Besides using XML property in an ObjectAnimator, it is safer to modify the distance
            // by setting the property programmatically.
            // The default distance is not enough when the device has a large screen.
            const int newDistance = 8000;
            // Scaled by density so the perspective looks the same across screens; at density 2.0
            // the distance is 16000.
            var distance = _context.Resources.DisplayMetrics.Density * newDistance;
            _front.SetCameraDistance(distance);
            _back.SetCameraDistance(distance);
        }

        public void Flip()
        {
            if (_forward)
            {
                _outForwardAnimator.SetTarget(_front);
                _inForwardAnimator.SetTarget(_back);
                _outForwardAnimator.Start();
                _inForwardAnimator.Start();
            }
            else
            {
                _outBackwardAnimator.SetTarget(_back);
                _inBackwardAnimator.SetTarget(_front);
                _outBackwardAnimator.Start();
                _inBackwardAnimator.Start();
            }
        }

        public void DetachedFromWindow()
        {
            try
            {
                _inForwardAnimator.AnimationStart -= SetVisible;
                _outForwardAnimator.AnimationEnd -= SetInvisible;
                _inBackwardAnimator.AnimationStart -= SetVisible;
                _outBackwardAnimator.AnimationEnd -= SetInvisible;
            }
            catch (System.ObjectDisposedException)
            {
                // Animator object already disposed.
            }
        }
    }
}
