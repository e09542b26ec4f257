// Stand-in for Plugin.Media: this host has no camera or photo gallery; picking or taking a photo comes back cancelled (null).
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
            public bool IsCameraAvailable => false;

            public bool IsPickPhotoSupported => false;

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                return Task.FromResult<MediaFile>(null);
            }

            public Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null)
            {
                return Task.FromResult<List<MediaFile>>(null);
            }

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                return Task.FromResult<MediaFile>(null);
            }
        }
    }
}
