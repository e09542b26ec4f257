/*
 * Runs an Android Camera2 back camera to show a live preview and take one JPEG still, which
 * reaches the listener as a Bitmap. OpenCamera picks a camera and the output sizes, then asks for
 * the device to open. OnOpened builds a capture session, and OnCaptureConfigured starts the
 * repeating preview. TakePicture starts a state machine in OnCapture that steps from focus lock
 * through optional exposure precapture to CaptureStillPicture, driven by each capture result. The
 * ImageReader hands the JPEG to OnImageAvailable for decoding. The fields _state, _captureSession
 * and _previewRequestBuilder are shared by all these callbacks, and the one-permit semaphore keeps
 * an open that is in progress from overlapping a close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware.Camera2;
using Android.Hardware.Camera2.Params;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using Java.Lang;
using Java.Nio;
using Java.Util.Concurrent;
using Exception = Java.Lang.Exception;
using Math = System.Math;
using Object = Java.Lang.Object;
using Size = Android.Util.Size;
using String = System.String;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    /// <summary>
    /// Turns Camera2 device, session, capture and image callbacks into the operations of the
    /// CameraWrapper base class, and reports progress and errors through OnCameraStateListener.
    /// </summary>
    public class Camera2 : CameraWrapper
    {
        /// <summary>
        /// Builds the callback adapters once, so the same instances are reused for every open,
        /// session and capture. The session state callback built here is replaced each time
        /// CreateCameraPreviewSession runs.
        /// </summary>
        public Camera2(Context context, IOnCameraStateListener onCameraStateListener) : base(context, onCameraStateListener)
        {
            _stateCallback = new Camera2StateCallback(OnOpened, OnDisconnected, OnError);
            // Progressed (partial) and completed results both go to OnCapture, so the state
            // machine can advance on either kind. Capture failures are not forwarded.
            _captureCallback = new Camera2CaptureCallback(OnCapture, OnCapture, null);
            _captureSessionStateCallback = new Camera2CaptureStateCallback(OnCaptureConfigured, OnCaptureConfigureFailed, OnCaptureClosed);
            _onImageAvailableListener = new Camera2ImageAvailableListener(OnImageAvailable);
        }

        /// <summary>
        /// Has one permit. OpenCamera takes it before asking for the device, and OnOpened,
        /// OnDisconnected or OnError give it back. CloseCamera takes it too, so a close waits until
        /// a pending open has been answered.
        /// </summary>
        private readonly Semaphore _cameraOpenCloseLock = new Semaphore(1);
        /// <summary>
        /// Current step of the capture state machine that OnCapture reads. It starts as Preview,
        /// the enum's first member and default value.
        /// </summary>
        private Camera2State _state;
        private string _cameraId;
        private CameraCaptureSession _captureSession;
        private CameraDevice _cameraDevice;
        private ImageReader _imageReader;
        private CaptureRequest.Builder _previewRequestBuilder;
        /// <summary>
        /// Time in milliseconds when LockFocus started. OnCapture measures its 1000 ms focus
        /// timeout from this value. The field is reassigned each time, never mutated.
        /// </summary>
        private volatile Long _waitingForLock = new Long(0);
        /// <summary>
        /// Time in milliseconds when RunPrecaptureSequence started. The 1000 ms precapture timeout
        /// in OnCapture is measured from it.
        /// </summary>
        private volatile Long _waitingForPreCapture = new Long(0);
        /// <summary>
        /// Set while a still capture is in flight. OnCapture can request a still on several
        /// consecutive results, and this flag turns the repeats into no-ops.
        /// </summary>
        private bool _pictureTakenStart = false;
        /// <summary>
        /// True from OnOpened until a disconnect, error or CloseCamera. The public operations check
        /// it before touching the device.
        /// </summary>
        private bool _cameraOpened = false;
        /// <summary>
        /// Copied from the chosen camera's characteristics; a missing value counts as false. When
        /// false, SetFlash and UpdateFlash do nothing.
        /// </summary>
        private bool _flashSupported;
        /// <summary>
        /// Sensor rotation in degrees, read from the chosen camera's characteristics.
        /// SwappedDimension and GetCameraSensorOrientation use it.
        /// </summary>
        private int _cameraSensorOrientation;
        private readonly CameraDevice.StateCallback _stateCallback;
        private readonly CameraCaptureSession.CaptureCallback _captureCallback;
        private Camera2CaptureStateCallback _captureSessionStateCallback;
        private readonly ImageReader.IOnImageAvailableListener _onImageAvailableListener;

        /// <summary>
        /// Gives back the permit taken in OpenCamera, then builds the preview session.
        /// _cameraDevice must be set before CreateCameraPreviewSession runs, because that method
        /// returns early while it is null.
        /// </summary>
        private void OnOpened(CameraDevice device)
        {
            _cameraOpened = true;
            _cameraOpenCloseLock.Release();
            _cameraDevice = device;
            CreateCameraPreviewSession();
        }

        /// <summary>
        /// Gives back the open permit so a later CloseCamera does not block, then closes and drops
        /// the device.
        /// </summary>
        public void OnDisconnected(CameraDevice device)
        {
            _cameraOpened = false;
            _cameraOpenCloseLock.Release();
            if (_cameraDevice != null)
            {
                _cameraDevice.Close();
                _cameraDevice = null;
            }
        }

        public void OnError(CameraDevice device, [GeneratedEnum] CameraError error)
        {
            _cameraOpened = false;
            _cameraOpenCloseLock.Release();
            if (_cameraDevice != null)
            {
                _cameraDevice.Close();
                _cameraDevice = null;
            }

            // Maps the device error to the listener's error types: CameraInUse becomes InUse,
            // CameraDisabled becomes Disabled, and every other code becomes Unknown.
            switch (error)
            {
                case CameraError.CameraInUse:
                {
                    OnCameraStateListener.OnError(ErrorType.InUse);
                    break;
                }
                case CameraError.CameraDisabled:
                {
                    OnCameraStateListener.OnError(ErrorType.Disabled);
                    break;
                }
                default:
                {
                    OnCameraStateListener.OnError(ErrorType.Unknown);
                    break;
                }
            }
        }

        /// <summary>
        /// Advances the capture state machine on each preview or trigger result. Results in Preview
        /// and PictureTaken are ignored. WaitingLock waits for focus to settle, then either
        /// captures or starts exposure precapture. WaitingPrecapture waits for exposure to enter
        /// precapture. WaitingNonPrecapture waits for it to leave precapture and then captures.
        /// </summary>
        private void OnCapture(CaptureResult result)
        {
            switch (_state)
            {
                case Camera2State.Preview:
                {
                    break;
                }
                case Camera2State.WaitingLock:
                {
                    // A result with no AF state captures at once without moving to PictureTaken.
                    // Later results then call CaptureStillPicture again, and _pictureTakenStart
                    // makes those calls do nothing.
                    if (result.Get(CaptureResult.ControlAfState) is Integer controlAfState)
                    {
                        if (VerifyAfState((ControlAFState)controlAfState.IntValue()))
                        {
                            // Converged exposure means the still can be taken now. Any other AE
                            // state first runs the precapture metering sequence. A missing AE
                            // state captures directly.
                            if (result.Get(CaptureResult.ControlAeState) is Integer ae)
                            {
                                if (ae.IntValue() == (int)ControlAEState.Converged)
                                {
                                    SetState(Camera2State.PictureTaken);
                                    CaptureStillPicture();
                                }
                                else
                                {
                                    RunPrecaptureSequence();
                                }
                            }
                            else
                            {
                                SetState(Camera2State.PictureTaken);
                                CaptureStillPicture();
                            }
                        }
                        else if (JavaSystem.CurrentTimeMillis() - _waitingForLock.LongValue() > 1000)
                        {
                            OnCameraStateListener.OnWaitingLockError();
                        }
                    }
                    else
                    {
                        CaptureStillPicture();
                    }

                    break;
                }
                case Camera2State.WaitingPrecapture:
                {
                    if (result.Get(CaptureResult.ControlAeState) is Integer controlAeState)
                    {
                        // The AE state Precapture or FlashRequired shows the precapture trigger
                        // was accepted. Otherwise, once 1000 ms have passed since
                        // RunPrecaptureSequence, LockFocus restarts the sequence from WaitingLock
                        // with a fresh timestamp.
                        if ((controlAeState.IntValue() == (int)ControlAEState.Precapture) || (controlAeState.IntValue() == (int)ControlAEState.FlashRequired))
                        {
                            SetState(Camera2State.WaitingNonPrecapture);
                        }
                        else if ((JavaSystem.CurrentTimeMillis() - _waitingForPreCapture.LongValue()) > 1000)
                        {
                            LockFocus();
                        }
                    }
                    else
                    {
                        SetState(Camera2State.WaitingNonPrecapture);
                    }

                    break;
                }
                case Camera2State.WaitingNonPrecapture:
                {
                    if (result.Get(CaptureResult.ControlAeState) is Integer controlAeState)
                    {
                        // Any AE state other than Precapture means metering has finished, so the
                        // still is taken.
                        if (controlAeState.IntValue() != (int)ControlAEState.Precapture)
                        {
                            SetState(Camera2State.PictureTaken);
                            CaptureStillPicture();
                        }
                    }
                    else
                    {
                        SetState(Camera2State.PictureTaken);
                        CaptureStillPicture();
                    }

                    break;
                }
                case Camera2State.PictureTaken:
                {
                    break;
                }
                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Treats both locked outcomes and both passive states as settled. Passive scanning counts
        /// as well, so continuous AF that has not locked does not stall the capture. Inactive,
        /// ActiveScan and PassiveUnfocused keep the machine waiting.
        /// </summary>
        private bool VerifyAfState(ControlAFState afState)
        {
            return afState == ControlAFState.FocusedLocked ||
                   afState == ControlAFState.NotFocusedLocked ||
                   afState == ControlAFState.PassiveScan ||
                   afState == ControlAFState.PassiveFocused;
        }

        private void OnImageAvailable(ImageReader reader)
        {
            // The work is posted to BackgroundHandler. If any exception is thrown, the posted task
            // ends without calling OnPictureTakenDone.
            BackgroundHandler.Post(() =>
            {
                byte[] bytes = null;
                try
                {
                    var image = reader.AcquireNextImage();
                    // A JPEG image holds the whole compressed file in its first plane, so only
                    // plane 0 is copied, using as many bytes as the buffer has remaining.
                    var planes = image.GetPlanes();
                    if (planes.Length > 0)
                    {
                        ByteBuffer buffer = planes[0].Buffer;
                        bytes = new byte[buffer.Remaining()];
                        buffer.Get(bytes);
                    }

                    // The image is closed before decoding so its slot in the reader, which holds
                    // at most 2 images, is freed.
                    image.Close();
                    Bitmap bitmap = null;
                    if (bytes != null)
                    {
                        bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                    }

                    // The bitmap is null when the image had no planes or the bytes could not be
                    // decoded, and the listener still gets that null.
                    OnCameraStateListener.OnPictureTakenDone(bitmap);
                }
                catch (System.Exception e)
                {
                    //ignored
                }
            });
        }
        
        public override string GetName()
        {
            return "Camera2";
        }

        /// <summary>
        /// Returns without any report when the camera permission is missing or the device is
        /// already open. SetUpCameraOutputs reports its own errors before this method gives up.
        /// </summary>
        public override void OpenCamera(int viewWidth, int viewHeight)
        {
            if (ContextCompat.CheckSelfPermission(Context, global::Android.Manifest.Permission.Camera) != Permission.Granted)
            {
                return;
            }

            if (_cameraOpened)
            {
                return;
            }

            var manager = (CameraManager)Context.GetSystemService(Context.CameraService);
            if (!SetUpCameraOutputs(manager, viewWidth, viewHeight))
            {
                return;
            }

            try
            {
                // Wait for camera to open - 2.5 seconds is sufficient
                if (!_cameraOpenCloseLock.TryAcquire(2500, TimeUnit.Milliseconds))
                {
                    // Neither catch below handles this exception, so a timeout reaches the caller.
                    // The permit is not held in that case.
                    throw new RuntimeException("Time out waiting to lock camera opening.");
                }

                // On success the permit stays taken until the device's state callback on
                // BackgroundHandler gives it back.
                manager?.OpenCamera(_cameraId, _stateCallback, BackgroundHandler);
            }
            catch (CameraAccessException e)
            {
                // No state callback will come after this failure, so the permit is given back
                // here.
                _cameraOpenCloseLock.Release();
                OnCameraStateListener.OnError(ErrorType.Unknown);
            }
            catch (InterruptedException e)
            {
                throw new RuntimeException("Interrupted while trying to lock camera opening.", e);
            }
        }

        /// <summary>
        /// Rebuilds the preview session only on a device that is still open. Otherwise OpenCamera
        /// has to be called.
        /// </summary>
        public override void ResumeCamera()
        {
            if (_cameraOpened)
            {
                CreateCameraPreviewSession();
            }
        }

        /// <summary>
        /// Blocks until any pending open has been answered. It then tears down in this order:
        /// session, device, then reader. The finally block resets the open and capture flags even
        /// if waiting was interrupted.
        /// </summary>
        public override void CloseCamera()
        {
            try
            {
                _cameraOpenCloseLock.Acquire();
                if (_captureSessionStateCallback != null)
                {
                    // Marks the old session callback as closed, so a late OnConfigured from the
                    // old session cannot install a session on a closed device.
                    _captureSessionStateCallback.Closed = true;
                    _captureSessionStateCallback = null;
                }

                if (_captureSession != null)
                {
                    _captureSession.Close();
                    _captureSession = null;
                }

                if (_cameraDevice != null)
                {
                    _cameraDevice.Close();
                    _cameraDevice = null;
                }

                if (_imageReader != null)
                {
                    _imageReader.Close();
                    _imageReader = null;
                }
            }
            catch (InterruptedException e)
            {
                throw new RuntimeException("Interrupted while trying to lock camera closing.", e);
            }
            finally
            {
                _cameraOpenCloseLock.Release();
                _cameraOpened = false;
                _pictureTakenStart = false;
            }
        }

        /// <summary>
        /// Does nothing until the device is open and has a flash. The new mode is written into the
        /// preview builder and the repeating request is reissued so the change shows up in the
        /// preview. If reissuing fails, the stored Flash value goes back to its old value.
        /// </summary>
        public override void SetFlash(FlashType flash)
        {
            if (!_cameraOpened)
            {
                return;
            }

            if (!_flashSupported)
            {
                return;
            }
            
            var oldFlash = Flash;
            Flash = flash;
            if (_previewRequestBuilder != null)
            {
                UpdateFlash(flash, _previewRequestBuilder);
                if (_captureSession != null)
                {
                    try
                    {
                        _captureSession.SetRepeatingRequest(_previewRequestBuilder.Build(), _captureCallback, BackgroundHandler);
                    }
                    catch (CameraAccessException e)
                    {
                        Flash = oldFlash;
                    }
                    catch (IllegalStateException)
                    {
                        Flash = oldFlash;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the capture sequence only when a session exists. The remaining steps run in
        /// OnCapture as results arrive.
        /// </summary>
        public override void TakePicture()
        {
            if (!_cameraOpened)
            {
                return;
            }

            if (_captureSession == null)
            {
                return;
            }

            LockFocus();
        }

        /// <summary>
        /// The touch coordinates are not used; this behaves exactly like TakePicture.
        /// </summary>
        public override void FocusAndTakePictureOnTouch(double x, double y)
        {
            TakePicture();
        }

        /// <summary>
        /// Adds the display offset to the sensor angle without wrapping at 360. For example, a
        /// sensor at 270 with an offset of 90 returns 360.
        /// </summary>
        public override int GetCameraSensorOrientation()
        {
            return _cameraSensorOrientation + OrientationHandler.GetOrientationAngleOffset();
        }

        /// <summary>
        /// Resets the state machine to Preview, waits briefly for the preview surface, then asks
        /// for a session that outputs to both the preview surface and the JPEG reader.
        /// </summary>
        private void CreateCameraPreviewSession()
        {
            SetState(Camera2State.Preview);

            var startTime = JavaSystem.CurrentTimeMillis();
            // Polls every 10 ms on the calling thread, for at most about 500 ms, until the preview
            // is initialized. It stops early if the camera closes. After the time limit it
            // continues anyway.
            for (var time = startTime; _cameraOpened && !PreviewWrapper.IsInitialized() && time - startTime <= 500; time = JavaSystem.CurrentTimeMillis())
            {
                try
                {
                    Thread.Sleep(10);
                }
                catch (InterruptedException ignored)
                {
                }
            }
            
            // The device may have been closed or disconnected during the wait.
            if (!_cameraOpened || _cameraDevice == null)
            {
                return;
            }

            try
            {
                Surface previewSurface = PreviewWrapper.GetSurface();
                // A new preview builder replaces the old one, so trigger and flash settings from a
                // previous session are dropped.
                _previewRequestBuilder = _cameraDevice.CreateCaptureRequest(CameraTemplate.Preview);
                _previewRequestBuilder.AddTarget(previewSurface);
                // Each session gets its own state callback, so setting Closed on an older callback
                // affects only that session. Passing null as the handler runs session callbacks on
                // the calling thread's looper.
                _captureSessionStateCallback = new Camera2CaptureStateCallback(OnCaptureConfigured, OnCaptureConfigureFailed, OnCaptureClosed);

                //Create a capture session (using the app's target surface list)
                _cameraDevice.CreateCaptureSession(
                    new List<Surface>
                    {
                        previewSurface,
                        _imageReader.Surface
                    },
                    _captureSessionStateCallback,
                    null
                );
            }
            catch (System.Exception ex)
            {
                //ignored
            }
        }

        /// <summary>
        /// Ignores a configured session that arrives after the device is gone. Otherwise it stores
        /// the session, cancels any AF trigger, selects continuous-picture AF and the current flash
        /// mode, and starts the repeating preview. Results from that preview feed OnCapture.
        /// </summary>
        private void OnCaptureConfigured(CameraCaptureSession cameraCaptureSession)
        {
            if (_cameraDevice == null)
            {
                return;
            }

            _captureSession = cameraCaptureSession;
            try
            {
                _previewRequestBuilder.Set(CaptureRequest.ControlAfTrigger, new Integer((int) ControlAFTrigger.Cancel));
                _previewRequestBuilder.Set(CaptureRequest.ControlAfMode, new Integer((int) ControlAFMode.ContinuousPicture));
                UpdateFlash(Flash, _previewRequestBuilder);
                //Display the preview
                _captureSession.SetRepeatingRequest(_previewRequestBuilder.Build(), _captureCallback, BackgroundHandler);
            }
            catch (System.Exception e)
            {
                //ignored
            }
        }

        private void OnCaptureConfigureFailed(CameraCaptureSession cameraCaptureSession)
        {
            // A session that cannot be configured is reported as a preview error.
            OnCameraStateListener.OnError(ErrorType.Preview);
        }

        private void OnCaptureClosed(CameraCaptureSession session)
        {
            // Clears the field only when the closed session is the current one, so a late close of
            // an older session does not drop its replacement.
            if (_captureSession != null && _captureSession.Equals(session))
            {
                _captureSession = null;
            }
        }

        /// <summary>
        /// Picks the first camera that is not front-facing, meets the minimum hardware level, and
        /// has a stream configuration map and a sensor orientation. It then sizes the JPEG reader
        /// and the preview for that camera and returns true. Every failure path reports an error to
        /// the listener and returns false.
        /// </summary>
        private bool SetUpCameraOutputs(CameraManager manager, int viewWidth, int viewHeight)
        {
            // Devices on this exact manufacturer and model match skip Camera2 entirely.
            if (IsCamera2Ignored())
            {
                Camera2NotSupported();
                return false;
            }

            try
            {
                var backCameraAvailable = false;
                foreach (var cameraId in manager.GetCameraIdList())
                {
                    var characteristics = manager.GetCameraCharacteristics(cameraId);
                    // A camera with no lens-facing entry counts as not front-facing.
                    // backCameraAvailable is set even for cameras later rejected as incompatible,
                    // so the error at the end can tell "no back camera" apart from "back camera
                    // not usable".
                    if (!IsFrontCamera(characteristics))
                    {
                        backCameraAvailable = true;
                    }

                    if (IsFrontCamera(characteristics))
                    {
                        continue;
                    }

                    if (!IsCompatibleCamera(characteristics))
                    {
                        continue;
                    }

                    if (characteristics.Get(CameraCharacteristics.ScalerStreamConfigurationMap) is StreamConfigurationMap map)
                    {
                        if (characteristics.Get(CameraCharacteristics.SensorOrientation) is Integer sensorOrientation)
                        {
                            _cameraSensorOrientation = sensorOrientation.IntValue();

                            int rotatedPreviewWidth, rotatedPreviewHeight;
                            // When the sensor is rotated 90 degrees from the display, the view's
                            // width and height are swapped so the ratio compares in sensor
                            // orientation.
                            if (SwappedDimension())
                            {
                                rotatedPreviewWidth = viewHeight;
                                rotatedPreviewHeight = viewWidth;
                            }
                            else
                            {
                                rotatedPreviewWidth = viewWidth;
                                rotatedPreviewHeight = viewHeight;
                            }

                            // The JPEG size uses whichever standard ratio is nearest the view's
                            // ratio, capped by MaxImageWidth and MaxImageHeight.
                            var largest = ChooseOptimalImageSize(map.GetOutputSizes((int) ImageFormatType.Jpeg), rotatedPreviewWidth, rotatedPreviewHeight);
                            // The reader holds at most 2 images, and its callbacks run on
                            // BackgroundHandler.
                            _imageReader = ImageReader.NewInstance(largest.Width, largest.Height, ImageFormatType.Jpeg, /*maxImages*/2);
                            _imageReader.SetOnImageAvailableListener(_onImageAvailableListener, BackgroundHandler);
                            // The preview size follows the chosen JPEG size's exact aspect ratio,
                            // so the preview shows the same framing as the still.
                            var previewSize = ChooseOptimalPreviewSize(map.GetOutputSizes(Class.FromType(typeof(SurfaceTexture))), largest);
                            PreviewWrapper.SetPreviewSize(previewSize.Width, previewSize.Height);
                            
                            var flashAvailable = characteristics.Get(CameraCharacteristics.FlashInfoAvailable) as Java.Lang.Boolean;
                            _flashSupported = flashAvailable?.BooleanValue() ?? false;

                            _cameraId = cameraId;
                            return true;
                        }
                    }
                }

                // If back cameras exist but none qualified, or an exception was swallowed,
                // execution falls through to the Camera2-not-supported error instead.
                if (!backCameraAvailable)
                {
                    OnCameraStateListener.OnError(ErrorType.BackCameraNotAvailable);
                    return false;
                }
            }
            catch (System.Exception e)
            {
                // ignored
            }

            Camera2NotSupported();
            return false;
        }

        private void Camera2NotSupported()
        {
            OnCameraStateListener.OnError(ErrorType.Api2NotSupported);
        }

        /// <summary>
        /// Decides whether the view dimensions must be swapped. With offset 0, a sensor at 90 or
        /// 270 swaps. With offset 90, a sensor at 0 or 180 swaps. Any other offset never swaps.
        /// </summary>
        private bool SwappedDimension()
        {
            if (OrientationHandler.GetOrientationAngleOffset() == 0)
            {
                return _cameraSensorOrientation == 90 || _cameraSensorOrientation == 270;
            }

            return OrientationHandler.GetOrientationAngleOffset() == 90 && (_cameraSensorOrientation == 0 || _cameraSensorOrientation == 180);
        }

        /// <summary>
        /// Compares the view's width-to-height ratio with Ratio_16_9 and Ratio_4_3 and keeps the
        /// nearer one. A tie chooses Ratio_4_3.
        /// </summary>
        private static Size ChooseOptimalImageSize(Size[] choices, int viewWidth, int viewHeight)
        {
            var ratio = (float) viewWidth / (float) viewHeight;
            var selectedRatio = Math.Abs(Ratio_16_9 - ratio) < Math.Abs(Ratio_4_3 - ratio) ? Ratio_16_9 : Ratio_4_3;

            return ChooseOptimalSize(choices, selectedRatio, MaxImageWidth, MaxImageHeight);
        }

        private static Size ChooseOptimalPreviewSize(Size[] choices, Size imageSize)
        {
            var ratio = (float) imageSize.Width / (float) imageSize.Height;
            return ChooseOptimalSize(choices, ratio, MaxPreviewWidth, MaxPreviewHeight);
        }

        /// <summary>
        /// Sorts sizes into four buckets by exact ratio match and by fitting within maxWidth and
        /// maxHeight. Despite their names, the "big enough" lists hold the sizes that fit. The
        /// choice order is: the largest matching size that fits; the smallest matching size that
        /// exceeds the cap; the largest fitting size of any ratio; the smallest of the rest.
        /// </summary>
        private static Size ChooseOptimalSize(Size[] choices, float ratio, int maxWidth, int maxHeight)
        {
            var bigEnough = new List<Size>();
            var notBigEnough = new List<Size>();
            var aspectRatioBigEnough = new List<Size>();
            var aspectRatioNotBigEnough = new List<Size>();
            foreach (var size in choices)
            {
                // Uses exact float equality. 1920x1080 and 1280x720 both give the same correctly
                // rounded 16/9 value and match. A size only approximately in ratio falls into the
                // other buckets.
                if ((float) size.Width / size.Height == ratio)
                {
                    if (size.Width <= maxWidth && size.Height <= maxHeight)
                    {
                        bigEnough.Add(size);
                    }
                    else
                    {
                        notBigEnough.Add(size);
                    }

                    continue;
                }

                if (size.Width <= maxWidth && size.Height <= maxHeight)
                {
                    aspectRatioBigEnough.Add(size);
                }
                else
                {
                    aspectRatioNotBigEnough.Add(size);
                }
            }

            if (bigEnough.Count > 0)
            {
                return bigEnough.OrderByDescending(size => size, new CompareSizesByArea()).First();
            }

            if (notBigEnough.Count > 0)
            {
                // Pick the smallest of those big enough. If there is no big enough size with matching aspect ratio.
                return notBigEnough.OrderBy(size => size, new CompareSizesByArea()).First();
            }

            if (aspectRatioBigEnough.Count > 0)
            {
                // Choose the one with biggest size just to get something. If there is no big enough size.
                return aspectRatioBigEnough.OrderByDescending(size => size, new CompareSizesByArea()).First();
            }

            // Pick the smallest of those with not so matching aspect ratio.
            return aspectRatioNotBigEnough.OrderBy(size => size, new CompareSizesByArea()).First();
        }

        private void SetState(Camera2State state)
        {
            _state = state;
        }

        /// <summary>
        /// Starts AE precapture metering with a single request that carries the precapture trigger.
        /// The state is set to WaitingPrecapture before the request is sent, so its results are
        /// read in that state. The start time feeds the 1000 ms precapture timeout in OnCapture.
        /// </summary>
        private void RunPrecaptureSequence()
        {
            if (_captureSession == null)
            {
                OnCameraStateListener.OnPictureTakenError();
                return;
            }
        
            _waitingForPreCapture  = new Long(JavaSystem.CurrentTimeMillis());
            try
            {
                _previewRequestBuilder.Set(CaptureRequest.ControlAePrecaptureTrigger, new Integer((int)ControlAEPrecaptureTrigger.Start));
                SetState(Camera2State.WaitingPrecapture);
                _captureSession.Capture(_previewRequestBuilder.Build(), _captureCallback, BackgroundHandler);
            }
            catch (CameraAccessException e)
            {
                OnCameraStateListener.OnPictureTakenError();
            }
        }

        /// <summary>
        /// Orders sizes by pixel area, returning only the sign. For example, 4000x3000 = 12,000,000
        /// against 1920x1080 = 2,073,600 gives 1.
        /// </summary>
        private class CompareSizesByArea : IComparer<Size>
        {
            public int Compare(Size lhs, Size rhs)
            {
                // We cast here to ensure the multiplications won't overflow
                return Long.Signum
                    ((long)lhs.Width * lhs.Height -
                     (long)rhs.Width * rhs.Height);
            }
        }

        /// <summary>
        /// Sends a single still request to the JPEG reader's surface. It returns at once while a
        /// capture is in flight, and reports an error when there is no session.
        /// </summary>
        private void CaptureStillPicture()
        {
            if (_pictureTakenStart)
            {
                return;
            }

            if (_captureSession == null)
            {
                OnCameraStateListener.OnPictureTakenError();
                return;
            }

            _pictureTakenStart = true;
            OnCameraStateListener.OnPictureTakenStart();

            try
            {
                //Capture still picture
                var captureRequestBuilder = _cameraDevice.CreateCaptureRequest(CameraTemplate.StillCapture);
                captureRequestBuilder.AddTarget(_imageReader.Surface);
                captureRequestBuilder.Set(CaptureRequest.ControlAfMode, new Integer((int) ControlAFMode.ContinuousPicture));
                UpdateFlash(Flash, captureRequestBuilder);
                // Partial results are ignored. Completion or failure clears the in-flight flag so
                // a later TakePicture can capture again.
                var captureCallback = new Camera2CaptureCallback((captureResult) => {}, captureResult =>
                {
                    _pictureTakenStart = false;
                }, captureFailure =>
                {
                    _pictureTakenStart = false;
                });
                // Stops the repeating preview before the still. Nothing here restarts it; the
                // state stays PictureTaken until CreateCameraPreviewSession resets it to Preview.
                _captureSession.StopRepeating();
                _captureSession.Capture(captureRequestBuilder.Build(), captureCallback, null);
            }
            catch (CameraAccessException e)
            {
                _pictureTakenStart = false;
                OnCameraStateListener.OnPictureTakenError();
            }
        }

        /// <summary>
        /// Tells the listener focusing has begun and records the start time for the 1000 ms focus
        /// timeout. It then sends a single request carrying the AF start trigger. The state is set
        /// to WaitingLock before the request, so its results, and later preview results, are read
        /// in that state. Any exception, such as a missing session or builder, is reported as a
        /// picture error.
        /// </summary>
        private void LockFocus()
        {
            OnCameraStateListener.OnPictureTakenFocusing();
            _waitingForLock = new Long(JavaSystem.CurrentTimeMillis());
            try
            {
                //Lock the focus first
                SetState(Camera2State.WaitingLock);
                _previewRequestBuilder.Set(CaptureRequest.ControlAfTrigger, new Integer((int) ControlAFTrigger.Start));
                _captureSession.Capture(_previewRequestBuilder.Build(), _captureCallback, BackgroundHandler);
            }
            catch (System.Exception ignored)
            {
                OnCameraStateListener.OnPictureTakenError();
            }
        }

        /// <summary>
        /// Writes AE and flash modes for the chosen FlashType. The flash fires through
        /// auto-exposure for On, Auto and RedEye, so FlashMode stays Off for them. Only Torch
        /// drives the flash directly, with AE on. Off keeps AE on with no flash. Without flash
        /// hardware, and for any other FlashType value, the builder is left as it is.
        /// </summary>
        public void UpdateFlash(FlashType flash, CaptureRequest.Builder requestBuilder)
        {
            if (!_flashSupported)
            {
                return;
            }

            if (flash == FlashType.Off)
            {
                requestBuilder.Set(CaptureRequest.ControlAeMode, new Integer((int) ControlAEMode.On));
                requestBuilder.Set(CaptureRequest.FlashMode, new Integer((int) global::Android.Hardware.Camera2.FlashMode.Off));
                return;
            }

            if (flash == FlashType.On)
            {
                requestBuilder.Set(CaptureRequest.ControlAeMode, new Integer((int) ControlAEMode.OnAlwaysFlash));
                requestBuilder.Set(CaptureRequest.FlashMode, new Integer((int) global::Android.Hardware.Camera2.FlashMode.Off));
                return;
            }

            if (flash == FlashType.Torch)
            {
                requestBuilder.Set(CaptureRequest.ControlAeMode, new Integer((int) ControlAEMode.On));
                requestBuilder.Set(CaptureRequest.FlashMode, new Integer((int) global::Android.Hardware.Camera2.FlashMode.Torch));
                return;
            }

            if (flash == FlashType.Auto)
            {
                requestBuilder.Set(CaptureRequest.ControlAeMode, new Integer((int) ControlAEMode.OnAutoFlash));
                requestBuilder.Set(CaptureRequest.FlashMode, new Integer((int) global::Android.Hardware.Camera2.FlashMode.Off));
                return;
            }

            if (flash == FlashType.RedEye)
            {
                requestBuilder.Set(CaptureRequest.ControlAeMode, new Integer((int) ControlAEMode.OnAutoFlashRedeye));
                requestBuilder.Set(CaptureRequest.FlashMode, new Integer((int) global::Android.Hardware.Camera2.FlashMode.Off));
            }
        }

        /// <summary>
        /// Steps of the capture sequence, in the order OnCapture normally moves through them.
        /// Preview is also the default value.
        /// </summary>
        public enum Camera2State
        {
            Preview,
            WaitingLock,
            WaitingPrecapture,
            WaitingNonPrecapture,
            PictureTaken
        }

        /// <summary>
        /// A missing lens-facing entry counts as not front-facing, so such a camera can be chosen
        /// as the back camera.
        /// </summary>
        private bool IsFrontCamera(CameraCharacteristics characteristics)
        {
            if (characteristics.Get(CameraCharacteristics.LensFacing) is Integer lensFacing)
            {
                return lensFacing.IntValue() == (int) LensFacing.Front;
            }

            return false;
        }

        private bool IsCompatibleCamera(CameraCharacteristics characteristics)
        {
            // A camera that does not report its hardware level is treated as incompatible.
            if (characteristics.Get(CameraCharacteristics.InfoSupportedHardwareLevel) is Integer level)
            {
                return GetConvertedHardwareLevel(level.IntValue()) >= GetMinimumConvertedHardwareLevel();
            }

            return false;
        }

        /// <summary>
        /// Remaps hardware levels onto an ordered scale, because the raw constants do not rise with
        /// capability: Legacy has a higher raw value than Limited and Full. Legacy maps to 0,
        /// Limited to 1, Full to 2, and anything else, such as Level3 or External, maps to 3.
        /// </summary>
        private static int GetConvertedHardwareLevel(int original)
        {
            switch (original)
            {
                case (int) InfoSupportedHardwareLevel.Legacy:
                    return 0;
                case (int) InfoSupportedHardwareLevel.Limited:
                    return 1;
                case (int) InfoSupportedHardwareLevel.Full:
                    return 2;
                default:
                    return 3;
            }
        }

        /// <summary>
        /// Devices whose upper-cased manufacturer string equals the one tested here need at least
        /// Limited (1). All other devices accept Legacy (0) and up.
        /// </summary>
        private static int GetMinimumConvertedHardwareLevel()
        {
            if (!Build.Manufacturer.ToUpper().Equals("SAMSUNG"))
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Upper-cases both build strings and needs an exact match of both manufacturer and model.
        /// </summary>
        public static bool IsCamera2Ignored()
        {
            return Build.Manufacturer.ToUpper().Equals("SAMSUNG") && Build.Model.ToUpper().Equals("SM-G900F");
        }

        /// <summary>
        /// Forwards device open, disconnect and error events to the delegates. The delegates are
        /// invoked without a null check, so all three must be supplied.
        /// </summary>
        private class Camera2StateCallback : CameraDevice.StateCallback
        {
            private readonly Action<CameraDevice> _openedCallback;
            private readonly Action<CameraDevice> _disconnectedCallback;
            private readonly Action<CameraDevice, CameraError> _errorCallback;

            public Camera2StateCallback(Action<CameraDevice> openedCallback, Action<CameraDevice> disconnectedCallback, Action<CameraDevice, CameraError> errorCallback)
            {
                _openedCallback = openedCallback;
                _disconnectedCallback = disconnectedCallback;
                _errorCallback = errorCallback;
            }

            public override void OnDisconnected(CameraDevice cameraDevice)
            {
                _disconnectedCallback(cameraDevice);
            }

            public override void OnError(CameraDevice cameraDevice, [GeneratedEnum] CameraError error)
            {
                _errorCallback(cameraDevice, error);
            }

            public override void OnOpened(CameraDevice cameraDevice)
            {
                _openedCallback(cameraDevice);
            }
        }

        /// <summary>
        /// Forwards capture progress, completion and failure to optional delegates. Any of them may
        /// be null, and that event is then dropped.
        /// </summary>
        private class Camera2CaptureCallback : CameraCaptureSession.CaptureCallback
        {
            private readonly Action<CaptureResult> _captureProgressCallback;
            private readonly Action<CaptureResult> _captureCompletedCallback;
            private readonly Action<CaptureFailure> _captureFailedCallback;

            public Camera2CaptureCallback(Action<CaptureResult> captureProgressCallback, Action<CaptureResult> captureCompletedCallback, Action<CaptureFailure> captureFailedCallback)
            {
                _captureProgressCallback = captureProgressCallback;
                _captureCompletedCallback = captureCompletedCallback;
                _captureFailedCallback = captureFailedCallback;
            }

            public override void OnCaptureProgressed(CameraCaptureSession session, CaptureRequest request, CaptureResult partialResult)
            {
                _captureProgressCallback?.Invoke(partialResult);
            }

            public override void OnCaptureCompleted(CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result)
            {
                _captureCompletedCallback?.Invoke(result);
            }

            public override void OnCaptureFailed(CameraCaptureSession session, CaptureRequest request, CaptureFailure failure)
            {
                _captureFailedCallback?.Invoke(failure);
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object, which a managed class needs in order to be passed to Java
        /// as an implementation of a Java listener interface.
        /// </summary>
        private class Camera2ImageAvailableListener : Object, ImageReader.IOnImageAvailableListener
        {
            private readonly Action<ImageReader> _imageAvailableCallback;

            public Camera2ImageAvailableListener(Action<ImageReader> imageAvailableCallback)
            {
                _imageAvailableCallback = imageAvailableCallback;
            }

            public void OnImageAvailable(ImageReader reader)
            {
                _imageAvailableCallback(reader);
            }
        }

        /// <summary>
        /// Forwards session events. Once Closed is set, only OnConfigured is suppressed;
        /// configure-failed and closed events still reach their delegates.
        /// </summary>
        private class Camera2CaptureStateCallback : CameraCaptureSession.StateCallback
        {
            public bool Closed { get; set; }
            
            private readonly Action<CameraCaptureSession> _configuredCallback;
            private readonly Action<CameraCaptureSession> _configureFailedCallback;
            private readonly Action<CameraCaptureSession> _closedCallback;

            public Camera2CaptureStateCallback(Action<CameraCaptureSession> configuredCallback, Action<CameraCaptureSession> configureFailedCallback, Action<CameraCaptureSession> closedCallback)
            {
                _configuredCallback = configuredCallback;
                _configureFailedCallback = configureFailedCallback;
                _closedCallback = closedCallback;
            }

            public override void OnConfigured(CameraCaptureSession session)
            {
                if (Closed)
                {
                    return;
                }

                _configuredCallback(session);
            }

            public override void OnConfigureFailed(CameraCaptureSession session)
            {
                _configureFailedCallback(session);
            }

            public override void OnClosed(CameraCaptureSession session)
            {
                _closedCallback(session);
            }
        }
    }
}
