// Stand-in for the Android host API: SurfaceView and its holder (android.view.SurfaceHolder, Surface). The host has
// no compositor: a surface view keeps its holder's callbacks, but no surface is ever created for it, so the surface
// is not valid and no canvas can be locked (the callers then skip drawing).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    [Register("android/view/SurfaceView", DoNotGenerateAcw = true)]
    public partial class SurfaceView : View
    {
        public SurfaceView(Context context)
            : base(context)
        {
            Holder = new SurfaceHolder();
        }

        public SurfaceView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Holder = new SurfaceHolder();
        }

        public ISurfaceHolder Holder { get; }

        public bool ZOrderOnTop { get; private set; }

        public void SetZOrderOnTop(bool onTop)
        {
            ZOrderOnTop = onTop;
        }

        sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            readonly List<ISurfaceHolderCallback> _callbacks = new List<ISurfaceHolderCallback>();

            public Surface Surface { get; } = new Surface();

            public void AddCallback(ISurfaceHolderCallback callback)
            {
                _callbacks.Add(callback);
            }

            public Canvas LockCanvas() => null;

            public void UnlockCanvasAndPost(Canvas canvas)
            {
                throw new Java.Lang.IllegalStateException("Surface was not locked");
            }
        }
    }

    [Register("android/view/SurfaceHolder", "", "Android.Views.ISurfaceHolderInvoker")]
    public interface ISurfaceHolder : IJavaObject
    {
        Surface Surface { get; }

        void AddCallback(ISurfaceHolderCallback callback);

        Canvas LockCanvas();

        void UnlockCanvasAndPost(Canvas canvas);
    }

    [Register("android/view/SurfaceHolder$Callback", "", "Android.Views.ISurfaceHolderCallbackInvoker")]
    public interface ISurfaceHolderCallback : IJavaObject
    {
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);

        void SurfaceCreated(ISurfaceHolder holder);

        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    [Register("android/view/Surface", DoNotGenerateAcw = true)]
    public partial class Surface : Java.Lang.Object
    {
        public bool IsValid => false;
    }
}
