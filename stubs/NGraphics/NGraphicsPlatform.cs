// Stand-in for the NGraphics platform entry (IPlatform, images, the native-canvas wrapper) that the Android part calls; it renders nothing.
using System.IO;

namespace NGraphics
{
    public static class NGraphicsPlatform
    {
        public static IPlatform Current { get; private set; }

        public static void Initialize()
        {
            if (Current == null)
                Current = new StreamImagePlatform();
        }

        /// <summary>
        /// Recording canvas over a platform's native canvas, which it keeps but does not draw on.
        /// </summary>
        public class CanvasCanvas : Canvas
        {
            public CanvasCanvas(object nativeCanvas)
            {
                NativeCanvas = nativeCanvas;
            }

            public object NativeCanvas { get; }
        }

        private class StreamImagePlatform : IPlatform
        {
            public IImage LoadImage(Stream stream)
            {
                // As Android's BitmapFactory.DecodeStream: no stream (a resource the app lacks) gives an empty image.
                if (stream == null)
                    return new StreamImage(null);
                using (var buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    return new StreamImage(buffer.ToArray());
                }
            }
        }

        private class StreamImage : IImage
        {
            public StreamImage(byte[] data)
            {
                Data = data;
            }

            public byte[] Data { get; }
        }
    }
}
