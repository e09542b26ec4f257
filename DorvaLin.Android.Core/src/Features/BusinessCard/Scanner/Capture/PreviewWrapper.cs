/*
 * Abstract base for the camera preview surface. It stores the context and a listener that
 * subclasses call with the preview size when the surface becomes available or changes. It also
 * holds an injected orientation handler, a picture-taking flag that callers set and read, and a
 * flag recording whether the Camera2 back end is in use. Subclasses supply the view, the size and
 * the Surface.
 */
using Android.Content;
using Android.Views;
using Java.Lang;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public abstract class PreviewWrapper : Object
    {
        protected readonly Context Context;
        protected readonly IOnPreviewStateListener OnPreviewStateListener;

        protected OrientationHandler OrientationHandler;

        protected bool Camera2Api;

        protected bool PictureTaking;

        public interface IOnPreviewStateListener
        {
            void OnAvailable(int width, int height);
            void OnChanged(int width, int height);
        }

        protected PreviewWrapper(Context context,
                              IOnPreviewStateListener onPreviewStateListener)
        {
            Context = context;
            this.OnPreviewStateListener = onPreviewStateListener;
        }

        public void SetOrientationHandler(OrientationHandler orientationHandler)
        {
            this.OrientationHandler = orientationHandler;
        }

        public void SetPictureTaking(bool pictureTaking)
        {
            PictureTaking = pictureTaking;
        }

        public bool IsPictureTaking()
        {
            return PictureTaking;
        }

        public void SetCameraType(System.Type classOfT)
        {
            // The comparison matches the exact Camera2 type only. TexturePreview reads this flag
            // to decide whether to apply its transform.
            Camera2Api = classOfT == typeof(Camera2);
        }

        public abstract void SetView(View cameraPreview);

        public abstract View GetView();

        public abstract void SetPreviewSize(int width, int height);

        public abstract int GetWidth();

        public abstract int GetHeight();

        public abstract Surface GetSurface();

        public abstract void OnResume();

        public abstract void OnPause();

        public abstract bool IsInitialized();
    }
}
