// Stand-in for Android's ShapeDrawable (outside code: the Android SDK), written from its callers: a drawable with a
// settable alpha and intrinsic height, used as a spacing divider (InternalPermissionContainerView).
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/ShapeDrawable", DoNotGenerateAcw = true)]
    public class ShapeDrawable : Drawable
    {
        int _intrinsicHeight = -1;

        public ShapeDrawable()
        {
        }

        // 0 (transparent) .. 255 (opaque).
        public int Alpha { get; set; } = 255;

        public override int IntrinsicHeight => _intrinsicHeight;

        public void SetIntrinsicHeight(int height)
        {
            _intrinsicHeight = height;
        }
    }
}
