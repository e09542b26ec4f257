// Stand-in for Plugin.Media: the camera and the photo gallery are the host's (Android.App.OtherApps); picking or taking a
// photo returns the file the host picked, once, and comes back cancelled (null) without one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        private readonly Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return _streamGetter();
        }
    }

    public class PickMediaOptions
    {
        public string AlbumTitle { get; set; }

        public string DoneLabel { get; set; }

        public string CancelLabel { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsPickPhotoSupported { get; }

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        private sealed class MediaImplementation : IMedia
        {
            /// <summary>
            /// Both always report true here, whereas the plugin checks the device.
            /// </summary>
            public bool IsCameraAvailable => true;

            public bool IsPickPhotoSupported => true;

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                return Task.FromResult(Picked());
            }

            public Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null)
            {
                // Gives at most one file, unlike the plugin's multiple selection; with nothing
                // picked the result is null.
                return Task.FromResult(Picked() is MediaFile file ? new List<MediaFile> { file } : null);
            }

            /// <summary>
            /// The options, SaveToAlbum included, are ignored and no camera opens.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                return Task.FromResult(Picked());
            }

            private static MediaFile Picked()
            {
                return global::Android.App.OtherApps.TakePicked() is string path ? new MediaFile(path, () => File.OpenRead(path)) : null;
            }
        }
    }
}
