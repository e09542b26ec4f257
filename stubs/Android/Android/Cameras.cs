// Stand-in for the Android host API: the camera APIs (android.hardware.Camera and android.hardware.camera2), texture
// views and surface textures, the orientation event listener, image readers and java.nio buffers, as a plain surface:
// the old camera API has no cameras (Camera.NumberOfCameras is 0); camera2 lists one back camera ("0") whose still
// capture into an image reader is the file the host picked (OtherApps, used up), or an image without planes when none
// is. It gives no focus or exposure states, and a texture view's surface is there once the view has a size.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Hardware
{
    public enum CameraFacing
    {
        Back = 0,
        Front = 1,
    }

    [Register("android/hardware/Camera", DoNotGenerateAcw = true)]
    public sealed class Camera : Java.Lang.Object
    {
        Camera()
        {
        }

        /// <summary>
        /// Fixed at zero on every host, so Open and GetCameraInfo throw for any id, where Android
        /// counts the device's cameras.
        /// </summary>
        public static int NumberOfCameras => 0;

        public static Camera Open(int cameraId)
        {
            throw new Java.Lang.RuntimeException("Fail to connect to camera service: no camera " + cameraId);
        }

        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
        {
            throw new Java.Lang.RuntimeException("Unknown camera ID " + cameraId);
        }

        public void SetDisplayOrientation(int degrees) { }
        public Parameters GetParameters() => new Parameters();
        public void SetParameters(Parameters parameters) { }
        public void SetPreviewTexture(SurfaceTexture surfaceTexture) { }
        public void SetPreviewDisplay(ISurfaceHolder holder) { }
        public void StartPreview() { }
        public void StopPreview() { }
        public void Release() { }
        public void AutoFocus(IAutoFocusCallback cb) { }
        public void CancelAutoFocus() { }
        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback postview, IPictureCallback jpeg) { }

        public interface IAutoFocusCallback : IJavaObject
        {
            void OnAutoFocus(bool success, Camera camera);
        }

        public interface IPictureCallback : IJavaObject
        {
            void OnPictureTaken(byte[] data, Camera camera);
        }

        public interface IShutterCallback : IJavaObject
        {
            void OnShutter();
        }

        public class CameraInfo : Java.Lang.Object
        {
            public CameraFacing Facing { get; set; }

            public int Orientation { get; set; }
        }

        public class Size : Java.Lang.Object
        {
            public Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class Area : Java.Lang.Object
        {
            public Area(Rect rect, int weight)
            {
                Rect = rect;
                Weight = weight;
            }

            public Rect Rect { get; set; }

            public int Weight { get; set; }
        }

        public class Parameters : Java.Lang.Object
        {
            public const string FlashModeOff = "off";
            public const string FlashModeOn = "on";
            public const string FlashModeTorch = "torch";
            public const string FlashModeAuto = "auto";
            public const string FlashModeRedEye = "red-eye";
            public const string FocusModeAuto = "auto";
            public const string FocusModeContinuousPicture = "continuous-picture";
            public const string FocusModeFixed = "fixed";
            public const string FocusModeInfinity = "infinity";

            /// <summary>
            /// These lists start empty and nothing in this stub fills them, and SetPictureSize and
            /// SetPreviewSize drop their arguments, where Android reports and keeps the camera's
            /// own settings.
            /// </summary>
            public IList<Size> SupportedPictureSizes { get; } = new List<Size>();
            public IList<Size> SupportedPreviewSizes { get; } = new List<Size>();
            public IList<string> SupportedFocusModes { get; } = new List<string>();
            public IList<string> SupportedFlashModes { get; } = new List<string>();
            public string FocusMode { get; set; }
            public string FlashMode { get; set; }
            public IList<Area> FocusAreas { get; set; }
            public int MaxNumFocusAreas { get; set; }
            public void SetPictureSize(int width, int height) { }
            public void SetPreviewSize(int width, int height) { }
        }
    }
}

