// Stand-in for the Android host API: android.graphics.BitmapFactory. The stand-in Bitmap keeps a size, not pixels, so
// decoding reads the image's size from its header (PNG, JPEG, GIF, BMP, WebP) and makes a bitmap of that size
// (scaled down by InSampleSize); bytes that are no image give null, as on Android. InJustDecodeBounds gives only the size.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics
{
    [Register("android/graphics/BitmapFactory", DoNotGenerateAcw = true)]
    public class BitmapFactory : Java.Lang.Object
    {
        [Register("android/graphics/BitmapFactory$Options", DoNotGenerateAcw = true)]
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public int InDensity { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            return File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return Decode(bytes, opts);
        }

        /// <summary>
        /// Android scales a decoded resource bitmap from the resource's density to the display's
        /// density. This stub keeps the size read from the header and changes it only by
        /// InSampleSize.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            using (var stream = res.OpenRawResource(id))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return Decode(memory.ToArray(), opts);
            }
        }

        public static async Task<Bitmap> DecodeStreamAsync(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                return Decode(memory.ToArray(), null);
            }
        }

        static Bitmap Decode(byte[] bytes, Options opts)
        {
            var size = ReadSize(bytes);
            if (size == null)
            {
                if (opts != null)
                {
                    opts.OutWidth = opts.OutHeight = -1;
                }
                return null;
            }
            // The sample size divides the size exactly here, while Android first rounds it down to
            // a power of two. With a width of 300 and a sample of 3, this stub gives 100, but
            // Android uses 2 and gives 150.
            int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
            int width = Math.Max(1, size.Value.Width / sample), height = Math.Max(1, size.Value.Height / sample);
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }
            }
            return Bitmap.Decode(bytes, width, height);
        }

        static (int Width, int Height)? ReadSize(byte[] b)
        {
            int Be16(int i) => b[i] << 8 | b[i + 1];
            int Be32(int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
            int Le16(int i) => b[i] | b[i + 1] << 8;
            int Le32(int i) => b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24;

            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                return (Be32(16), Be32(20));
            }
            if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            {
                return (Le16(6), Le16(8));
            }
            if (b.Length >= 26 && b[0] == 'B' && b[1] == 'M')
            {
                return (Math.Abs(Le32(18)), Math.Abs(Le32(22)));
            }
            if (b.Length >= 30 && b[0] == 'R' && b[1] == 'I' && b[8] == 'W' && b[9] == 'E' && b[12] == 'V' && b[13] == 'P' && b[14] == '8')
            {
                switch ((char)b[15])
                {
                    case ' ':
                        return (Le16(26) & 0x3FFF, Le16(28) & 0x3FFF);
                    case 'L':
                        return (1 + ((b[22] & 0x3F) << 8 | b[21]), 1 + ((b[24] & 0x0F) << 10 | b[23] << 2 | (b[22] & 0xC0) >> 6));
                    case 'X':
                        return (1 + (b[24] | b[25] << 8 | b[26] << 16), 1 + (b[27] | b[28] << 8 | b[29] << 16));
                }
            }
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length && b[i] == 0xFF)
                {
                    int marker = b[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        return (Be16(i + 7), Be16(i + 5));
                    }
                    i += 2 + Be16(i + 2);
                }
            }
            return null;
        }
    }
}
