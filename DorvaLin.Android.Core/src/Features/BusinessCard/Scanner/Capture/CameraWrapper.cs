/*
 * Abstract base for a camera back end on the capture screen; subclasses implement opening,
 * resuming, closing, flash and capture. The base holds the context, plus an orientation handler
 * and a preview wrapper that callers inject through setters. It also owns a background
 * HandlerThread whose Handler subclasses can post work to. The caller's state listener is wrapped,
 * so the picture-in-progress flag turns true when focusing for a picture begins and false again on
 * done or on any error. IsPictureTakenProcessing reads that flag.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Java.Lang;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public abstract class CameraWrapper : Object
    {
        protected Context Context;
        protected OrientationHandler OrientationHandler;
        protected PreviewWrapper PreviewWrapper;
        /// <summary>
        /// Only the wrapped listener installed in the constructor writes this flag.
        /// </summary>
        private bool _pictureTakenProcessing;

        /// <summary>
        /// These size caps and aspect ratios are for subclasses that choose capture and preview
        /// sizes; the base itself does not read them.
        /// </summary>
        protected const int MaxImageWidth = 2560;
        protected const int MaxImageHeight = 1920;
        protected const int MaxPreviewWidth = 1920;
        protected const int MaxPreviewHeight = 1080;
        protected const float Ratio_4_3 = 4.0f / 3.0f;
        protected const float Ratio_16_9 = 16.0f / 9.0f;

        protected FlashType Flash;
        protected IOnCameraStateListener OnCameraStateListener;

        protected Handler BackgroundHandler;
        private HandlerThread _backgroundThread;

        public enum FlashType
        {
            Off = 0,
            On = 1,
            Torch = 2,
            Auto = 3,
            RedEye = 4,
        }

        public enum ErrorType
        {
            Disabled = 0,
            InUse = 1,
            Preview = 2,
            Api2NotSupported = 3,
            BackCameraNotAvailable = 4,
            Unknown = 5,
        }

        public interface IOnCameraStateListener
        {
            void OnPictureTakenFocusing();
            void OnPictureTakenStart();
            void OnPictureTakenDone(Bitmap bitmap);
            void OnPictureTakenError();
            void OnWaitingLockError();
            void OnError(ErrorType error);
        }

        /// <summary>
        /// Decorator that forwards each callback to the caller's listener after updating the shared
        /// flag. OnPictureTakenStart leaves the flag unchanged, so the flag is set only at the
        /// focusing step.
        /// </summary>
        private class CameraWrapperCameraStateListener : IOnCameraStateListener
        {
            private readonly IOnCameraStateListener _onCameraStateListener;
            private readonly System.Action<bool> _setPictureTakenProcessingFunc;

            public CameraWrapperCameraStateListener(
                IOnCameraStateListener onCameraStateListener, 
                System.Action<bool> setPictureTakenProcessingFunc)
            {
                _onCameraStateListener = onCameraStateListener;
                _setPictureTakenProcessingFunc = setPictureTakenProcessingFunc;
            }

            public void OnPictureTakenFocusing()
            {
                _setPictureTakenProcessingFunc.Invoke(true);
                _onCameraStateListener.OnPictureTakenFocusing();
            }

            public void OnPictureTakenStart()
            {
                _onCameraStateListener.OnPictureTakenStart();
            }

            public void OnPictureTakenDone(Bitmap bitmap)
            {
                _setPictureTakenProcessingFunc.Invoke(false);
                _onCameraStateListener.OnPictureTakenDone(bitmap);
            }

            public void OnPictureTakenError()
            {
                _setPictureTakenProcessingFunc.Invoke(false);
                _onCameraStateListener.OnPictureTakenError();
            }

            public void OnWaitingLockError()
            {
                _setPictureTakenProcessingFunc.Invoke(false);
                _onCameraStateListener.OnWaitingLockError();
            }

            public void OnError(ErrorType error)
            {
                _setPictureTakenProcessingFunc.Invoke(false);
                _onCameraStateListener.OnError(error);
            }
        }

        protected CameraWrapper(Context context,
                              IOnCameraStateListener onCameraStateListener)
        {
            Context = context;
            // The lambda writes this instance's field. Subclasses that report through
            // OnCameraStateListener therefore keep IsPictureTakenProcessing current without
            // touching the field.
            OnCameraStateListener = new CameraWrapperCameraStateListener(onCameraStateListener, value => _pictureTakenProcessing = value);
        }

        public void SetOrientationHandler(OrientationHandler orientationHandler)
        {
            OrientationHandler = orientationHandler;
        }

        public void SetPreviewWrapper(PreviewWrapper previewWrapper)
        {
            PreviewWrapper = previewWrapper;
        }

        public void StartBackgroundThread()
        {
            // Each call creates a new thread and handler and overwrites the earlier references, so
            // calls should be paired with StopBackgroundThread.
            _backgroundThread = new HandlerThread("CameraBackground");
            _backgroundThread.Start();
            BackgroundHandler = new Handler(_backgroundThread.Looper);
        }

        public void StopBackgroundThread()
        {
            if (_backgroundThread == null)
            {
                return;
            }

            // QuitSafely lets messages that are already due run first. Join then waits for the
            // thread to end before both references are cleared. If Join is interrupted, the
            // exception is swallowed and both fields keep their values.
            _backgroundThread.QuitSafely();
            try
            {
                _backgroundThread.Join();
                _backgroundThread = null;
                BackgroundHandler = null;
            }
            catch (InterruptedException)
            {
            }
        }

        public bool IsPictureTakenProcessing()
        {
            return _pictureTakenProcessing;
        }

        public abstract string GetName();

        public abstract void OpenCamera(int viewWidth, int viewHeight);

        public abstract void ResumeCamera();

        public abstract void CloseCamera();

        public abstract void SetFlash(FlashType flash);

        public abstract void TakePicture();

        public abstract void FocusAndTakePictureOnTouch(double x, double y);

        public abstract int GetCameraSensorOrientation();
    }
}
