namespace DorvaLin.Core.DSL.ViewModel.Service.MediaPicking
{
    /// <summary>
    /// Options for picking an existing photo or video; each property is read only by the platforms
    /// named in its comment and ignored elsewhere.
    /// </summary>
    public class PickMediaOptions
    {
        /// <summary>
        /// Defines an optional title for an iOS action sheet used to guide the user to pick a media file.
        /// </summary>
        public string AlbumTitle { get; set; }

        /// <summary>
        /// Defines an optional caption for the "cancel" button in an iOS action sheet
        /// used to guide the user to pick a media file.
        /// </summary>
        public string CancelLabel { get; set; }

        /// <summary>
        /// Defines an optional caption for the "done" button in an iOS action sheet
        /// used to guide the user to pick a media file.
        /// </summary>
        public string DoneLabel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the picker should rotate the selected image
        /// in accordance to its EXIF data, essentially applying the rotation
        /// and resetting the EXIF rotation parameter.
        /// Please note that this will cause the picker to return a full-resolution
        /// image even if width and/or height parameters are passed in.
        /// Only used on Windows.
        /// </summary>
        public bool RotateImage { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the picker should retain EXIF metadata
        /// of the selected file.
        /// Only used on Windows.
        /// </summary>
        public bool SaveMetaData { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the picker should perform additional processing
        /// when exporting the selected media file
        /// such that the resulting file supares some standardized compatibility metrics.
        /// Currently, this is only implemented on Android and helps with rendering
        /// of HEIF images.
        /// </summary>
        public bool PreferCompatibleFormats { get; set; }
    }
}