namespace Android.Hardware.Camera2
{
    public enum CameraError { CameraInUse = 1, MaxCamerasInUse = 2, CameraDisabled = 3, CameraDevice = 4, CameraService = 5 }
    public enum CameraTemplate { Preview = 1, StillCapture = 2, Record = 3 }
    public enum ControlAFState { Inactive = 0, PassiveScan = 1, PassiveFocused = 2, ActiveScan = 3, FocusedLocked = 4, NotFocusedLocked = 5, PassiveUnfocused = 6 }
    public enum ControlAEState { Inactive = 0, Searching = 1, Converged = 2, Locked = 3, FlashRequired = 4, Precapture = 5 }
    public enum ControlAFTrigger { Idle = 0, Start = 1, Cancel = 2 }
    public enum ControlAFMode { Off = 0, Auto = 1, Macro = 2, ContinuousVideo = 3, ContinuousPicture = 4, Edof = 5 }
    public enum ControlAEMode { Off = 0, On = 1, OnAutoFlash = 2, OnAlwaysFlash = 3, OnAutoFlashRedeye = 4 }
    public enum ControlAEPrecaptureTrigger { Idle = 0, Start = 1, Cancel = 2 }
    public enum FlashMode { Off = 0, Single = 1, Torch = 2 }
    public enum LensFacing { Front = 0, Back = 1, External = 2 }
    public enum InfoSupportedHardwareLevel { Limited = 0, Full = 1, Legacy = 2, Level3 = 3, External = 4 }

    [Register("android/hardware/camera2/CameraAccessException", DoNotGenerateAcw = true)]
    public class CameraAccessException : Android.Util.AndroidException
    {
        public CameraAccessException(string message)
            : base(message)
        {
        }
    }

    // The host's camera manager: one back camera, "0".
    [Register("android/hardware/camera2/CameraManager", DoNotGenerateAcw = true)]
    public sealed class CameraManager : Java.Lang.Object
    {
        internal CameraManager()
        {
        }

        public string[] GetCameraIdList() => new[] { "0" };

        public CameraCharacteristics GetCameraCharacteristics(string cameraId)
        {
            if (cameraId != "0")
            {
                throw new Java.Lang.IllegalArgumentException("getCameraCharacteristics:" + cameraId + ": unknown camera");
            }
            return new CameraCharacteristics();
        }

        public void OpenCamera(string cameraId, CameraDevice.StateCallback callback, Handler handler)
        {
            GetCameraCharacteristics(cameraId);
            // No CAMERA permission is checked, where Android throws SecurityException without it,
            // and a null handler posts OnOpened to the main looper rather than to the calling
            // thread's looper as Android does.
            var device = new HostCameraDevice();
            (handler ?? new Handler(Looper.MainLooper)).Post(() => callback.OnOpened(device));
        }
    }

    sealed class HostCameraDevice : CameraDevice
    {
        public override void Close() { }

        /// <summary>
        /// The template is ignored: each builder starts empty, where Android fills it with the
        /// template's defaults.
        /// </summary>
        public override CaptureRequest.Builder CreateCaptureRequest(CameraTemplate templateType) => new CaptureRequest.Builder();

        public override void CreateCaptureSession(IList<Surface> outputs, CameraCaptureSession.StateCallback callback, Handler handler)
        {
            // OnConfigured runs at once on the calling thread, ignoring the handler and the
            // outputs, where Android reports configuration later on the handler's thread.
            callback.OnConfigured(new HostCaptureSession());
        }
    }

    // A session: a request into an image reader's surface captures the picked file into that reader; each request
    // completes with a result that has no values.
    sealed class HostCaptureSession : CameraCaptureSession
    {
        public override void Close() { }

        /// <summary>
        /// Captures nothing, calls no callback and always gives 0, where Android keeps capturing
        /// and returns a new sequence id.
        /// </summary>
        public override int SetRepeatingRequest(CaptureRequest request, CaptureCallback listener, Handler handler) => 0;

        public override void StopRepeating() { }

        public override int Capture(CaptureRequest request, CaptureCallback listener, Handler handler)
        {
            // Each reader target gets the next picked file's bytes whatever its format, where
            // Android fills targets with sensor frames.
            foreach (var reader in request.Targets.Select(target => target.Reader).Where(reader => reader != null))
            {
                var picked = Android.App.OtherApps.TakePicked();
                reader.Deliver(picked == null ? null : System.IO.File.ReadAllBytes(picked));
            }
            Action completed = () => listener?.OnCaptureCompleted(this, request, new TotalCaptureResult());
            if (handler == null)
            {
                // With no handler the callback runs before Capture returns, where Android posts it
                // to the calling thread's looper.
                completed();
            }
            else
            {
                handler.Post(completed);
            }
            // Always 0, where Android gives each capture a new sequence id.
            return 0;
        }
    }

