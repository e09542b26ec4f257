/*
 * Drives a device's first back-facing camera through the legacy android.hardware.Camera API. It
 * reports errors, focus and capture progress, and the decoded photo to the state listener from the
 * base class. OpenCamera must run first: it picks the camera and computes the display rotation. It
 * also chooses the picture size, then a preview size of the same ratio, sets focus and flash,
 * attaches the preview surface and starts the preview. Every later call returns early while no
 * camera is open. A shot goes through an optional autofocus pass into TakePictureInternal, which
 * decodes the JPEG bytes on the background handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Collection;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.IO;
using Java.Lang;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public class Camera1 : CameraWrapper
    {
        /// <summary>
        /// Sentinel stored in _cameraId when no back-facing camera exists, checked by OpenCamera.
        /// </summary>
        private const int InvalidCameraId = -1;

        /// <summary>
        /// Maps each FlashType value, as an int key, to the matching Camera.Parameters flash-mode
        /// string; ChangeFlash looks modes up here.
        /// </summary>
        private static readonly SparseArrayCompat FlashModes;

        /// <summary>
        /// Index passed to Camera.Open, set by ChooseCamera.
        /// </summary>
        private int _cameraId;
        private Camera _camera;
        /// <summary>
        /// Working copy of the camera settings, edited by the size, focus and flash helpers and
        /// pushed with SetParameters; IsAutoFocus reads its focus mode.
        /// </summary>
        private Camera.Parameters _cameraParameters;

        /// <summary>
        /// Number of failed autofocus callbacks counted by TryAutoFocus.
        /// </summary>
        private int _focusCount;
        /// <summary>
        /// Clockwise rotation cached by CalcCameraRotation; it stays 0 until a camera has been
        /// opened.
        /// </summary>
        private int _cameraSensorOrientation;

        static Camera1()
        {
            FlashModes = new SparseArrayCompat();
            FlashModes.Put((int)FlashType.Off, Camera.Parameters.FlashModeOff);
            FlashModes.Put((int)FlashType.On, Camera.Parameters.FlashModeOn);
            FlashModes.Put((int)FlashType.Torch, Camera.Parameters.FlashModeTorch);
            FlashModes.Put((int)FlashType.Auto, Camera.Parameters.FlashModeAuto);
            FlashModes.Put((int)FlashType.RedEye, Camera.Parameters.FlashModeRedEye);
        }

        /// <summary>
        /// Shared buffer: ChooseCamera fills it and CalcCameraRotation later reads its Facing and
        /// Orientation, so ChooseCamera must run first.
        /// </summary>
        private readonly Camera.CameraInfo _cameraInfo = new Camera.CameraInfo();

        public Camera1(Context context, IOnCameraStateListener onCameraStateListener) : base(context, onCameraStateListener)
        {
        }

        public override string GetName()
        {
            return "Camera1";
        }

        public override void OpenCamera(int viewWidth, int viewHeight)
        {
            // Without the camera permission the method returns without reporting anything to the
            // listener.
            if (ContextCompat.CheckSelfPermission(Context, Manifest.Permission.Camera) != Permission.Granted)
            {
                return;
            }

            // A second call while a camera is open is ignored, so the open camera and its settings
            // stay in place.
            if (_camera != null)
            {
                return;
            }

            ChooseCamera();

            if (_cameraId == InvalidCameraId)
            {
                OnCameraStateListener.OnError(ErrorType.BackCameraNotAvailable);
                return;
            }

            try
            {
                _camera = Camera.Open(_cameraId);
            }
            catch (RuntimeException)
            {
                OnCameraStateListener.OnError(ErrorType.InUse);
                return;
            }

            _camera.SetDisplayOrientation(CalcCameraRotation());

            _cameraParameters = _camera.GetParameters();

            // The picture size is chosen first because the preview size is then matched to its
            // aspect ratio.
            var pictureSize = ChooseOptimalImageSize(_cameraParameters.SupportedPictureSizes, viewWidth, viewHeight);
            _cameraParameters.SetPictureSize(pictureSize.Width, pictureSize.Height);

            var previewSize = ChooseOptimalPreviewSize(_cameraParameters.SupportedPreviewSizes, pictureSize);
            _cameraParameters.SetPreviewSize(previewSize.Width, previewSize.Height);

            PreviewWrapper.SetPreviewSize(previewSize.Width, previewSize.Height);

            // Focus and flash only edit _cameraParameters here (ChangeFlash gets false), so a
            // single SetParameters call below applies everything.
            ChangeAutoFocus();
            ChangeFlash(false);

            try
            {
                _camera.SetParameters(_cameraParameters);
                // The preview surface must be attached before StartPreview; any other
                // PreviewWrapper type gets no surface.
                if (PreviewWrapper is TexturePreview texturePreview)
                {
                    _camera.SetPreviewTexture(texturePreview.GetSurfaceTexture());
                }
                else if (PreviewWrapper is SurfacePreview surfacePreview)
                {
                    _camera.SetPreviewDisplay(surfacePreview.GetSurfaceHolder());
                }

                _camera.StartPreview();
            }
            catch (IOException)
            {
                OnCameraStateListener.OnError(ErrorType.Preview);
            }
        }

        public override void ResumeCamera()
        {
            if (_camera != null)
            {
                // If a flash mode is set, it is applied again after the preview restarts. Flash is
                // first set to Off and then back to the old mode, so SetParameters runs twice and
                // the mode really changes.
                var reset = false;
                FlashType oldFlash = FlashType.Off;
                if (Flash != FlashType.Off)
                {
                    reset = true;
                    oldFlash = Flash;
                }
                
                _camera.StartPreview();

                if (reset)
                {
                    Flash = FlashType.Off;
                    ChangeFlash(true);

                    Flash = oldFlash;
                    ChangeFlash(true);
                }
            }
        }

        public override void CloseCamera()
        {
            if (_camera != null)
            {
                // The preview is stopped before Release, and the field is nulled so OpenCamera can
                // open the camera again.
                _camera.StopPreview();
                _camera.Release();
                _camera = null;
            }
        }

        public override void SetFlash(FlashType flash)
        {
            if (_camera == null)
            {
                return;
            }

            Flash = flash;
            ChangeFlash(true);
        }

        public override void TakePicture()
        {
            if (_camera == null)
            {
                return;
            }

            OnCameraStateListener.OnPictureTakenFocusing();

            // With continuous focus the shot is taken at once; with any other mode one autofocus
            // pass runs first, and the picture is taken whether or not it succeeds.
            if (IsAutoFocus())
            {
                _camera.AutoFocus(new AutoFocusCallback((success, camera) =>
                {
                    TakePictureInternal();
                }));
            }
            else
            {
                TakePictureInternal();
            }
        }

        public override void FocusAndTakePictureOnTouch(double x, double y)
        {
            if (_camera == null)
            {
                return;
            }

            OnCameraStateListener.OnPictureTakenFocusing();

            // Camera.Area coordinates run from -1000 to 1000 across the frame, so this rectangle
            // is a centered box a tenth of each dimension wide. The weight of 1000 is the highest
            // allowed.
            var areas = new List<Camera.Area>();
            var area = new Camera.Area(new Rect(-100, -100, 100, 100), 1000);
            areas.Add(area);
            
            // Reads a fresh parameter object from the camera rather than editing
            // _cameraParameters.
            var param = _camera.GetParameters();
            if (param.SupportedFocusModes.Contains(Camera.Parameters.FocusModeAuto))
            {
                param.FocusMode = Camera.Parameters.FocusModeAuto;
            }
            if (param.MaxNumFocusAreas > 0)
            {
                param.FocusAreas = areas;
            }
            _camera.SetParameters(param);
            
            TryAutoFocus();
        }

        public override int GetCameraSensorOrientation()
        {
            return _cameraSensorOrientation;
        }

        #region Private

        /// <summary>
        /// Selects the lowest-indexed back-facing camera; if none is found, it stores
        /// InvalidCameraId.
        /// </summary>
        private void ChooseCamera()
        {
            for (var i = 0; i < Camera.NumberOfCameras; i++)
            {
                Camera.GetCameraInfo(i, _cameraInfo);
                if (_cameraInfo.Facing == CameraFacing.Back)
                {
                    _cameraId = i;
                    return;
                }
            }

            _cameraId = InvalidCameraId;
        }

        private int CalcCameraRotation()
        {
            // Converts the display rotation into degrees and combines it with the sensor mounting
            // angle. For example, a back camera with Orientation 90 on a display at Rotation90
            // gives (90 - 90 + 360) % 360 = 0.
            var rotation = OrientationHandler.GetDisplayRotation();
            var degrees = 0;
            switch (rotation)
            {
                case SurfaceOrientation.Rotation0:
                    degrees = 0;
                    break;
                case SurfaceOrientation.Rotation90:
                    degrees = 90;
                    break;
                case SurfaceOrientation.Rotation180:
                    degrees = 180;
                    break;
                case SurfaceOrientation.Rotation270:
                    degrees = 270;
                    break;
            }

            // A front camera preview is mirrored, so the angles are added and then negated. For
            // example, Orientation 270 with degrees 0 gives (360 - 270) % 360 = 90.
            if (_cameraInfo.Facing == CameraFacing.Front)
            {
                _cameraSensorOrientation = (360 - (_cameraInfo.Orientation + degrees) % 360) % 360;
            }
            else
            {
                _cameraSensorOrientation = (_cameraInfo.Orientation - degrees + 360) % 360;
            }

            return _cameraSensorOrientation;
        }

        private static Camera.Size ChooseOptimalImageSize(IList<Camera.Size> choices, int viewWidth, int viewHeight)
        {
            // Whichever of the two base-class ratios is numerically closer to the view's
            // width/height ratio becomes the target ratio.
            var viewRatio = (float)viewWidth / viewHeight;
            var ratio = System.Math.Abs(Ratio_16_9 - viewRatio) < System.Math.Abs(Ratio_4_3 - viewRatio)
                ? Ratio_16_9
                : Ratio_4_3;
            return ChooseOptimalSize(choices, ratio, MaxImageWidth, MaxImageHeight);
        }

        private static Camera.Size ChooseOptimalPreviewSize(IList<Camera.Size> choices, Camera.Size imageSize)
        {
            var imageRatio = (float)imageSize.Width / imageSize.Height;
            return ChooseOptimalSize(choices, imageRatio, MaxPreviewWidth, MaxPreviewHeight);
        }

        /// <summary>
        /// Sizes are sorted into four groups: target ratio within the maximum bounds, target ratio
        /// over the bounds, other ratio within the bounds, and other ratio over the bounds. The
        /// groups are tried in that order. Within the bounds the largest area wins; over the bounds
        /// the smallest area wins.
        /// </summary>
        private static Camera.Size ChooseOptimalSize(IList<Camera.Size> choices, float ratio, int maxWidth,
            int maxHeight)
        {
            var bigEnough = new List<Camera.Size>();
            var notBigEnough = new List<Camera.Size>();
            var minFiltered = new List<Camera.Size>();
            var wrongRatio = new List<Camera.Size>();
            foreach (var size in choices)
            {
                // The ratio test is an exact float comparison, so a size only counts as matching
                // when its width/height division gives exactly the target value.
                if ((float)size.Width / size.Height == ratio)
                {
                    if (size.Width <= maxWidth && size.Height <= maxHeight)
                    {
                        bigEnough.Add(size);
                    }
                    else
                    {
                        notBigEnough.Add(size);
                    }
                }
                else
                {
                    if (size.Width <= maxWidth && size.Height <= maxHeight)
                    {
                        minFiltered.Add(size);
                    }
                    else
                    {
                        wrongRatio.Add(size);
                    }
                }
            }
            
            if (bigEnough.Count > 0)
            {
                return bigEnough.OrderByDescending(size => size, new CompareSizesByArea()).First();
            }
            if (notBigEnough.Count > 0)
            {
                return notBigEnough.OrderBy(size => size, new CompareSizesByArea()).First();
            }
            if (minFiltered.Count > 0)
            {
                return minFiltered.OrderByDescending(size => size, new CompareSizesByArea()).First();
            }

            // If the choices list is empty, First throws InvalidOperationException.
            return wrongRatio.OrderBy(size => size, new CompareSizesByArea()).First();
        }

        private class CompareSizesByArea : IComparer<Camera.Size>
        {
            public int Compare(Camera.Size lhs, Camera.Size rhs)
            {
                // The products are computed as long so that large dimensions cannot overflow int;
                // Signum turns the difference into -1, 0 or 1.
                return Long.Signum((long)lhs.Width * lhs.Height - (long)rhs.Width * rhs.Height);
            }
        }

        private bool IsAutoFocus()
        {
            if (_camera == null)
            {
                return false;
            }

            var focusMode = _cameraParameters.FocusMode;
            // Any mode whose name contains "continuous" counts as self-focusing. A null mode
            // returns false, so no explicit autofocus pass is run.
            return focusMode != null && !focusMode.Contains("continuous");
        }

        private void ChangeAutoFocus()
        {
            if (_camera != null)
            {
                // Preference order: continuous-picture, then fixed, then infinity, then the first
                // supported mode.
                var modes = _cameraParameters.SupportedFocusModes;
                if (modes.Contains(Camera.Parameters.FocusModeContinuousPicture))
                {
                    _cameraParameters.FocusMode = Camera.Parameters.FocusModeContinuousPicture;
                }
                else if (modes.Contains(Camera.Parameters.FocusModeFixed))
                {
                    _cameraParameters.FocusMode = Camera.Parameters.FocusModeFixed;
                }
                else if (modes.Contains(Camera.Parameters.FocusModeInfinity))
                {
                    _cameraParameters.FocusMode = Camera.Parameters.FocusModeInfinity;
                }
                else
                {
                    _cameraParameters.FocusMode = modes.First();
                }
            }
        }

        private void TryAutoFocus()
        {
            // Each failed callback increments _focusCount and retries. Starting from 0, two
            // failures take the count to 2, and the third callback then takes the picture even if
            // focusing failed.
            _camera.AutoFocus(new AutoFocusCallback((success, camera) =>
            {
                if (success || _focusCount >= 2)
                {
                    TakePictureInternal();
                }
                else
                {
                    _focusCount++;
                    if (_focusCount < 3)
                    {
                        TryAutoFocus();
                    }
                }
            }));
        }

        private void ChangeFlash(bool apply)
        {
            if (_camera != null)
            {
                var modes = _cameraParameters.SupportedFlashModes;
                // A flash mode the camera does not support, or a null supported list, falls back
                // to off and also resets Flash, so callers see the mode that is really in effect.
                var mode = (string) FlashModes.Get((int)Flash);
                if (modes != null && modes.Contains(mode))
                {
                    _cameraParameters.FlashMode = mode;
                }
                else
                {
                    _cameraParameters.FlashMode = Camera.Parameters.FlashModeOff;
                    Flash = FlashType.Off;
                }

                if (apply)
                {
                    _camera.SetParameters(_cameraParameters);
                }
            }
        }

        private void TakePictureInternal()
        {
            OnCameraStateListener.OnPictureTakenStart();
            try
            {
                // Only the JPEG callback, the fourth argument, is supplied. The preview is stopped
                // once the bytes arrive, and decoding happens on the background handler rather
                // than in the camera callback.
                _camera.TakePicture(null, null, null, new PictureCallback((data, camera) =>
                {
                    _camera?.StopPreview();

                    BackgroundHandler.Post(() =>
                    {
                        Bitmap bitmap = null;
                        if (data != null)
                        {
                            // If data is null, no decode happens and the listener receives a null
                            // bitmap.
                            bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                        }

                        OnCameraStateListener.OnPictureTakenDone(bitmap);
                    });
                }));
            }
            catch (RuntimeException)
            {
                OnCameraStateListener.OnPictureTakenError();
            }
        }

        /// <summary>
        /// Java-side adapter that forwards the autofocus result to a C# delegate.
        /// </summary>
        private class AutoFocusCallback : Java.Lang.Object, Camera.IAutoFocusCallback
        {
            private readonly Action<bool, Camera> _callback;

            public AutoFocusCallback(Action<bool, Camera> callback)
            {
                _callback = callback;
            }

            public void OnAutoFocus(bool success, Camera camera)
            {
                _callback(success, camera);
            }
        }

        /// <summary>
        /// Java-side adapter that forwards the captured bytes to a C# delegate.
        /// </summary>
        private class PictureCallback : Java.Lang.Object, Camera.IPictureCallback
        {
            private readonly Action<byte[], Camera> _callback;

            public PictureCallback(Action<byte[], Camera> callback)
            {
                _callback = callback;
            }

            public void OnPictureTaken(byte[] data, Camera camera)
            {
                _callback(data, camera);
            }
        }

        #endregion
    }
}
