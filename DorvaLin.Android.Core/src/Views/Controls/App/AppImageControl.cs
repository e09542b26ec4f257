/*
 * Exposes an Android ImageView through the cross-platform image control interface, mapping
 * visibility, image and maximum height onto native view calls. The image draws itself into this
 * view, and the height cap is cached so its getter can report it.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    public class AppImageControl : ImageView, ICrossAppImageControl
    {
        private ICrossImage _image;
        private CrossDimension? _maxHeight;

        public bool Visible
        {
            get
            {
                return Visibility == ViewStates.Visible;
            }
            set
            {
                Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public ICrossImage Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;

                _image.SetToImageView(this);
            }
        }

        public CrossDimension? MaxHeight
        {
            get
            {
                // With no cached cap, the native maximum is wrapped instead, so the getter never
                // yields null.
                return _maxHeight ?? new CrossDimension(base.MaxHeight);
            }
            set
            {
                _maxHeight = value;

                // The cast truncates the dimension to whole pixels; setting null leaves the
                // earlier native cap in place.
                if (_maxHeight.HasValue)
                    SetMaxHeight((int)_maxHeight.Value.Value);
            }
        }
        
        public AppImageControl(Context context) : base(context)
        {
        }
    }
}
