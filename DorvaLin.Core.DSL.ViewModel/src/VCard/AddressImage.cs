/*
 * Immutable holder for an image's content, its VCardImageType and its MIME type, all fixed at
 * construction.
 */
namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    public class AddressImage 
    {
        #region Properties

        public string Content { get; }

        public VCardImageType Type { get; }

        public string MimeType { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the arguments as given, with no null or format checks.
        /// </summary>
        public AddressImage(string content, VCardImageType type, string mimeType)
        {
            Content = content;
            Type = type;
            MimeType = mimeType;
        }

        #endregion
    }
}
