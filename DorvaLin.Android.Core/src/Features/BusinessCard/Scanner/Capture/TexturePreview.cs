/*
 * Preview backed by an AutoFitTextureView that reports available and changed sizes only while
 * resumed. OnResume reports at once if the texture already exists, or otherwise registers this
 * object as its texture listener. SetPreviewSize records the camera buffer size, updates the
 * aspect ratio and transform, and may report a change. IsInitialized becomes true only after a
 * change has been reported since the last resume, and OnPause resets it. For the Camera2 back end,
 * ConfigureTransform builds a matrix that maps and rotates the buffer to fill the view.
 */
using Android.Content;
using Android.Graphics;
using Android.Hardware.Camera2;
using Android.Runtime;
using Android.Views;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public class TexturePreview : PreviewWrapper, TextureView.ISurfaceTextureListener
    {
        private AutoFitTextureView _textureView;

        /// <summary>
        /// OnPause clears both flags, and IsInitialized needs both to be true.
        /// </summary>
        private volatile bool _resumed;
        private volatile bool _changed;

        private int _previewWidth;
        private int _previewHeight;

        public TexturePreview(Context context,
                            IOnPreviewStateListener onPreviewStateListener) : base(context, onPreviewStateListener)
        {
        }

        public override void SetView(View cameraPreview)
        {
            _textureView = (AutoFitTextureView) cameraPreview;
        }

        public override View GetView()
        {
            return _textureView;
        }

        public override void SetPreviewSize(int width, int height)
        {
            // Calls made before OnResume are dropped, so the stored buffer size and aspect ratio
            // keep their earlier values.
            if (!_resumed)
            {
                return;
            }

            _previewWidth = width;
            _previewHeight = height;

            _textureView.SetAspectRatio(height, width);

            ConfigureTransform(GetWidth(), GetHeight());

            // The change is reported here only when the view reports no pending resize; otherwise
            // this method sends no report.
            if (!_textureView.NeedToResize && _resumed)
            {
                _changed = true;
                OnPreviewStateListener.OnChanged(GetWidth(), GetHeight());
            }
        }

        public override int GetWidth()
        {
            return _textureView?.Width ?? 0;
        }

        public override int GetHeight()
        {
            return _textureView?.Height ?? 0;
        }

        public override Surface GetSurface()
        {
            // A new Surface is created on every call. GetSurfaceTexture first applies the last
            // preview size as the buffer size, and _textureView.SurfaceTexture must not be null.
            return new Surface(GetSurfaceTexture());
        }

        public override void OnResume()
        {
            _resumed = true;
            
            if (_textureView.IsAvailable)
            {
                OnPreviewStateListener.OnAvailable(_textureView.Width, _textureView.Height);
            }
            else
            {
                // The listener is registered only when the texture is not yet ready.
                // OnSurfaceTextureAvailable then reports the size if the preview is still resumed.
                _textureView.SurfaceTextureListener = this;
            }
        }

        public override void OnPause()
        {
            _resumed = false;
            _changed = false;
        }

        public SurfaceTexture GetSurfaceTexture()
        {
            var texture = _textureView.SurfaceTexture;
            texture.SetDefaultBufferSize(_previewWidth, _previewHeight);

            return texture;
        }

        public void OnSurfaceTextureAvailable(SurfaceTexture surfaceTexture, int width, int height)
        {
            if (_resumed)
            {
                OnPreviewStateListener.OnAvailable(width, height);
            }
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surfaceTexture, int width, int height)
        {
            if (_resumed)
            {
                // The transform is recomputed from the new view size before listeners hear of the
                // change.
                ConfigureTransform(width, height);
                _changed = true;
                OnPreviewStateListener.OnChanged(width, height);
            }
        }

        public bool OnSurfaceTextureDestroyed(SurfaceTexture surfaceTexture)
        {
            // Returning true tells the TextureView to release the SurfaceTexture itself.
            return true;
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surfaceTexture)
        {
        }

        public override bool IsInitialized()
        {
            return _resumed && _changed;
        }

        private void ConfigureTransform(int viewWidth, int viewHeight)
        {
            // Non-Camera2 back ends receive no transform at all.
            if (!Camera2Api)
            {
                return;
            }

            int rotation = 0;
            var rotationSurface = OrientationHandler.GetDisplayRotation();
            switch (rotationSurface)
            {
                case SurfaceOrientation.Rotation0:
                    rotation = 0;
                    break;
                case SurfaceOrientation.Rotation90:
                    rotation = 90;
                    break;
                case SurfaceOrientation.Rotation180:
                    rotation = 180;
                    break;
                case SurfaceOrientation.Rotation270:
                    rotation = 270;
                    break;
            }

            var orientationAngleOffset = OrientationHandler.GetOrientationAngleOffset();
            int previewWidth = _previewWidth;
            int previewHeight = _previewHeight;
            // An offset of 0 means the natural orientation is portrait, so the buffer sides are
            // swapped; a 1920x1080 buffer is treated as 1080x1920.
            if (orientationAngleOffset == 0)
            {
                previewWidth = _previewHeight;
                previewHeight = _previewWidth;
            }

            var matrix = _textureView.GetTransform(null);

            var viewRectF = new RectF(0, 0, viewWidth, viewHeight);
            var bufferRectF = new RectF(0, 0, previewWidth, previewHeight);

            float centerX = viewRectF.CenterX();
            float centerY = viewRectF.CenterY();

            // The buffer rect is centered on the view, SetRectToRect maps the view rect onto it,
            // and the rotation undoes the display rotation about the center.
            bufferRectF.Offset(centerX - bufferRectF.CenterX(), centerY - bufferRectF.CenterY());
            matrix.SetRectToRect(viewRectF, bufferRectF, Matrix.ScaleToFit.Fill);
            matrix.PostRotate((360 - rotation) % 360, centerX, centerY);

            if (rotation % 180 == 90)
            {
                var tmp = previewWidth;
                previewWidth = previewHeight;
                previewHeight = tmp;
            }

            // After a 90 or 270 rotation the sides swap back. The larger ratio is used so the
            // buffer fills the view and the overflow is cropped; for example, a 1080x2160 view
            // over a 1080x1920 buffer gives max(1, 1.125) = 1.125.
            float scale = System.Math.Max((float) viewWidth / previewWidth, (float) viewHeight / previewHeight);
            matrix.PostScale(scale, scale, centerX, centerY);

            _textureView.SetTransform(matrix);
        }
    }
}
