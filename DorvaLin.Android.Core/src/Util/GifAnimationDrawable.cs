/*
 * Builds an AnimationDrawable from a GIF stream. The constructor decodes only the first frame,
 * which fixes the size and makes the drawable usable at once. It then decodes the rest either on a
 * Java thread or inline. Each later frame is added on the main thread through its looper, and
 * Decoded is set there after the last frame.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Java.Lang;
using System.IO;
using Thread = Java.Lang.Thread;

namespace DorvaLin.Android.Core.Util
{
    public sealed class GifAnimationDrawable : AnimationDrawable
    {
        private GifDecoder _gifDecoder;
        private Bitmap _tempBitmap;

        private readonly int _width;
        private readonly int _height;

        /// <summary>
        /// False when the first frame could not be decoded; the drawable then has no frames and
        /// zero size.
        /// </summary>
        public bool Available { get; }
        public bool Decoded { get; private set; }

        public override int MinimumHeight => _height;

        public override int MinimumWidth => _width;

        public override int IntrinsicHeight => _height;

        public override int IntrinsicWidth => _width;


        public GifAnimationDrawable(Stream inputStream) : this(inputStream, false)
        {
        }

        public GifAnimationDrawable(Stream inputStream, bool inline)
        {
            // Wraps unbuffered input in a 32 KB buffer before the decoder reads it.
            if (!(inputStream is BufferedStream))
                inputStream = new BufferedStream(inputStream, 32768);

            Decoded = false;
            _gifDecoder = new GifDecoder();
            _gifDecoder.Read(inputStream);
            _tempBitmap = _gifDecoder.GetFrame(0);
            if (_tempBitmap == null)
                return;

            _height = _tempBitmap.Height;
            _width = _tempBitmap.Width;

            AddFrame(new BitmapDrawable(_tempBitmap), _gifDecoder.GetDelay(0));

            // Plays once when the decoder reports a nonzero loop count.
            OneShot = _gifDecoder.LoopCount != 0;

            Available = true;
            this.SetVisible(true, true);

            // When inline is true, every frame is decoded on the calling thread before the
            // constructor returns.
            Runnable runnable = new Runnable(this.Load);
            if (inline)
                runnable.Run();
            else
                new Thread(runnable).Start();
        }

        private void Load()
        {
            _gifDecoder.Complete();
            var n = _gifDecoder.FrameCount;
            for (var i = 1; i < n; i++)
            {
                _tempBitmap = _gifDecoder.GetFrame(i);
                var delay = _gifDecoder.GetDelay(i);
                var frame = new BitmapDrawable(_tempBitmap);
                // frame and delay are declared inside the loop, so each posted lambda keeps its
                // own values. Posts from one thread run in order, so frames are added in GIF order
                // and Decoded is set only after all of them.
                RunOnMainThread(() => AddFrame(frame, delay));
            }

            RunOnMainThread(() => Decoded = true);
            _gifDecoder = null;
        }

        private static void RunOnMainThread(System.Action action)
        {
            // Runs directly when already on the main looper, as in an inline decode started on the
            // UI thread.
            if (Looper.MainLooper.Equals(Looper.MyLooper()))
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }
    }
}
