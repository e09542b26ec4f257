// Stand-in for the Android host API: AndroidX Activity Result contracts for the photo picker (PickVisualMedia,
// PickMultipleVisualMedia and their request) and android.provider.MediaStore's capture action. The host runs no system
// photo picker (Android before 13 without the Play picker module), so the contracts make the document picker's intent
// (ACTION_OPEN_DOCUMENT with the media type), as AndroidX does there.
using Android.Content;
using Android.Runtime;

namespace AndroidX.Activity.Result
{
    [Register("androidx/activity/result/PickVisualMediaRequest", DoNotGenerateAcw = true)]
    public sealed class PickVisualMediaRequest : Java.Lang.Object
    {
        PickVisualMediaRequest(Contract.ActivityResultContracts.PickVisualMedia.IVisualMediaType mediaType)
        {
            MediaType = mediaType;
        }

        public Contract.ActivityResultContracts.PickVisualMedia.IVisualMediaType MediaType { get; }

        [Register("androidx/activity/result/PickVisualMediaRequest$Builder", DoNotGenerateAcw = true)]
        public sealed class Builder : Java.Lang.Object
        {
            Contract.ActivityResultContracts.PickVisualMedia.IVisualMediaType _mediaType = Contract.ActivityResultContracts.PickVisualMedia.ImageAndVideo.Instance;

            public Builder SetMediaType(Contract.ActivityResultContracts.PickVisualMedia.IVisualMediaType mediaType)
            {
                _mediaType = mediaType;
                return this;
            }

            public PickVisualMediaRequest Build() => new PickVisualMediaRequest(_mediaType);
        }
    }
}

namespace AndroidX.Activity.Result.Contract
{
    [Register("androidx/activity/result/contract/ActivityResultContract", DoNotGenerateAcw = true)]
    public abstract class ActivityResultContract : Java.Lang.Object
    {
        public abstract Intent CreateIntent(Context context, Java.Lang.Object input);
    }

    public sealed class ActivityResultContracts
    {
        ActivityResultContracts()
        {
        }

        [Register("androidx/activity/result/contract/ActivityResultContracts$PickVisualMedia", DoNotGenerateAcw = true)]
        public class PickVisualMedia : ActivityResultContract
        {
            public interface IVisualMediaType : IJavaObject
            {
            }

            sealed class MediaType : Java.Lang.Object, IVisualMediaType
            {
                public MediaType(string mimeType)
                {
                    MimeType = mimeType;
                }

                public string MimeType { get; }
            }

            public static class ImageOnly
            {
                public static IVisualMediaType Instance { get; } = new MediaType("image/*");
            }

            public static class ImageAndVideo
            {
                public static IVisualMediaType Instance { get; } = new MediaType("*/*");
            }

            // No system photo picker on the host.
            public static bool InvokeIsPhotoPickerAvailable(Context context) => false;

            public override Intent CreateIntent(Context context, Java.Lang.Object input)
            {
                var mimeType = ((input as PickVisualMediaRequest)?.MediaType as MediaType)?.MimeType ?? "*/*";
                return new Intent(Intent.ActionOpenDocument).SetType(mimeType);
            }
        }

        [Register("androidx/activity/result/contract/ActivityResultContracts$PickMultipleVisualMedia", DoNotGenerateAcw = true)]
        public class PickMultipleVisualMedia : PickVisualMedia
        {
            public override Intent CreateIntent(Context context, Java.Lang.Object input)
            {
                return base.CreateIntent(context, input).PutExtra(Intent.ExtraAllowMultiple, true);
            }
        }
    }
}

namespace Android.Provider
{
    public static partial class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

        public const string ExtraOutput = "output";
    }
}
