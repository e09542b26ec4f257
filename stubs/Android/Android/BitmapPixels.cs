// Stand-in for the Android host API: android.graphics.Bitmap's pixels. A bitmap holds ARGB pixels; decoding and
// encoding (BitmapFactory, Compress) go through SkiaSharp's codecs (PNG, JPEG, WebP); scaling resamples the pixels
// (bilinear when filtered, nearest otherwise); a canvas over a bitmap draws bitmaps onto its pixels (source over).
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed partial class Bitmap
    {
        [Register("android/graphics/Bitmap$CompressFormat", DoNotGenerateAcw = true)]
        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(string name, SKEncodedImageFormat format)
            {
                Name = name;
                Format = format;
            }

            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG", SKEncodedImageFormat.Jpeg);

            public static CompressFormat Png { get; } = new CompressFormat("PNG", SKEncodedImageFormat.Png);

            /// <summary>
            /// Only these three formats exist in this stub; Android also has WebpLossy and
            /// WebpLossless.
            /// </summary>
            public static CompressFormat Webp { get; } = new CompressFormat("WEBP", SKEncodedImageFormat.Webp);

            internal string Name { get; }

            internal SKEncodedImageFormat Format { get; }

            public override string ToString() => Name;
        }

        // Writes the bitmap to the stream in the format; quality 0-100 (PNG ignores it). False if it can't be encoded.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (quality < 0 || quality > 100)
            {
                throw new Java.Lang.IllegalArgumentException("quality must be 0..100");
            }
            if (_recycled)
            {
                throw new Java.Lang.IllegalStateException("Can't compress a recycled bitmap");
            }
            using (var skBitmap = ToSkBitmap())
            using (var image = SKImage.FromBitmap(skBitmap))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                return true;
            }
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
        {
            return Task.Run(() => Compress(format, quality, stream));
        }

        // Fills every pixel with the colour.
        public void EraseColor(int color)
        {
            // No check for an immutable or recycled bitmap is made, unlike Android, whose
            // EraseColor throws IllegalStateException for either.
            Array.Fill(Pixels, color);
        }

        // A bitmap of the image's pixels at the decoded size (width, height), or of that size without pixels when the
        // host's codecs can't read the image.
        internal static Bitmap Decode(byte[] bytes, int width, int height)
        {
            var bitmap = new Bitmap(width, height, Config.Argb8888);
            var bounds = SKBitmap.DecodeBounds(bytes);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return bitmap;
            }
            using (var decoded = SKBitmap.Decode(bytes, new SKImageInfo(bounds.Width, bounds.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul)))
            {
                if (decoded == null)
                {
                    return bitmap;
                }
                var pixels = FromSkBitmap(decoded);
                if (decoded.Width == width && decoded.Height == height)
                {
                    bitmap._pixels = pixels;
                }
                else
                {
                    Resample(pixels, decoded.Width, decoded.Height, bitmap.Pixels, width, height, true);
                }
            }
            return bitmap;
        }

        // Draws the source's pixels onto this bitmap with their top left corner at (left, top).
        internal void Draw(Bitmap source, int left, int top)
        {
            if (source._pixels == null)
            {
                return;
            }
            var target = Pixels;
            for (int y = Math.Max(0, -top); y < source.Height && y + top < Height; y++)
            {
                for (int x = Math.Max(0, -left); x < source.Width && x + left < Width; x++)
                {
                    int i = (y + top) * Width + x + left;
                    target[i] = SourceOver(source._pixels[y * source.Width + x], target[i]);
                }
            }
        }

        static int SourceOver(int src, int dst)
        {
            int sa = (src >> 24) & 0xFF;
            if (sa == 0xFF)
            {
                return src;
            }
            if (sa == 0)
            {
                return dst;
            }
            int da = (dst >> 24) & 0xFF;
            int outA = sa + da * (255 - sa) / 255;
            int Channel(int shift)
            {
                int s = (src >> shift) & 0xFF, d = (dst >> shift) & 0xFF;
                return outA == 0 ? 0 : (s * sa + d * da * (255 - sa) / 255) / outA;
            }
            return outA << 24 | Channel(16) << 16 | Channel(8) << 8 | Channel(0);
        }

        static void Resample(int[] src, int srcWidth, int srcHeight, int[] dst, int dstWidth, int dstHeight, bool filter)
        {
            for (int y = 0; y < dstHeight; y++)
            {
                double sy = (y + 0.5) * srcHeight / dstHeight - 0.5;
                for (int x = 0; x < dstWidth; x++)
                {
                    double sx = (x + 0.5) * srcWidth / dstWidth - 0.5;
                    if (!filter)
                    {
                        int nx = Math.Clamp((int)Math.Round(sx), 0, srcWidth - 1), ny = Math.Clamp((int)Math.Round(sy), 0, srcHeight - 1);
                        dst[y * dstWidth + x] = src[ny * srcWidth + nx];
                        continue;
                    }
                    int x0 = Math.Clamp((int)Math.Floor(sx), 0, srcWidth - 1), y0 = Math.Clamp((int)Math.Floor(sy), 0, srcHeight - 1);
                    int x1 = Math.Min(x0 + 1, srcWidth - 1), y1 = Math.Min(y0 + 1, srcHeight - 1);
                    double fx = Math.Clamp(sx - x0, 0, 1), fy = Math.Clamp(sy - y0, 0, 1);
                    int p00 = src[y0 * srcWidth + x0], p10 = src[y0 * srcWidth + x1], p01 = src[y1 * srcWidth + x0], p11 = src[y1 * srcWidth + x1];
                    int value = 0;
                    for (int shift = 0; shift < 32; shift += 8)
                    {
                        double top = ((p00 >> shift) & 0xFF) * (1 - fx) + ((p10 >> shift) & 0xFF) * fx;
                        double bottom = ((p01 >> shift) & 0xFF) * (1 - fx) + ((p11 >> shift) & 0xFF) * fx;
                        value |= ((int)Math.Round(top * (1 - fy) + bottom * fy) & 0xFF) << shift;
                    }
                    dst[y * dstWidth + x] = value;
                }
            }
        }

        SKBitmap ToSkBitmap()
        {
            var skBitmap = new SKBitmap(new SKImageInfo(Width, Height, SKColorType.Bgra8888, SKAlphaType.Unpremul));
            var pixels = Pixels;
            var bytes = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                int argb = pixels[i];
                bytes[i * 4] = (byte)argb;
                bytes[i * 4 + 1] = (byte)(argb >> 8);
                bytes[i * 4 + 2] = (byte)(argb >> 16);
                bytes[i * 4 + 3] = (byte)(argb >> 24);
            }
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, skBitmap.GetPixels(), bytes.Length);
            return skBitmap;
        }

        // The pixels of a decoded BGRA, unpremultiplied bitmap.
        static int[] FromSkBitmap(SKBitmap decoded)
        {
            var bytes = new byte[decoded.Width * decoded.Height * 4];
            System.Runtime.InteropServices.Marshal.Copy(decoded.GetPixels(), bytes, 0, bytes.Length);
            var pixels = new int[decoded.Width * decoded.Height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = bytes[i * 4] | bytes[i * 4 + 1] << 8 | bytes[i * 4 + 2] << 16 | bytes[i * 4 + 3] << 24;
            }
            return pixels;
        }
    }

    public partial class Canvas
    {
        // The bitmap this canvas draws into, if it was made over one.
        Bitmap _target;
    }
}
