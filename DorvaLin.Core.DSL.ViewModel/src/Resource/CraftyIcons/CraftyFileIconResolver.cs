/*
 * Resolves document icons, where parameter 0 is the file type. The shared base adds a second
 * condition to the hash rule of CraftyIconResolver for remote icons. The file type must appear in
 * CrossCraftyFileIcons.SupportedFileTypes, compared case-insensitively. The classic variant maps
 * known extensions to bundled icons. The duotone variant always returns its fallback.
 */
#nullable enable

using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    public abstract class CraftyFileIconResolver : CraftyIconResolver
    {
        /// <summary>
        /// Built once per resolver instance from the supported list with a case-insensitive
        /// comparer, so "pdf" and "PDF" both match.
        /// </summary>
        private readonly HashSet<string> _remoteFileTypes =
            new HashSet<string>(CrossCraftyFileIcons.SupportedFileTypes,
                StringComparer.OrdinalIgnoreCase);

        /// <inheritdoc />
        protected override bool HasRemoteIcon(CrossCraftyIcon icon)
        {
            // Both conditions must hold: a non-empty Hash, and a supported file type in parameter
            // 0.
            return base.HasRemoteIcon(icon) &&
                IsSupportedRemoteFileType(icon.GetParameterOrDefault(0));
        }

        private bool IsSupportedRemoteFileType(string fileType)
        {
            // Null and empty file types are rejected before the set lookup.
            return !string.IsNullOrEmpty(fileType) && _remoteFileTypes.Contains(fileType);
        }

        public class CraftyFileClassicIconResolver : CraftyFileIconResolver
        {
            /// <summary>
            /// The comparer is case-insensitive, so "docx" and "DocX" both find the Word icon.
            /// Related extensions share one resource, as JPG and JPEG do.
            /// </summary>
            private readonly IDictionary<string, string> _resourceNames =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "DOC", "item_icon_document_type_doc" },
                    { "DOCM", "item_icon_document_type_doc" },
                    { "DOCX", "item_icon_document_type_doc" },
                    { "DOT", "item_icon_document_type_doc" },
                    { "DOTX", "item_icon_document_type_doc" },
                    { "JPG", "item_icon_document_type_jpg" },
                    { "JPEG", "item_icon_document_type_jpg" },
                    { "PDF", "item_icon_document_type_pdf" },
                    { "PNG", "item_icon_document_type_png" },
                    { "PPT", "item_icon_document_type_ppt" },
                    { "PPTX", "item_icon_document_type_ppt" },
                    { "TXT", "item_icon_document_type_txt" },
                    { "URL", "item_icon_document_type_url" },
                    { "XLS", "item_icon_document_type_xls" },
                    { "XLSX", "item_icon_document_type_xls" },
                    { "XLT", "item_icon_document_type_xls" },
                    { "XLTX", "item_icon_document_type_xls" },
                };

            protected override string FallbackResourceName => "item_icon_document_type_unknown";

            protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(
                CrossCraftyIcon icon)
            {
                var fileType = icon.GetParameterOrDefault(0);
                // A null or empty file type fails this lookup. Unknown types use the
                // unknown-document icon.
                if (fileType != null && _resourceNames.TryGetValue(fileType, out var resourceName))
                    return ResourceIconDescriptor(resourceName);
                return FallbackResourceIconDescriptor;
            }
        }

        /// <summary>
        /// Has no per-type bundled icon, so every icon gets the duotone unknown-document resource
        /// marked as fallback. As a result, GetIconDescriptor asks for a remote icon whenever
        /// downloading is supported, whatever preferRemoteIcons says.
        /// </summary>
        public class CraftyFileDuotoneIconResolver : CraftyFileIconResolver
        {
            protected override string FallbackResourceName =>
                "item_icon_document_type_unknown_duotone";

            protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(
                CrossCraftyIcon icon)
            {
                return FallbackResourceIconDescriptor;
            }
        }
    }
}
