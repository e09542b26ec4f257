/*
 * Portrait-locked full-screen capture screen for a business card. It previews the camera under a
 * card frame overlay and takes one photo. The photo is cropped to the frame, turned upright and
 * scaled to at most 1024 px, then written as PNG to the path given in the launching intent. The
 * activity picks a Camera1 or Camera2 wrapper and wires it to a texture preview and an orientation
 * handler. Callbacks drive the flow: the preview's size opens the camera and lays out the
 * overlays, and the camera reports focusing, the finished bitmap or errors. OnResume starts the
 * camera thread and preview, and OnPause tears them down.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware.Camera2;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using VelreRa.Logging;
using Java.Util.Concurrent;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class BusinessCardCaptureActivity : AppCompatActivity, OrientationHandler.IOrientationChangeListener, PreviewWrapper.IOnPreviewStateListener, CameraWrapper.IOnCameraStateListener
    {
        private static readonly ILogger Logger = LogManager.Get<BusinessCardCaptureActivity>();

        /// <summary>
        /// Longest side, in pixels, of the saved image; ResizeBitmap scales anything larger down to
        /// this.
        /// </summary>
        private const int MAX_IMAGE_SIZE = 1024;

        /// <summary>
        /// The caller passes the output path under ExtraFilePath; the result intent carries a bool
        /// under ExtraCaptureSuccessful.
        /// </summary>
        public const string ExtraFilePath = "EXTRA_FILE_PATH";
        public const string ExtraCaptureSuccessful = "EXTRA_CAPTURE_SUCCESSFUL";

        private View _btnBack;
        private ImageView _imgCameraPlaceholder;
        private ImageView _btnFlash;
        private ImageView _btnRotate;
        private TakePictureButtonView _btnTakePicture;

        private FrameLayout _previewParentLayout;

        private PreviewWrapper _previewWrapper;
        private CameraWrapper _cameraWrapper;

        private CaptureShutterView _captureShutterView;
        private CaptureFrameView _captureFrameView;

        private OrientationHandler _orientationHandler;

        private bool _flashOn;
        private bool _cardIsVertical;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Window features must be requested before SetContentView installs the layout.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            SetContentView(Resource.Layout.BusinessCardCapture_Activity_Preview);

            // Created first because InitCaptureViews and InitPreviewWrapper read it.
            // InitPreviewWrapper must run before InitCamera, which hands the preview to the
            // camera.
            _orientationHandler = new OrientationHandler(this);

            _previewParentLayout = FindViewById<FrameLayout>(Resource.Id.previewParentLayout);
            _imgCameraPlaceholder = FindViewById<ImageView>(Resource.Id.imgCameraPlaceholder);

            InitBackButton();
            InitFlashButton();
            InitRotateButton();
            InitTakePictureButton();
            InitCaptureViews();

            InitPreviewWrapper();
            InitCamera();

            RotateButtons(_orientationHandler.GetOrientationAngle());
        }

        private void InitBackButton()
        {
            _btnBack = FindViewById(Resource.Id.btnBack);
            _btnBack.Click += (sender, args) => { OnBackPressed(); };
            // Hidden until OnResume calls CheckTopButtonsVisibility.
            _btnBack.Visibility = ViewStates.Gone;
        }

        private void InitFlashButton()
        {
            _btnFlash = FindViewById<ImageView>(Resource.Id.btnFlash);
            _btnFlash.Click += (sender, args) =>
            {
                _flashOn = !_flashOn;
                _btnFlash.SetImageResource(_flashOn
                    ? Resource.Drawable.BusinessCardCapture_Button_Flash_On
                    : Resource.Drawable.BusinessCardCapture_Button_Flash_Off);
                // The button image and the camera's flash mode switch together, so they stay in
                // step with _flashOn.
                _cameraWrapper.SetFlash(_flashOn ? CameraWrapper.FlashType.On : CameraWrapper.FlashType.Off);
            };
        }

        private void InitRotateButton()
        {
            _btnRotate = FindViewById<ImageView>(Resource.Id.btnRotate);
            _btnRotate.Click += (sender, args) =>
            {
                _cardIsVertical = !_cardIsVertical;
                _btnRotate.SetImageResource(_cardIsVertical
                    ? Resource.Drawable.BusinessCardCapture_Button_Rotate_Vertical
                    : Resource.Drawable.BusinessCardCapture_Button_Rotate_Horizontal);
                // Only the overlay changes here, but CropBitmap reads the frame's points, so this
                // also changes which area is saved.
                _captureFrameView.SetCardVertical(_cardIsVertical);
            };
        }

        private void InitTakePictureButton()
        {
            _btnTakePicture = FindViewById<TakePictureButtonView>(Resource.Id.btnTakePicture);
            _btnTakePicture.Click += (sender, args) => { _cameraWrapper.TakePicture(); };
        }

        private void InitCaptureViews()
        {
            _captureShutterView = FindViewById<CaptureShutterView>(Resource.Id.captureShutterView);
            _captureFrameView = FindViewById<CaptureFrameView>(Resource.Id.captureFrameView);

            // The frame starts from the device orientation at creation; later changes arrive
            // through OnOrientationChanged.
            _captureFrameView.InitOrientation(_orientationHandler.GetOrientation());
        }

        private void InitPreviewWrapper()
        {
            // The activity implements the preview listener, and OnAvailable and OnChanged are how
            // the preview size reaches it.
            _previewWrapper = new TexturePreview(this, this);
            _previewWrapper.SetView(FindViewById(Resource.Id.cameraPreview));
            _previewWrapper.SetOrientationHandler(_orientationHandler);
        }

        private void InitCamera()
        {
            // Camera2 is used unless Camera2.IsCamera2Ignored says otherwise. A later
            // Api2NotSupported error also falls back to Camera1 in OnError.
            if (Camera2.IsCamera2Ignored())
            {
                _cameraWrapper = new Camera1(this, this);
            }
            else
            {
                _cameraWrapper = new Camera2(this, this);
            }

            _previewWrapper.SetCameraType(_cameraWrapper.GetType());
            _cameraWrapper.SetOrientationHandler(_orientationHandler);
            _cameraWrapper.SetPreviewWrapper(_previewWrapper);
        }

        private void CheckTopButtonsVisibility()
        {
            _btnBack.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Disabled controls dim to half opacity. The take-picture button is only disabled here;
        /// EnableViews re-enables it.
        /// </summary>
        private void ChangeViewState(bool isEnabled)
        {
            var alpha = isEnabled ? 1.0f : 0.5f;

            _btnBack.Enabled = isEnabled;
            _btnBack.Alpha = alpha;
            _btnFlash.Enabled = isEnabled;
            _btnFlash.Alpha = alpha;
            _btnRotate.Enabled = isEnabled;
            _btnRotate.Alpha = alpha;

            if (!isEnabled)
            {
                _btnTakePicture.Disable();
            }
        }

        /// <summary>
        /// error true follows a failed capture: the camera preview resumes and the shutter hides.
        /// error false comes from OnResume: the shutter is made transparent and its rect cleared.
        /// </summary>
        private void EnableViews(bool error)
        {
            ChangeViewState(true);
            _btnTakePicture.Enable();

            if (error)
            {
                _cameraWrapper.ResumeCamera();
                _captureShutterView.Hide();
            }
            else
            {
                _captureShutterView.Alpha = 0;
                _captureShutterView.SetRect(null);
            }

            // Clearing this flag lets the preview touch listener take pictures again.
            _previewWrapper.SetPictureTaking(false);
            _captureFrameView.SetPictureTaking(false);
        }

        public void OnOrientationChanged(OrientationHandler.Orientation orientation, int orientationAngle)
        {
            // Buttons are counter-rotated by the device angle because the activity itself stays in
            // portrait.
            RotateButtons(-orientationAngle);
            _captureFrameView.SetOrientation(orientation);
        }

        protected override void OnResume()
        {
            base.OnResume();

            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            _orientationHandler.AddOrientationChangeListener(this);
            _orientationHandler.Enable();

            // The background thread is started before the preview resumes, since the preview's
            // OnAvailable callback opens the camera.
            _cameraWrapper.StartBackgroundThread();
            _previewWrapper.OnResume();

            EnableViews(false);
            CheckTopButtonsVisibility();
        }

        protected override void OnPause()
        {
            // Teardown runs in reverse of OnResume: the preview pauses, then the camera closes
            // before its thread stops, and base.OnPause comes last.
            _previewWrapper.OnPause();
            _cameraWrapper.CloseCamera();
            _cameraWrapper.StopBackgroundThread();

            Window.ClearFlags(WindowManagerFlags.KeepScreenOn);

            _orientationHandler.RemoveOrientationChangeListener(this);
            _orientationHandler.Disable();

            base.OnPause();
        }

        private void RotateButtons(int angle)
        {
            _btnFlash.Rotation = angle;
            _btnRotate.Rotation = angle;
            _imgCameraPlaceholder.Rotation = angle;
        }

        /// <summary>
        /// Every path finishes the activity. A null bitmap, or any exception while cropping,
        /// resizing or saving, ends with Canceled and success false. Only a completed save returns
        /// Ok.
        /// </summary>
        private void BitmapAvailable(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                FinishWithResult(Result.Canceled, false);
                return;
            }

            try
            {
                var croppedBitmap = CropBitmap(bitmap);
                var finalBitmap = ResizeBitmap(croppedBitmap);
                SaveBitmap(finalBitmap);

                FinishWithResult(Result.Ok, true);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to save captured image", exception);

                FinishWithResult(Result.Canceled, false);
            }
        }

        private void SaveBitmap(Bitmap croppedBitmap)
        {
            // Throws when the intent has no path; the exception reaches BitmapAvailable, which
            // cancels.
            var outputFile = GetOutputFilePath();
            var outputDirectoryPath = System.IO.Path.GetDirectoryName(outputFile);

            // A bare file name or a root path has no directory part, so it is rejected here.
            if (string.IsNullOrEmpty(outputDirectoryPath))
            {
                throw new ArgumentException("Invalid output file directory: " + outputDirectoryPath);
            }

            Directory.CreateDirectory(outputDirectoryPath);

            using (var fileStream = File.Create(outputFile))
            {
                // File.Create replaces any existing file at the path.
                croppedBitmap.Compress(Bitmap.CompressFormat.Png, 100, fileStream);
            }
        }

        private string GetOutputFilePath()
        {
            var filePath = Intent.GetStringExtra(ExtraFilePath);
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("Invalid output file path: " + filePath);
            }

            return filePath;
        }

        /// <summary>
        /// The frame's corners arrive as fractions of the image, relative to the sensor
        /// orientation. Corner 0 gives the origin, corner 1 the right edge and corner 3 the bottom
        /// edge. Example: a 4000x3000 bitmap with corner 0 at (0.1, 0.2), corner 1 X = 0.9 and
        /// corner 3 Y = 0.8 crops x=400, y=600, 3200x1800. The casts truncate, and the full bitmap
        /// is recycled once the crop exists.
        /// </summary>
        private Bitmap CropBitmap(Bitmap bitmap)
        {
            var bitmapWidth = bitmap.Width;
            var bitmapHeight = bitmap.Height;
            var cameraOrientation = _cameraWrapper.GetCameraSensorOrientation();
            var normalizedPoints = _captureFrameView.GetNormalizedPoints(cameraOrientation);

            var rectX = normalizedPoints[0].X * bitmapWidth;
            var rectY = normalizedPoints[0].Y * bitmapHeight;
            var rectWidth = (normalizedPoints[1].X - normalizedPoints[0].X) * bitmapWidth;
            var rectHeight = (normalizedPoints[3].Y - normalizedPoints[0].Y) * bitmapHeight;

            var croppedBitmap = Bitmap.CreateBitmap(bitmap, (int) rectX, (int) rectY, (int) rectWidth, (int) rectHeight);
            bitmap.Recycle();

            // Portrait rotates by the full sensor angle. In landscape, a sensor at 270 turns 180
            // and one at 180 turns 90. In reverse landscape, 90 turns 180 and 180 turns 270. Every
            // other combination is returned unrotated.
            var currentOrientation = _captureFrameView.GetOrientation();
            if (currentOrientation == OrientationHandler.Orientation.Portrait)
            {
                croppedBitmap = CameraPreviewUtils.RotateBitmap(croppedBitmap, cameraOrientation);
            }
            else if (currentOrientation == OrientationHandler.Orientation.Landscape)
            {
                if (cameraOrientation == 270)
                {
                    croppedBitmap = CameraPreviewUtils.RotateBitmap(croppedBitmap, 180);
                }
                else if (cameraOrientation == 180)
                {
                    croppedBitmap = CameraPreviewUtils.RotateBitmap(croppedBitmap, 90);
                }
            }
            else if (currentOrientation == OrientationHandler.Orientation.ReverseLandscape)
            {
                if (cameraOrientation == 90)
                {
                    croppedBitmap = CameraPreviewUtils.RotateBitmap(croppedBitmap, 180);
                }
                else if (cameraOrientation == 180)
                {
                    croppedBitmap = CameraPreviewUtils.RotateBitmap(croppedBitmap, 270);
                }
            }
            return croppedBitmap;
        }

        /// <summary>
        /// The scale comes from the longer side; a square counts as wide. Example: 3200x1800 gives
        /// 1024/3200 = 0.32, which yields 1024x576. A bitmap with no side above 1024 is returned as
        /// is, and a scaled input is recycled.
        /// </summary>
        private Bitmap ResizeBitmap(Bitmap bitmap)
        {
            var bitmapWidth = bitmap.Width;
            var bitmapHeight = bitmap.Height;

            float scaleWidth;

            if (bitmapWidth >= bitmapHeight && bitmapWidth > MAX_IMAGE_SIZE)
            {
                scaleWidth = ((float) MAX_IMAGE_SIZE)/bitmapWidth;
            }
            else if (bitmapHeight > bitmapWidth && bitmapHeight > MAX_IMAGE_SIZE)
            {
                scaleWidth = ((float) MAX_IMAGE_SIZE)/bitmapHeight;
            }
            else
            {
                return bitmap;
            }

            var matrix = new Matrix();
            matrix.PostScale(scaleWidth, scaleWidth);

            var croppedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmapWidth, bitmapHeight, matrix, false);
            bitmap.Recycle();

            return croppedBitmap;
        }

        /// <summary>
        /// The result carries only the success flag; the caller finds the image at the path it
        /// supplied.
        /// </summary>
        private void FinishWithResult(Result result, bool success)
        {
            var intent = new Intent();

            intent.PutExtra(ExtraCaptureSuccessful, success);

            SetResult(result, intent);
            Finish();
        }

        public void OnAvailable(int width, int height)
        {
            // The preview surface's size is what the camera uses to open.
            _cameraWrapper.OpenCamera(width, height);
        }

        /// <summary>
        /// Runs on each preview size change. It re-lays out the shutter and frame overlays against
        /// the parent layout and replaces the touch listener.
        /// </summary>
        public void OnChanged(int width, int height)
        {
            var parentWidth = _previewParentLayout.Width;
            var parentHeight = _previewParentLayout.Height;

            _captureShutterView.OnUpdate(width, height, parentWidth, parentHeight);
            _captureFrameView.OnUpdate(width, height, parentWidth, parentHeight);

            _previewWrapper.GetView().SetOnTouchListener(new PreviewTouchListener(motionEvent =>
            {
                // Touches are swallowed while a capture is in progress. Otherwise lifting a finger
                // focuses at that point and takes a picture. The listener returns true, so it
                // consumes every event.
                if (_previewWrapper.IsPictureTaking())
                {
                    return true;
                }

                if (motionEvent.Action == MotionEventActions.Up)
                {
                    var x = motionEvent.GetX();
                    var y = motionEvent.GetY();

                    _cameraWrapper.FocusAndTakePictureOnTouch(x, y);
                }

                return true;
            }));
        }

        public void OnPictureTakenFocusing()
        {
            // Camera callbacks are posted to the UI thread because the view changes below must run
            // there.
            RunOnUiThread(() =>
            {
                ChangeViewState(false);

                // The shutter covers exactly the frame's rect while the camera focuses and
                // captures.
                _captureShutterView.SetRect(_captureFrameView.GetRect());
                _captureShutterView.Show();

                _previewWrapper.SetPictureTaking(true);
                _captureFrameView.SetPictureTaking(true);
            });
        }

        public void OnPictureTakenStart()
        { }

        public void OnPictureTakenDone(Bitmap bitmap)
        {
            // The bitmap goes straight into crop and save on whichever thread delivers this
            // callback.
            BitmapAvailable(bitmap);
        }

        public void OnPictureTakenError()
        {
            RunOnUiThread(() =>
            {
                // Either failure restores the controls and resumes the camera through
                // EnableViews(true).
                EnableViews(true);
            });
        }

        public void OnWaitingLockError()
        {
            RunOnUiThread(() =>
            {
                EnableViews(true);
            });
        }

        /// <summary>
        /// Api2NotSupported swaps in Camera1, wired the same way as InitCamera, and opens it at the
        /// parent layout's size. A missing back camera cancels the activity. A preview error closes
        /// and reopens the camera. Other error values are ignored.
        /// </summary>
        public void OnError(CameraWrapper.ErrorType error)
        {
            if (error == CameraWrapper.ErrorType.Api2NotSupported)
            {
                _cameraWrapper.StopBackgroundThread();
                _cameraWrapper = null;

                _cameraWrapper = new Camera1(this, this);
                _previewWrapper.SetCameraType(typeof(Camera1));
                _cameraWrapper.SetPreviewWrapper(_previewWrapper);
                _cameraWrapper.SetOrientationHandler(_orientationHandler);

                _cameraWrapper.StartBackgroundThread();
                _cameraWrapper.OpenCamera(_previewParentLayout.Width, _previewParentLayout.Height);
            }
            else if (error == CameraWrapper.ErrorType.BackCameraNotAvailable)
            {
                FinishWithResult(Result.Canceled, false);
            }
            else if (error == CameraWrapper.ErrorType.Preview)
            {
                _cameraWrapper.CloseCamera();
                _cameraWrapper.OpenCamera(_previewParentLayout.Width, _previewParentLayout.Height);
            }
        }

        /// <summary>
        /// Wraps a delegate as Android's touch listener; deriving from Java.Lang.Object lets it
        /// cross into Java. The delegate's return value tells Android whether the event was
        /// consumed.
        /// </summary>
        private class PreviewTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            private readonly Func<MotionEvent, bool> _callback;

            public PreviewTouchListener(Func<MotionEvent, bool> callback)
            {
                _callback = callback;
            }

            public bool OnTouch(View view, MotionEvent motionEvent)
            {
                return _callback(motionEvent);
            }
        }
    }
}