    public sealed class CameraCharacteristics : Java.Lang.Object
    {
        readonly Dictionary<string, Java.Lang.Object> _values = new Dictionary<string, Java.Lang.Object>();

        internal CameraCharacteristics()
        {
            // Fixed answers: back-facing, FULL level, sensor orientation 0; FlashInfoAvailable is
            // never set, so Get gives null for it where Android gives a Boolean.
            _values[LensFacing.Name] = new Java.Lang.Integer((int)Camera2.LensFacing.Back);
            _values[InfoSupportedHardwareLevel.Name] = new Java.Lang.Integer((int)Camera2.InfoSupportedHardwareLevel.Full);
            _values[SensorOrientation.Name] = new Java.Lang.Integer(0);
            _values[ScalerStreamConfigurationMap.Name] = new Params.StreamConfigurationMap();
        }

        public static Key ScalerStreamConfigurationMap { get; } = new Key("android.scaler.streamConfigurationMap");
        public static Key SensorOrientation { get; } = new Key("android.sensor.orientation");
        public static Key FlashInfoAvailable { get; } = new Key("android.flash.info.available");
        public static Key LensFacing { get; } = new Key("android.lens.facing");
        public static Key InfoSupportedHardwareLevel { get; } = new Key("android.info.supportedHardwareLevel");

        public Java.Lang.Object Get(Key key) => _values.TryGetValue(key.Name, out var value) ? value : null;

        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }

    public abstract class CameraDevice : Java.Lang.Object
    {
        public abstract void Close();

        public abstract CaptureRequest.Builder CreateCaptureRequest(CameraTemplate templateType);

        public abstract void CreateCaptureSession(IList<Surface> outputs, CameraCaptureSession.StateCallback callback, Handler handler);

        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnOpened(CameraDevice camera);

            public abstract void OnDisconnected(CameraDevice camera);

            public abstract void OnError(CameraDevice camera, [GeneratedEnum] CameraError error);
        }
    }

    public abstract class CameraCaptureSession : Java.Lang.Object
    {
        public abstract void Close();

        public abstract int SetRepeatingRequest(CaptureRequest request, CaptureCallback listener, Handler handler);

        public abstract int Capture(CaptureRequest request, CaptureCallback listener, Handler handler);

        public abstract void StopRepeating();

        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnConfigured(CameraCaptureSession session);

            public abstract void OnConfigureFailed(CameraCaptureSession session);

            public virtual void OnClosed(CameraCaptureSession session)
            {
            }
        }

        public abstract class CaptureCallback : Java.Lang.Object
        {
            public virtual void OnCaptureProgressed(CameraCaptureSession session, CaptureRequest request, CaptureResult partialResult)
            {
            }

            public virtual void OnCaptureCompleted(CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result)
            {
            }

            public virtual void OnCaptureFailed(CameraCaptureSession session, CaptureRequest request, CaptureFailure failure)
            {
            }
        }
    }

    public sealed class CaptureRequest : Java.Lang.Object
    {
        CaptureRequest(List<Surface> targets)
        {
            Targets = targets;
        }

        internal List<Surface> Targets { get; }

        public static Key ControlAfTrigger { get; } = new Key("android.control.afTrigger");
        public static Key ControlAfMode { get; } = new Key("android.control.afMode");
        public static Key ControlAeMode { get; } = new Key("android.control.aeMode");
        public static Key ControlAePrecaptureTrigger { get; } = new Key("android.control.aePrecaptureTrigger");
        public static Key FlashMode { get; } = new Key("android.flash.mode");

        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, Java.Lang.Object> _values = new Dictionary<string, Java.Lang.Object>();
            readonly List<Surface> _targets = new List<Surface>();

            internal Builder()
            {
            }

            public void AddTarget(Surface outputTarget) => _targets.Add(outputTarget);

            public void Set(Key key, Java.Lang.Object value) => _values[key.Name] = value;

            /// <summary>
            /// Values given to Set are not carried into the request, which keeps only a copy of the
            /// targets.
            /// </summary>
            public CaptureRequest Build() => new CaptureRequest(new List<Surface>(_targets));
        }
    }

    public class CaptureResult : Java.Lang.Object
    {
        internal CaptureResult()
        {
        }

        public static Key ControlAfState { get; } = new Key("android.control.afState");
        public static Key ControlAeState { get; } = new Key("android.control.aeState");

        /// <summary>
        /// Null for every key, where Android's results carry the values the device reports.
        /// </summary>
        public Java.Lang.Object Get(Key key) => null;

        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }

    public sealed class TotalCaptureResult : CaptureResult
    {
        internal TotalCaptureResult()
        {
        }
    }

    public class CaptureFailure : Java.Lang.Object
    {
        internal CaptureFailure()
        {
        }

        public int Reason => 0;
    }
}

