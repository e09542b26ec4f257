using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Resources
{
    /// <summary>
    /// Icons for document file types, which the server delivers in its icon package.
    /// </summary>
    public static class CrossCraftyFileIcons
    {
        /// <summary>
        /// The file types the server has icons for.
        /// </summary>
        public static IReadOnlyCollection<string> SupportedFileTypes { get; } = new[]
        {
            "doc", "docm", "docx", "dot", "dotx", "jpg", "jpeg", "pdf", "png",
            "ppt", "pptx", "txt", "url", "xls", "xlsx", "xlt", "xltx"
        };

        public static CrossCraftyIcon Get(string fileType)
        {
            return CrossCraftyIcon.CreateFileIcon(fileType);
        }
    }
}
