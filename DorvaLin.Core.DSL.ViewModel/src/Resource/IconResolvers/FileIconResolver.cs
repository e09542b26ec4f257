/*
 * Resolves file icons from the file type given in the icon's first parameter. The nested Classic
 * or Duotone subclass supplies the local resource name. When downloading is allowed, the shared
 * base may switch to a remote icon, which this class offers only for types in the remote set.
 * LoadRemoteIconAsync then fetches the matching image from the backend at the requested size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers {
    public abstract class FileIconResolver : IconResolver {
        // Attention: If someone updates this list on the server, we need to update it here as well.
        // ReSharper disable StringLiteralTypo
        private readonly HashSet<string> _remoteFileTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            @"BMP",
            @"DOC",
            @"DOCM",
            @"DOCX",
            @"DOT",
            @"DOTX",
            @"JPG",
            @"JPEG",
            @"MERLIN",
            @"PDF",
            @"PNG",
            @"PPT",
            @"PPTX",
            @"TXT",
            @"XLS",
            @"XLSM",
            @"XLSX",
            @"XLT",
            @"XLTX",
            @"ZIP"
        };

        // ReSharper restore StringLiteralTypo

        public override SpecialIconImageDelegate GetSpecialImageDelegate(Framework.Common.Resources.Icons.CrossIcon icon) => null;

        public override (bool IsRemoteIconAvailable, string IconCacheKey) GetRemoteIconDescription(Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) {
            var fileType = icon.GetParameterOrDefault(0);
            if (!_remoteFileTypes.Contains(fileType))
                return (false, null);
            // The key combines the lower-cased type and the pixel size, so "PDF" at 48 gives
            // "file_pdf_48.png" and each size is cached separately.
            return (true, $@"file_{fileType.ToLowerInvariant()}_{iconPixelSize}.png");
        }

        public override async Task<Stream> LoadRemoteIconAsync(IBackend backend, Framework.Common.Resources.Icons.CrossIcon icon, int iconPixelSize) {
            var fileType = icon.GetParameterOrDefault(0);
            // Requests a square image by passing the same size for width and height.
            var iconInformation = await backend.GetFileTypeIcon(fileType, iconPixelSize, iconPixelSize, null);
            return iconInformation.Stream;
        }

        public class FileClassicIconResolver : FileIconResolver {
            /// <summary>
            /// Keys are case-insensitive, and several extensions share one resource: DOC, DOCM,
            /// DOCX, DOT and DOTX all map to the same doc icon.
            /// </summary>
            private readonly IDictionary<string, string> _resourceNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                {@"DOC", @"item_icon_document_type_doc"},
                {@"DOCM", @"item_icon_document_type_doc"},
                {@"DOCX", @"item_icon_document_type_doc"},
                {@"DOT", @"item_icon_document_type_doc"},
                {@"DOTX", @"item_icon_document_type_doc"},
                {@"JPG", @"item_icon_document_type_jpg"},
                {@"JPEG", @"item_icon_document_type_jpg"},
                {@"PDF", @"item_icon_document_type_pdf"},
                {@"PNG", @"item_icon_document_type_png"},
                {@"PPT", @"item_icon_document_type_ppt"},
                {@"PPTX", @"item_icon_document_type_ppt"},
                {@"TXT", @"item_icon_document_type_txt"},
                {@"URL", @"item_icon_document_type_url"},
                {@"XLS", @"item_icon_document_type_xls"},
                {@"XLSX", @"item_icon_document_type_xls"},
                {@"XLT", @"item_icon_document_type_xls"},
                {@"XLTX", @"item_icon_document_type_xls"}
            };

            public override string FallbackResourceName => @"item_icon_document_type_unknown";

            public override (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon) {
                var fileType = icon.GetParameterOrDefault(0);
                // Types missing from the table, such as ZIP or BMP, fall back to the
                // unknown-document icon with IsFallback set, which lets the base logic try a
                // remote icon for them.
                return _resourceNames.TryGetValue(fileType, out var result) ? (result, false) : (FallbackResourceName, true);
            }
        }

        public class FileDuotoneIconResolver : FileIconResolver {
            public override string FallbackResourceName => @"item_icon_document_type_unknown_duotone";

            /// <summary>
            /// Always reports the fallback. When downloading is supported, every type in the remote
            /// set gets a remote icon and all other types show the unknown duotone icon.
            /// </summary>
            public override (string ResourceName, bool IsFallback) GetResourceIconDescription(Framework.Common.Resources.Icons.CrossIcon icon) => (FallbackResourceName, true);
        }
    }
}