namespace Android.Hardware.Camera2.Params
{
    public sealed class StreamConfigurationMap : Java.Lang.Object
    {
        internal StreamConfigurationMap()
        {
        }

        /// <summary>
        /// Both overloads give the one 1600 by 1200 size for any format or class, where Android
        /// lists the device's sizes per format and gives null for a format it cannot output.
        /// </summary>
        public Android.Util.Size[] GetOutputSizes(int format) => new[] { new Android.Util.Size(1600, 1200) };

        public Android.Util.Size[] GetOutputSizes(Java.Lang.Class klass) => new[] { new Android.Util.Size(1600, 1200) };
    }
}

namespace Android.Util
{
    [Register("android/util/Size", DoNotGenerateAcw = true)]
    public sealed class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    [Register("android/util/AndroidException", DoNotGenerateAcw = true)]
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message)
            : base(message)
        {
        }
    }
}

namespace Android.Graphics
{
    public enum ImageFormatType
    {
        Unknown = 0,
        Jpeg = 256,
        Yuv420888 = 35,
    }

    // A surface texture: the host has no producer, so no frame ever arrives.
    [Register("android/graphics/SurfaceTexture", DoNotGenerateAcw = true)]
    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture(int texName)
        {
        }

        public void SetDefaultBufferSize(int width, int height)
        {
            DefaultBufferWidth = width;
            DefaultBufferHeight = height;
        }

        internal int DefaultBufferWidth { get; private set; }

        internal int DefaultBufferHeight { get; private set; }
    }
}

namespace Android.Graphics
{
    // The matrix's affine transform (x' = A x + C y + Tx, y' = B x + D y + Ty), as rect mapping, rotating and scaling
    // build it.
    public partial class Matrix
    {
        float _a = 1, _b, _c, _d = 1, _tx, _ty;

        public enum ScaleToFit
        {
            Fill = 0,
            Start = 1,
            Center = 2,
            End = 3,
        }

        public void Set(Matrix src)
        {
            (_a, _b, _c, _d, _tx, _ty) = src == null ? (1f, 0f, 0f, 1f, 0f, 0f) : (src._a, src._b, src._c, src._d, src._tx, src._ty);
            ScaleX = src?.ScaleX ?? 1;
            ScaleY = src?.ScaleY ?? 1;
        }

        // Maps the source rectangle onto the destination (Fill: each axis scaled on its own).
        public bool SetRectToRect(RectF src, RectF dst, ScaleToFit stf)
        {
            if (src.Width() == 0 || src.Height() == 0)
            {
                (_a, _b, _c, _d, _tx, _ty) = (1f, 0f, 0f, 1f, 0f, 0f);
                return false;
            }
            float sx = dst.Width() / src.Width(), sy = dst.Height() / src.Height();
            if (stf != ScaleToFit.Fill)
            {
                sx = sy = System.Math.Min(sx, sy);
            }
            float tx = dst.Left - src.Left * sx, ty = dst.Top - src.Top * sy;
            if (stf == ScaleToFit.Center || stf == ScaleToFit.End)
            {
                float dx = dst.Width() - src.Width() * sx, dy = dst.Height() - src.Height() * sy;
                float part = stf == ScaleToFit.Center ? 0.5f : 1f;
                tx += dx * part;
                ty += dy * part;
            }
            (_a, _b, _c, _d, _tx, _ty) = (sx, 0f, 0f, sy, tx, ty);
            return true;
        }

        public bool PostRotate(float degrees, float px, float py)
        {
            double radians = degrees * System.Math.PI / 180;
            float cos = (float)System.Math.Cos(radians), sin = (float)System.Math.Sin(radians);
            return PostConcat(cos, sin, -sin, cos, px - cos * px + sin * py, py - sin * px - cos * py);
        }

        public bool PostScale(float sx, float sy, float px, float py)
        {
            return PostConcat(sx, 0, 0, sy, px - sx * px, py - sy * py);
        }

