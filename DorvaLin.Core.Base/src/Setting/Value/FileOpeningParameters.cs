namespace DorvaLin.Core.Base.Setting.Value
{
    /// <summary>
    /// What the app is asked to do with a file it opens, and an optional extra parameter (JSON from
    /// the app that handed the file over). Stored as JSON while the file waits to be opened.
    /// </summary>
    public class FileOpeningParameters
    {
        public enum OpeningIntent
        {
            View,
            Share,
            AddDocument,
            AddAttachment,
        }

        /// <summary>
        /// Null when the caller gave no intent.
        /// </summary>
        public OpeningIntent? Intent { get; set; }

        public string Parameter { get; set; }
    }
}
