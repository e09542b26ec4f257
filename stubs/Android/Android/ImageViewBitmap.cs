// Stand-in for the Android host API: ImageView.SetImageBitmap, which replaces the shown drawable or resource.
using Android.Graphics;

namespace Android.Widget
{
    public partial class ImageView
    {
        Bitmap _imageBitmap;

        public virtual void SetImageBitmap(Bitmap bm)
        {
            _imageBitmap = bm;
            Drawable = null;
            _imageResource = 0;
        }
    }
}