        bool PostConcat(float a, float b, float c, float d, float tx, float ty)
        {
            (_a, _b, _c, _d, _tx, _ty) = (a * _a + c * _b, b * _a + d * _b, a * _c + c * _d, b * _c + d * _d, a * _tx + c * _ty + tx, b * _tx + d * _ty + ty);
            return true;
        }
    }

    public partial class RectF
    {
        public void Offset(float dx, float dy)
        {
            Left += dx;
            Right += dx;
            Top += dy;
            Bottom += dy;
        }
    }
}

namespace Android.Media
{
    [Register("android/media/ImageReader", DoNotGenerateAcw = true)]
    public sealed class ImageReader : Java.Lang.Object
    {
        /// <summary>
        /// format and maxImages are not kept: images arrive whatever the format, and any number may
        /// be held at once, where Android throws IllegalStateException once maxImages are acquired.
        /// </summary>
        ImageReader(int width, int height, ImageFormatType format, int maxImages)
        {
            Width = width;
            Height = height;
            Surface = new Surface { Reader = this };
        }

        public int Width { get; }

        public int Height { get; }

        readonly System.Collections.Concurrent.ConcurrentQueue<Image> _images = new System.Collections.Concurrent.ConcurrentQueue<Image>();
        IOnImageAvailableListener _listener;
        Android.OS.Handler _handler;

        public Surface Surface { get; }

        public static ImageReader NewInstance(int width, int height, ImageFormatType format, int maxImages) => new ImageReader(width, height, format, maxImages);

        public void SetOnImageAvailableListener(IOnImageAvailableListener listener, Android.OS.Handler handler)
        {
            // A null handler makes Deliver post to the main looper, where Android uses the looper
            // of the thread that set the listener.
            _listener = listener;
            _handler = handler;
        }

        public Image AcquireNextImage() => _images.TryDequeue(out var image) ? image : null;

        // The camera's image: the encoded picture in one plane, or no planes.
        internal void Deliver(byte[] encoded)
        {
            _images.Enqueue(new HostImage(encoded));
            (_handler ?? new Android.OS.Handler(Android.OS.Looper.MainLooper)).Post(() => _listener?.OnImageAvailable(this));
        }

        sealed class HostImage : Image
        {
            readonly Plane[] _planes;

            public HostImage(byte[] encoded)
            {
                // An Android image always has the planes its format calls for (one for JPEG, three
                // for YUV_420_888); this one has a single plane of encoded file bytes, or none.
                _planes = encoded == null ? new Plane[0] : new Plane[] { new HostPlane(new Java.Nio.ByteBuffer(encoded)) };
            }

            public override Plane[] GetPlanes() => _planes;

            public override void Close() { }
        }

        sealed class HostPlane : Image.Plane
        {
            public HostPlane(Java.Nio.ByteBuffer buffer)
            {
                Buffer = buffer;
            }

            public override Java.Nio.ByteBuffer Buffer { get; }
        }

        public void Close() { }

        public interface IOnImageAvailableListener : IJavaObject
        {
            void OnImageAvailable(ImageReader reader);
        }
    }

    [Register("android/media/Image", DoNotGenerateAcw = true)]
    public abstract class Image : Java.Lang.Object
    {
        public abstract Plane[] GetPlanes();

        public abstract void Close();

        public abstract class Plane : Java.Lang.Object
        {
            public abstract Java.Nio.ByteBuffer Buffer { get; }
        }
    }
}

namespace Java.Nio
{
    [Register("java/nio/ByteBuffer", DoNotGenerateAcw = true)]
    public class ByteBuffer : Java.Lang.Object
    {
        readonly byte[] _bytes;
        int _position;

        public ByteBuffer(byte[] bytes)
        {
            _bytes = bytes;
        }

        public int Remaining() => _bytes.Length - _position;

        public ByteBuffer Get(byte[] dst)
        {
            if (dst.Length > Remaining())
            {
                throw new Java.Lang.RuntimeException("BufferUnderflowException");
            }
            Array.Copy(_bytes, _position, dst, 0, dst.Length);
            _position += dst.Length;
            return this;
        }
    }
}

namespace Java.Util.Concurrent
{
    // A counting semaphore (java.util.concurrent.Semaphore) over .NET's.
    [Register("java/util/concurrent/Semaphore", DoNotGenerateAcw = true)]
    public class Semaphore : Java.Lang.Object
    {
        readonly System.Threading.SemaphoreSlim _semaphore;

