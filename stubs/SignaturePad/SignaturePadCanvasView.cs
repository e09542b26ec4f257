// Stand-in for Xamarin.Controls.SignaturePad (Android): the signature canvas view. A touch gesture (down, moves, up) is
// one stroke of points; the image is the strokes drawn as lines of the stroke width (black ink), cropped to the ink
// when asked, and encoded as PNG (transparent background) or JPEG (white background).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Xamarin.Controls
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg,
    }

    public class ImageConstructionSettings
    {
        // Space kept around the ink when the image is cropped.
        public float? Padding { get; set; }

        // Crop the image to the ink.
        public bool? ShouldCrop { get; set; }
    }

    public class SignaturePadCanvasView : View
    {
        const float StrokeWidth = 2f;
        const int InkColor = unchecked((int)0xFF000000);

        readonly List<List<PointF>> _strokes = new List<List<PointF>>();
        List<PointF> _currentStroke;

        public SignaturePadCanvasView(Context context)
            : base(context)
        {
        }

        public SignaturePadCanvasView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public SignaturePadCanvasView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        // The strokes drawn so far, each its points in order.
        public PointF[][] Strokes => _strokes.Select(s => s.ToArray()).ToArray();

        public bool IsBlank => _strokes.Count == 0;

        public void Clear()
        {
            _strokes.Clear();
            _currentStroke = null;
            Invalidate();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
            {
                return false;
            }
            var point = new PointF(e.GetX(), e.GetY());
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _currentStroke = new List<PointF> { point };
                    _strokes.Add(_currentStroke);
                    break;
                case MotionEventActions.Move:
                    _currentStroke?.Add(point);
                    break;
                case MotionEventActions.Up:
                    _currentStroke?.Add(point);
                    _currentStroke = null;
                    break;
                case MotionEventActions.Cancel:
                    _currentStroke = null;
                    break;
            }
            Invalidate();
            return true;
        }

        // The signature as a bitmap: the view's size, or cropped to the ink (keepAspectRatio keeps the ink's own
        // proportions, which a crop to the ink does anyway). Null when nothing is drawn.
        public Bitmap GetImage(bool shouldCrop = true, bool keepAspectRatio = true)
        {
            return Draw(shouldCrop, 0f, transparent: true);
        }

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, ImageConstructionSettings settings)
        {
            var bitmap = Draw(settings?.ShouldCrop ?? true, settings?.Padding ?? 5f, format == SignatureImageFormat.Png);
            if (bitmap == null)
            {
                return Task.FromResult<Stream>(null);
            }
            var stream = new MemoryStream();
            bitmap.Compress(format == SignatureImageFormat.Png ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, 100, stream);
            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }

        Bitmap Draw(bool crop, float padding, bool transparent)
        {
            var points = _strokes.SelectMany(s => s).ToList();
            if (points.Count == 0)
            {
                return null;
            }
            float left = 0, top = 0;
            int width = Width, height = Height;
            if (crop || width <= 0 || height <= 0)
            {
                left = points.Min(p => p.X) - padding;
                top = points.Min(p => p.Y) - padding;
                width = (int)Math.Ceiling(points.Max(p => p.X) + padding - left) + 1;
                height = (int)Math.Ceiling(points.Max(p => p.Y) + padding - top) + 1;
            }
            var pixels = new int[width * height];
            if (!transparent)
            {
                Array.Fill(pixels, unchecked((int)0xFFFFFFFF));
            }
            foreach (var stroke in _strokes)
            {
                for (int i = 0; i < stroke.Count; i++)
                {
                    var from = stroke[i];
                    var to = stroke[Math.Min(i + 1, stroke.Count - 1)];
                    DrawSegment(pixels, width, height, from.X - left, from.Y - top, to.X - left, to.Y - top);
                }
            }
            return Bitmap.CreateBitmap(pixels, width, height, Bitmap.Config.Argb8888);
        }

        // Inks every pixel whose centre lies within half the stroke width of the segment.
        static void DrawSegment(int[] pixels, int width, int height, float x0, float y0, float x1, float y1)
        {
            float half = StrokeWidth / 2f;
            int minX = Math.Max(0, (int)Math.Floor(Math.Min(x0, x1) - half)), maxX = Math.Min(width - 1, (int)Math.Ceiling(Math.Max(x0, x1) + half));
            int minY = Math.Max(0, (int)Math.Floor(Math.Min(y0, y1) - half)), maxY = Math.Min(height - 1, (int)Math.Ceiling(Math.Max(y0, y1) + half));
            float dx = x1 - x0, dy = y1 - y0, lengthSquared = dx * dx + dy * dy;
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    float px = x + 0.5f - x0, py = y + 0.5f - y0;
                    float t = lengthSquared == 0 ? 0 : Math.Clamp((px * dx + py * dy) / lengthSquared, 0, 1);
                    float ex = px - t * dx, ey = py - t * dy;
                    if (ex * ex + ey * ey <= half * half)
                    {
                        pixels[y * width + x] = InkColor;
                    }
                }
            }
        }
    }
}
