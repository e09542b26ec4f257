/*
 * Preview backed by an AutoFitSurfaceView. SetView casts the view and registers this object as its
 * surface-holder callback, and the callbacks report the surface size to the state listener.
 * OnChanged is sent only when the changed size differs from the size recorded when the surface was
 * created.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public class SurfacePreview : PreviewWrapper, ISurfaceHolderCallback
    {
        private AutoFitSurfaceView _surfaceView;
        private ISurfaceHolder _surfaceHolder;

        private int _createdWidth;
        private int _createdHeight;

        public SurfacePreview(Context context,
                            IOnPreviewStateListener onPreviewStateListener) : base(context, onPreviewStateListener)
        {
        }

        public override void SetView(View cameraPreview)
        {
            // The cast throws if the view is not an AutoFitSurfaceView. SetView must come before
            // SetPreviewSize, which dereferences _surfaceView.
            _surfaceView = (AutoFitSurfaceView) cameraPreview;
            _surfaceHolder = _surfaceView.Holder;
            _surfaceHolder.AddCallback(this);
        }

        public override View GetView()
        {
            return _surfaceView;
        }

        public override void SetPreviewSize(int width, int height)
        {
            // The arguments are passed in height, width order.
            _surfaceView.SetAspectRatio(height, width);
        }

        public override int GetWidth()
        {
            return _surfaceView?.Width ?? 0;
        }

        public override int GetHeight()
        {
            return _surfaceView?.Height ?? 0;
        }

        public override Surface GetSurface()
        {
            return _surfaceHolder?.Surface;
        }

        public override void OnResume()
        {
        }

        public override void OnPause()
        {
        }

        public ISurfaceHolder GetSurfaceHolder()
        {
            return _surfaceHolder;
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // The view's current size is recorded and reported, not the size the holder supplies.
            _createdWidth = GetWidth();
            _createdHeight = GetHeight();

            OnPreviewStateListener.OnAvailable(_createdWidth, _createdHeight);
        }

        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Format format, int width, int height)
        {
            if (width != _createdWidth || height != _createdHeight)
            {
                OnPreviewStateListener.OnChanged(width, height);
            }
        }

        public void SurfaceDestroyed(ISurfaceHolder surfaceHolder)
        {
        }

        public override bool IsInitialized()
        {
            // Always true, unlike TexturePreview, which also waits for a size change after
            // resuming.
            return true;
        }
    }
}
