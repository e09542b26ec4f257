// Stand-in for the Android host API: android.graphics.pdf.PdfRenderer. The host has no PDF rasterizer: the renderer
// reads the document's page count and page sizes (MediaBox) from the file, and Render leaves the target bitmap as the
// caller prepared it (a blank page).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Android.OS;
using Android.Runtime;

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1,
        ForPrint = 2,
    }

    [Register("android/graphics/pdf/PdfRenderer", DoNotGenerateAcw = true)]
    public sealed class PdfRenderer : Java.Lang.Object
    {
        static readonly Regex PageObject = new Regex(@"/Type\s*/Page(?![a-zA-Z])");
        static readonly Regex MediaBox = new Regex(@"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]");

        readonly List<(int Width, int Height)> _pages = new List<(int, int)>();
        Page _openPage;

        public PdfRenderer(ParcelFileDescriptor input)
        {
            var text = System.Text.Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(input.Path));
            if (!text.StartsWith("%PDF-", StringComparison.Ordinal))
            {
                throw new Java.IO.IOException("file not in PDF format or corrupted");
            }
            var defaultBox = MediaBox.Match(text);
            foreach (Match page in PageObject.Matches(text))
            {
                var end = text.IndexOf("endobj", page.Index, StringComparison.Ordinal);
                var box = MediaBox.Match(end < 0 ? text.Substring(page.Index) : text.Substring(page.Index, end - page.Index));
                _pages.Add(Size(box.Success ? box : defaultBox));
            }
        }

        static (int, int) Size(Match box)
        {
            if (!box.Success)
            {
                return (612, 792);
            }
            double V(int i) => double.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture);
            return ((int)Math.Abs(V(3) - V(1)), (int)Math.Abs(V(4) - V(2)));
        }

        public int PageCount => _pages.Count;

        public Page OpenPage(int index)
        {
            if (_openPage != null)
            {
                throw new Java.Lang.IllegalStateException("Current page not closed");
            }
            if (index < 0 || index >= _pages.Count)
            {
                throw new Java.Lang.IllegalArgumentException("Invalid page index");
            }
            return _openPage = new Page(this, index, _pages[index]);
        }

        /// <summary>
        /// Android refuses to close while a page is open and rejects any later use after close, but
        /// here Close does nothing and the renderer keeps working.
        /// </summary>
        public void Close()
        {
        }

        [Register("android/graphics/pdf/PdfRenderer$Page", DoNotGenerateAcw = true)]
        public sealed class Page : Java.Lang.Object
        {
            PdfRenderer _renderer;

            internal Page(PdfRenderer renderer, int index, (int Width, int Height) size)
            {
                _renderer = renderer;
                Index = index;
                Width = size.Width;
                Height = size.Height;
            }

            public int Index { get; }

            public int Width { get; }

            public int Height { get; }

            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode)
            {
            }

            public void Close()
            {
                if (_renderer != null)
                {
                    _renderer._openPage = null;
                    _renderer = null;
                }
            }

            protected override void Dispose(bool disposing)
            {
                Close();
                base.Dispose(disposing);
            }
        }
    }
}

namespace Android.Graphics
{
    // A 3x3 transformation matrix; the stand-in keeps the scale that callers set.
    [Register("android/graphics/Matrix", DoNotGenerateAcw = true)]
    public partial class Matrix : Java.Lang.Object
    {
        public float ScaleX { get; private set; } = 1;

        public float ScaleY { get; private set; } = 1;

        public void SetScale(float sx, float sy)
        {
            ScaleX = sx;
            ScaleY = sy;
        }
    }
}
