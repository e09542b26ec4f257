namespace DorvaLin.Core.DSL.ViewModel.Service.MediaPicking
{
    /// <summary>
    /// Options for capturing a new photo or video with the camera; as with picking, the flags apply
    /// only on the platforms named.
    /// </summary>
    public class StoreCameraMediaOptions
    {
        /// <summary>
        /// Left unset, this takes the enum's default value rather than a value chosen here.
        /// </summary>
        public CameraDevice DefaultCamera { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the camera should rotate the captured image
        /// in accordance to its EXIF data, essentially applying the rotation
        /// and resetting the EXIF rotation parameter.
        /// Please note that this will cause the camera to return a full-resolution
        /// image even if width and/or height parameters are passed in.
        /// Only used on Windows.
        /// </summary>
        public bool RotateImage { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the picker should store location
        /// as well as other metadata (EXIF data) in the captured image.
        /// Only used on Windows.
        /// </summary>
        public bool SaveMetaData { get; set; } = true;
    }
}