        public Semaphore(int permits)
        {
            // SemaphoreSlim throws ArgumentOutOfRangeException for negative permits, which Java's
            // Semaphore accepts.
            _semaphore = new System.Threading.SemaphoreSlim(permits);
        }

        public void Acquire() => _semaphore.Wait();

        /// <summary>
        /// A negative millisecond timeout makes Wait throw, or at exactly -1 wait with no limit,
        /// where Java treats a timeout of zero or less as no wait.
        /// </summary>
        public bool TryAcquire(long timeout, TimeUnit unit) => _semaphore.Wait(TimeSpan.FromMilliseconds(unit.ToMillis(timeout)));

        public void Release() => _semaphore.Release();
    }
}

namespace Java.Lang
{
    [Register("java/lang/Long", DoNotGenerateAcw = true)]
    public sealed class Long : Object
    {
        readonly long _value;

        public Long(long value)
        {
            _value = value;
        }

        public long LongValue() => _value;

        public static int Signum(long i) => System.Math.Sign(i);
    }

    public sealed partial class Integer
    {
        public int IntValue() => Value;
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public partial class Object
    {
        public static explicit operator string(Object value) => value?.ToString();
    }
}

namespace Android.Views
{
    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    // A view showing a surface texture: its surface is there once the view has a size (no frame is drawn into it).
    [Register("android/view/TextureView", DoNotGenerateAcw = true)]
    public class TextureView : View
    {
        Matrix _transform = new Matrix();

        public TextureView(Context context)
            : base(context)
        {
        }

        public TextureView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public TextureView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public bool IsAvailable => SurfaceTexture != null;

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (w <= 0 || h <= 0)
            {
                return;
            }
            // The texture appears on the first positive size, not once the view is attached and
            // drawn as on Android; OnSurfaceTextureDestroyed and OnSurfaceTextureUpdated are never
            // called by this class.
            if (SurfaceTexture == null)
            {
                SurfaceTexture = new SurfaceTexture(0);
                SurfaceTextureListener?.OnSurfaceTextureAvailable(SurfaceTexture, w, h);
            }
            else
            {
                SurfaceTextureListener?.OnSurfaceTextureSizeChanged(SurfaceTexture, w, h);
            }
        }

        public SurfaceTexture SurfaceTexture { get; private set; }

        public ISurfaceTextureListener SurfaceTextureListener { get; set; }

        public Matrix GetTransform(Matrix transform)
        {
            var result = transform ?? new Matrix();
            result.Set(_transform);
            return result;
        }

        public void SetTransform(Matrix transform)
        {
            _transform = new Matrix();
            if (transform != null)
            {
                _transform.Set(transform);
            }
        }

        public interface ISurfaceTextureListener : IJavaObject
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);

            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);

            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);

            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }

    // Tells of the device's orientation from its sensors; the host has no orientation sensor.
    [Register("android/view/OrientationEventListener", DoNotGenerateAcw = true)]
    public abstract class OrientationEventListener : Java.Lang.Object
    {
        public const int OrientationUnknown = -1;

        protected OrientationEventListener(Context context)
        {
        }

        protected OrientationEventListener(Context context, Android.Hardware.SensorDelay rate)
        {
        }

        /// <summary>
        /// Always false and Enable does nothing, so this class never calls OnOrientationChanged,
        /// where Android reports from the device's sensor when it has one.
        /// </summary>
        public bool CanDetectOrientation() => false;

        public void Enable() { }

        public void Disable() { }

        public abstract void OnOrientationChanged(int orientation);
    }
}

namespace Android.Hardware
{
    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Ui = 2,
        Normal = 3,
    }
}

namespace AndroidX.Collection
{
    [Register("androidx/collection/SparseArrayCompat", DoNotGenerateAcw = true)]
    public class SparseArrayCompat : Java.Lang.Object
    {
        readonly SortedDictionary<int, Java.Lang.Object> _values = new SortedDictionary<int, Java.Lang.Object>();

        public void Put(int key, Java.Lang.Object value) => _values[key] = value;

        public Java.Lang.Object Get(int key) => _values.TryGetValue(key, out var value) ? value : null;
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string CameraService = "camera";
        public const string WindowService = "window";

        static readonly Android.Hardware.Camera2.CameraManager _cameraManager = new Android.Hardware.Camera2.CameraManager();
    }
}

