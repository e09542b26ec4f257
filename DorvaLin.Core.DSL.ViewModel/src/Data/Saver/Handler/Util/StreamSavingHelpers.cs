using System;
using VelreRa.Data;
using VelreRa.Storage;
using JetBrains.Annotations;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util {
   public static class StreamSavingHelpers {
      /// <summary>
      /// Resolve the MIME type for the given <see cref="IStreamProvider"/>.
      /// </summary>
      /// <param name="streamProvider">
      /// The <see cref="IStreamProvider"/> instance to resolve MIME type for.
      /// </param>
      /// <returns>
      /// The MIME type value.
      /// </returns>
      [NotNull]
      public static string ResolveMimeType([NotNull] IStreamProvider streamProvider) {
         // Providers without a MIME type, or with a null or empty one, fall back to the generic
         // binary type.
         var mimeType = (streamProvider as IStreamProviderWithMimeType)?.MimeType;
         if (string.IsNullOrEmpty(mimeType)) {
            mimeType = "application/octet-stream";
         }

         // HTML content is reported as plain text; the exact, case-sensitive "text/html" is the
         // only value rewritten.
         if (string.Equals(mimeType, "text/html")) {
            mimeType = "text/plain";
         }

         return mimeType;
      }

      /// <summary>
      /// Resolve the extension for the given <see cref="IStreamProvider"/>.
      /// </summary>
      /// <param name="streamProvider">
      /// The <see cref="IStreamProvider"/> instance to resolve extension for.
      /// </param>
      /// <returns>
      /// The extension value.
      /// </returns>
      [NotNull]
      public static string ResolveExtension([NotNull] IStreamProvider streamProvider) {
         // A file provider's own extension wins, even when it is null (returned as empty), and the
         // MIME lookup is then skipped.
         var fsp = streamProvider as IFileStreamProvider;
         if (fsp != null) {
            return fsp.Extension ?? string.Empty;
         }

         var spwmt = streamProvider as IStreamProviderWithMimeType;
         if (spwmt != null && !string.IsNullOrEmpty(spwmt.MimeType) && MimeTypes.TryGetExtensionForMimeType(spwmt.MimeType, out var extension)) {
            return extension;
         }

         // Never returns null; callers get an empty string when no extension can be found.
         return string.Empty;
      }
   }
}
