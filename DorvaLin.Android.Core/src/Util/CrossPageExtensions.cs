/*
 * Maps a cross-platform page transition to Android animation resource ids. One method gives the
 * entering page's animation and the other the leaving page's, and for each transition they return
 * a matching pair.
 */
using DorvaLin.Core.Framework.Common.Pages;
using Resource = DorvaLin.Android.Core.Resource;

namespace DorvaLin.Android.Core.Util
{
    public static class CrossPageExtensions
    {
        public static int GetEnterAnimationId(this CrossPageTransition transition)
        {
            switch (transition)
            {
                case CrossPageTransition.Slide:
                    return Resource.Animation.slidefade_enter;
                case CrossPageTransition.Fade:
                    return Resource.Animation.fade_enter;
                // None maps to the hold animation for both the entering and the leaving page.
                case CrossPageTransition.None:
                    return Resource.Animation.hold;
                // Values not listed fall back to the slide animation, the same as Slide; the exit
                // method does likewise.
                default:
                    return Resource.Animation.slidefade_enter;
            }
        }

        public static int GetExitAnimationId(this CrossPageTransition transition)
        {
            switch (transition)
            {
                case CrossPageTransition.Slide:
                    return Resource.Animation.slidefade_exit;
                case CrossPageTransition.Fade:
                    return Resource.Animation.fade_exit;
                case CrossPageTransition.None:
                    return Resource.Animation.hold;
                default:
                    return Resource.Animation.slidefade_exit;
            }
        }
    }
}