namespace Android
{
    // android.Manifest: the permission names.
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Views
{
    public enum WindowFeatures
    {
        OptionsPanel = 0,
        NoTitle = 1,
        Progress = 2,
        LeftIcon = 3,
        RightIcon = 4,
        IndeterminateProgress = 5,
        ContextMenu = 6,
        CustomTitle = 7,
        ActionBar = 8,
        ActionBarOverlay = 9,
        ActionModeOverlay = 10,
    }

    public partial class Display
    {
        // The host's screen is not rotated.
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    public partial class View
    {
        IOnTouchListener _onTouchListener;

        // The listener sees each touch before the view; one that handles it keeps it from the view (through the Touch
        // handlers DispatchTouchEvent asks first).
        public void SetOnTouchListener(IOnTouchListener l)
        {
            if (_onTouchListener == null && l != null)
            {
                Touch += OnTouchListenerTouch;
            }
            else if (_onTouchListener != null && l == null)
            {
                Touch -= OnTouchListenerTouch;
            }
            _onTouchListener = l;
        }

        void OnTouchListenerTouch(object sender, TouchEventArgs e)
        {
            e.Handled = _onTouchListener?.OnTouch(this, e.Event) == true;
        }
    }

    public partial class Surface
    {
        public Surface()
        {
        }

        // The image reader whose surface this is.
        internal Android.Media.ImageReader Reader { get; set; }

        public Surface(SurfaceTexture surfaceTexture)
        {
        }
    }
}

namespace Android.App
{
    public partial class Activity
    {
        // Asks for a window feature before the content is set; the host's windows have no title bar to take away.
        public bool RequestWindowFeature(Android.Views.WindowFeatures featureId) => true;
    }
}

namespace Android.Graphics
{
    public partial class Matrix
    {
        public bool PostScale(float sx, float sy) => PostScale(sx, sy, 0, 0);

        public bool PostRotate(float degrees) => PostRotate(degrees, 0, 0);

        internal (float X, float Y) MapPoint(float x, float y) => (_a * x + _c * y + _tx, _b * x + _d * y + _ty);

        internal bool TryInvertPoint(float x, float y, out float sourceX, out float sourceY)
        {
            float det = _a * _d - _b * _c;
            if (det == 0)
            {
                sourceX = sourceY = 0;
                return false;
            }
            float dx = x - _tx, dy = y - _ty;
            sourceX = (_d * dx - _c * dy) / det;
            sourceY = (-_b * dx + _a * dy) / det;
            return true;
        }
    }

    public sealed partial class Bitmap
    {
        // The area (x, y, width, height) of the source.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            return CreateBitmap(source, x, y, width, height, null, false);
        }

        // The area (x, y, width, height) of the source, transformed by the matrix (the result holds the transformed area).
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
            {
                throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
            }
            var corners = new[] { (0f, 0f), (width, 0f), (0f, height), ((float)width, (float)height) }
                .Select(c => m == null ? c : m.MapPoint(c.Item1, c.Item2)).ToArray();
            float minX = corners.Min(c => c.Item1), minY = corners.Min(c => c.Item2);
            int resultWidth = Math.Max(1, (int)Math.Round(corners.Max(c => c.Item1) - minX));
            int resultHeight = Math.Max(1, (int)Math.Round(corners.Max(c => c.Item2) - minY));
            // A new bitmap every time, where Android returns the source itself when it is
            // immutable and the area is all of it with no matrix or an identity one.
            var result = new Bitmap(resultWidth, resultHeight, source.BitmapConfig);
            if (source._pixels == null)
            {
                return result;
            }
            var target = result.Pixels;
            for (int ty = 0; ty < resultHeight; ty++)
            {
                for (int tx = 0; tx < resultWidth; tx++)
                {
                    float sx = tx + 0.5f + minX, sy = ty + 0.5f + minY;
                    if (m != null && !m.TryInvertPoint(sx, sy, out sx, out sy))
                    {
                        continue;
                    }
                    // filter is ignored: each pixel takes the nearest source pixel through the
                    // inverted matrix, where Android smooths with bilinear sampling when filter is
                    // true and the matrix does more than translate.
                    int px = (int)Math.Floor(sx), py = (int)Math.Floor(sy);
                    if (px >= 0 && py >= 0 && px < width && py < height)
                    {
                        target[ty * resultWidth + tx] = source._pixels[(y + py) * source.Width + x + px];
                    }
                }
            }
            return result;
        }
    }
}
