/*
 * Android document factory: CreatePdfDocument is the hook the base factory calls for PDF files,
 * and it returns a nested document class. That class implements the base's page-count and
 * page-render hooks with the platform PdfRenderer, rasterizing single pages into JPEG files.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using VelreRa.Storage;
using DorvaLin.Core.DSL.ViewModel.Features.Documents;
using DorvaLin.Core.Storage.Files;
using File = Java.IO.File;

namespace DorvaLin.Android.Core.Features.Documents
{
    public class CrossDocumentFactory : CrossDocumentFactoryBase
    {
        public CrossDocumentFactory(IStorageItemRepository storageItemRepository) : base(storageItemRepository) { }

        protected override ICrossDocument CreatePdfDocument(ICrossPlatformFile documentFile, ICrossPlatformFolder renderTargetFolder)
        {
            return new CrossPdfDocument(documentFile, renderTargetFolder);
        }
        
        /// <summary>
        /// Renders PDF pages with the platform PdfRenderer. The file is opened for each page count
        /// or page read and closed again after it.
        /// </summary>
        private class CrossPdfDocument : CrossDocumentBase
        {
            public override CrossDocumentFormat Format => CrossDocumentFormat.Pdf;
            
            public CrossPdfDocument(ICrossPlatformFile documentFile, ICrossPlatformFolder renderTargetFolder) :
                base(documentFile, renderTargetFolder)
            {
            }

            private PdfRenderer LoadPdfRenderer()
            {
                // The descriptor is handed to the renderer, which closes it when the renderer is
                // closed.
                return new PdfRenderer(ParcelFileDescriptor.Open(new File(base.File.Path), ParcelFileMode.ReadOnly));
            }

            /// <summary>
            /// The count is read before the finally closes the renderer, so the already-completed
            /// task holds a plain int.
            /// </summary>
            protected override Task<int> ReadPageCountAsync()
            {
                var pdfRenderer = LoadPdfRenderer();
                try
                {
                    return Task.FromResult(pdfRenderer.PageCount);
                }
                finally
                {
                    pdfRenderer.Close();
                }
            }
            
            protected override async Task RenderPageAsync(int pageIndex, int renderWidth, ICrossPlatformFile targetImageFile)
            {
                var pdfRenderer = LoadPdfRenderer();
                using (var pageRenderer = pdfRenderer.OpenPage(pageIndex))
                {
                    try
                    {
                        // The scale fits the page to the requested width. For example, a 540×720
                        // page at renderWidth 1080 gives scale 2.0 and a bitmap height of 1440;
                        // fractional heights are truncated.
                        var scale = (double)renderWidth / pageRenderer.Width;
                        var targetBitmapHeight = (int)(pageRenderer.Height * scale);
                        
                        var targetBitmap = Bitmap.CreateBitmap(renderWidth, targetBitmapHeight, Bitmap.Config.Argb8888);
                        // A new ARGB bitmap starts transparent and JPEG has no alpha, so unpainted
                        // areas are erased to white first.
                        targetBitmap.EraseColor(Color.White);
                        
                        var matrix = new Matrix();
                        // The matrix maps page coordinates onto bitmap pixels; the null
                        // destination rectangle means the whole bitmap.
                        matrix.SetScale((float)scale, (float)scale);

                        pageRenderer.Render(targetBitmap, null, matrix, PdfRenderMode.ForDisplay);
                        
                        using (var outputStream = await targetImageFile.GetWritableStreamAsync())
                        {
                            // Quality 85 on the 0–100 JPEG scale.
                            await targetBitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 85, outputStream);
                        }
                    }
                    finally
                    {
                        // The page is closed before its renderer, because PdfRenderer does not
                        // allow closing with a page still open.
                        pageRenderer.Close();
                        pdfRenderer.Close();
                    }
                }
            }
        }
    }
}
