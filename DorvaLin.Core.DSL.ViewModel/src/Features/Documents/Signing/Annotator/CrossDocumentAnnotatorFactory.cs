/*
 * Picks an annotator for a document and, for PDFs, draws handwritten signature strokes onto a page
 * and writes the result out. The nested PdfDocumentAnnotator opens the PDF in modify mode on the
 * first call to IsEditableAsync or AddSignatureAsync and keeps it in _pdfDocument, which the other
 * methods share. AddSignatureAsync checks the page index and the signature rectangle.
 * InsertSignature then measures the strokes' extent, scales each stroke into a rectangle given as
 * fractions of the page bounds, and draws it. SaveAsync writes only a document that an earlier
 * call opened, and Dispose closes it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using DorvaLin.Core.Framework.Common.Geometry;
using CrossSize = DorvaLin.Core.Framework.Common.Geometry.CrossSize;
using CrossPath = DorvaLin.Core.Framework.Common.Geometry.CrossPath;
using CrossRect = PdfSharpCore.Pdf.PdfRectangle;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.Annotator
{
    public class CrossDocumentAnnotatorFactory : ICrossDocumentAnnotatorFactory
    {
        /// <summary>
        /// Only the PDF format gets an annotator; every other format throws instead of returning
        /// null.
        /// </summary>
        public ICrossDocumentAnnotator Create(ICrossDocument document)
        {
            if (document.Format == CrossDocumentFormat.Pdf)
            {
                return new PdfDocumentAnnotator(document);
            }

            throw new CrossDocumentAnnotationException("Unsupported document format.");
        }
        
        internal class PdfDocumentAnnotator : ICrossDocumentAnnotator, IDisposable
        {
            private readonly ICrossDocument _document;

            public PdfDocumentAnnotator(ICrossDocument document)
            {
                _document = document;
            }

            /// <summary>
            /// Stays null until the first call that needs the document, so a stream is read once
            /// per annotator.
            /// </summary>
            private PdfDocument _pdfDocument;

            public async Task<bool> IsEditableAsync()
            {
                if (_pdfDocument == null) _pdfDocument = await OpenPdfAsync();
                
                var message = string.Empty;
                // All three checks must pass; the reason CanSave fills into the message is thrown
                // away.
                return !_pdfDocument.IsReadOnly && _pdfDocument.SecuritySettings.PermitModifyDocument &&
                       _pdfDocument.CanSave(ref message);
            }

            public async Task AddSignatureAsync(int pageIndex, DocumentSignature signature)
            {
                if (_pdfDocument == null) _pdfDocument = await OpenPdfAsync();
                
                // Page indexes are zero-based, so a three-page file accepts 0, 1 or 2.
                if (pageIndex < 0 || pageIndex >= _pdfDocument.PageCount)
                {
                    throw new CrossDocumentAnnotationException($"Invalid page number {pageIndex} specified, file has {_pdfDocument.PageCount} pages.");
                }
                
                // The rectangle holds fractions of the page bounds, so without it the strokes
                // cannot be placed or scaled.
                if (!signature.Rect.HasValue)
                {
                    throw new CrossDocumentAnnotationException("Signature dimensions not defined.");
                }
            
                var page = _pdfDocument.Pages[pageIndex];
                try
                {
                    // The inner catch wraps any drawing failure with the page index and keeps the
                    // cause as the inner exception, while the finally closes the page on success
                    // and failure alike.
                    try
                    {
                        InsertSignature(page, signature);
                    }
                    catch (Exception e)
                    {
                        throw new CrossDocumentAnnotationException($"Failed inserting signature into page {pageIndex}.", e);
                    }
                }
                finally
                {
                    page.Close();
                }
            }

            private async Task<PdfDocument> OpenPdfAsync()
            {
                // Reading and parsing the file run off the main thread.
                await VelreRa.Extensions.AwaitExtensions.SwitchOffMainThreadAsync();
                
                using (var stream = await _document.File.ReadStreamAsync())
                {
                    return PdfSharpCore.Pdf.IO.PdfReader.Open(stream, PdfDocumentOpenMode.Modify);
                }
            }

            private void InsertSignature(PdfPage page, DocumentSignature signature)
            {
                var pdfBounds = GetPdfBounds(page);
                var strokeBounds = GetSize(signature.Strokes);
                // The fractions scale by the page bounds, so a width of 0.25 on a 600-point-wide
                // page gives a 150-point-wide signature.
                var annotationSize = new CrossSize(signature.Rect.Value.Width * pdfBounds.Width, signature.Rect.Value.Height * pdfBounds.Height);
                // The left and top fractions are measured from the bounds' lower corner, so a left
                // of 0.1 with X1 at 0 on a 600-point page starts the signature at x = 60.
                var annotationOffset = new CrossPoint(
                    (double)pdfBounds.X1 + signature.Rect.Value.Left * pdfBounds.Width, 
                    pdfBounds.Y1 + signature.Rect.Value.Top * pdfBounds.Height);
                // Black pen, two points wide.
                var pen = new PdfSharpCore.Drawing.XPen(PdfSharpCore.Drawing.XColor.FromArgb(0x00, 0x00, 0x00), 2);

                using (var xGraphics = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page))
                {
                    foreach (var crossPath in signature.Strokes)
                    {
                        // Each stroke is drawn as its own curve, so separate strokes are never
                        // joined to one another.
                        xGraphics.DrawCurve(pen, TransformStroke(crossPath, annotationOffset, strokeBounds, annotationSize));
                    }
                }
            }

            private CrossRect GetPdfBounds(PdfPage page)
            {
                // The crop box wins when set, otherwise the full page size from the origin is
                // used.
                if (!page.CropBox.IsEmpty)
                {
                    return page.CropBox;
                }

                return new CrossRect(new PdfSharpCore.Drawing.XPoint(0d, 0d), new PdfSharpCore.Drawing.XSize(page.Width.Value, page.Height.Value));
            }

            /// <summary>
            /// Measures how far the strokes spread by taking the smallest and largest start point
            /// and line segment end on each axis; other segment kinds add nothing.
            /// </summary>
            private CrossSize GetSize(System.Collections.Generic.IReadOnlyList<CrossPath> paths)
            {
                var minX = double.MaxValue;
                var minY = double.MaxValue;
                var maxX = 0d;
                var maxY = 0d;

                foreach (var path in paths)
                {
                    minX = Math.Min(minX, path.Start.X);
                    minY = Math.Min(minY, path.Start.Y);
                    maxX = Math.Max(maxX, path.Start.X);
                    maxY = Math.Max(maxY, path.Start.Y);

                    foreach (var segment in path.Segments)
                    {
                        if (segment is CrossPath.CrossPathLineSegment line)
                        {
                            minX = Math.Min(minX, line.End.X);
                            minY = Math.Min(minY, line.End.Y);
                            maxX = Math.Max(maxX, line.End.X);
                            maxY = Math.Max(maxY, line.End.Y);
                        }
                    }
                }

                return new CrossSize(maxX - minX, maxY - minY);
            }

            /// <summary>
            /// Multiplies each raw stroke coordinate by the ratio of target size to measured
            /// extent, then adds the offset.
            /// </summary>
            private PdfSharpCore.Drawing.XPoint[] TransformStroke(CrossPath path, CrossPoint offset, CrossSize initialSize, CrossSize finalSize)
            {
                // One slot for the start point and one for each segment end.
                var points = new PdfSharpCore.Drawing.XPoint[path.Segments.Count + 1];

                // An extent 200 wide drawn into 150 points gives a scale of 0.75, and a zero
                // extent collapses that axis onto the offset.
                var scaleX = initialSize.Width > 0 ? finalSize.Width / initialSize.Width : 0d;
                var scaleY = initialSize.Height > 0 ? finalSize.Height / initialSize.Height : 0d;
                points[0] = new PdfSharpCore.Drawing.XPoint(
                    offset.X + (double) path.Start.X * scaleX,
                    (double) offset.Y + path.Start.Y * scaleY);

                for (var i = 0; i < path.Segments.Count; i++)
                {
                    if (path.Segments[i] is CrossPath.CrossPathLineSegment segment)
                    {
                        points[i + 1] = new PdfSharpCore.Drawing.XPoint(
                            (double) offset.X + segment.End.X * scaleX,
                            (double) offset.Y + segment.End.Y * scaleY);
                    }
                }

                return points;
            }

            public async Task SaveAsync(ICrossPlatformFile targetFile)
            {
                // If no call opened the document, nothing is written and the target file is left
                // untouched.
                if (_pdfDocument != null)
                {
                    await VelreRa.Extensions.AwaitExtensions.SwitchOffMainThreadAsync();

                    using (var outputStream = await targetFile.GetWritableStreamAsync())
                    {
                        // Passing false leaves the stream open, so the using block is what closes
                        // it.
                        _pdfDocument.Save(outputStream, false);
                    }
                }
            }
            
            public void Dispose()
            {
                // Clearing the field makes any later call open the file again instead of using the
                // closed document.
                _pdfDocument?.Close();
                _pdfDocument = null;
            }
        }
    }
}
