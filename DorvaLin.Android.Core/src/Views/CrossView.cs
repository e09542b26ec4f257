/*
 * Wraps Android views in cross-platform view objects that the shared layout code can measure, lay
 * out and query for size and visibility. Create picks a wrapper by view type, and CreateHolder
 * builds a FrameLayout holder whose single content view can be swapped. Every wrapper's Measure
 * first calls the OnBeforeMeasure hook, then runs the native measure with the converted specs and
 * reports the measured size converted back through the view's Context. The holder keeps the last
 * spec it saw and passes it to new content, and it copies the content's visibility and filler
 * flag.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Android.Core.Views
{
    public static class CrossView
    {
        /// <summary>
        /// Callers get the interface only; the concrete wrapper is chosen by CreateCrossView.
        /// </summary>
        public static ICrossView<View> Create(View view, string name = null)
        {
            return CreateCrossView(view, name);
        }

        private static CrossViewBase CreateCrossView(View view, string name = null)
        {
            // The is test also matches subclasses, so any LayoutableContainerView gets the wrapper
            // that forwards the size spec; every other view gets the plain native wrapper.
            if (view is LayoutableContainerView layoutableContainerView)
                return new CrossLayoutableContainerView(layoutableContainerView, name);

            return new CrossNativeView(view, name);
        }

        public static ICrossHolderView<View> CreateHolder(Context context, string name = null)
        {
            return new CrossHolderView(context, name);
        }

        private sealed class CrossLayoutableContainerView : CrossViewBase
        {
            private readonly LayoutableContainerView _layoutableContainerView;

            public CrossLayoutableContainerView(LayoutableContainerView view, string name)
                : base(view, name)
            {
                _layoutableContainerView = view;
            }

            /// <summary>
            /// Runs inside Measure just before the native measure pass, so the container already
            /// holds the cross-platform spec when it receives the converted native MeasureSpec.
            /// </summary>
            internal override void OnBeforeMeasure(CrossSizeSpec sizeSpec)
            {
                base.OnBeforeMeasure(sizeSpec);
                _layoutableContainerView.SetNextMeasureSizeSpec(sizeSpec);
            }
        }

        private sealed class CrossNativeView : CrossViewBase
        {
            public CrossNativeView(View view, string name)
                : base(view, name)
            {
            }
        }

        private sealed class CrossHolderView : CrossViewBase, ICrossHolderView<View>
        {
            private CrossViewBase _contentView;
            /// <summary>
            /// Last spec handed to this holder, replayed onto content set between measure passes so
            /// new content is primed the same way; before the first measure it holds its default
            /// value.
            /// </summary>
            private CrossSizeSpec _lastSizeSpec;

            public CrossHolderView(Context context, string name = null)
                : base(CreateHolderPlatformView(context), name)
            {
            }

            /// <summary>
            /// An empty holder reports invisible even when its FrameLayout is not Gone; with
            /// content, both must be visible.
            /// </summary>
            public override bool IsVisible
            {
                get
                {
                    if (!base.IsVisible)
                        return false;

                    return _contentView?.IsVisible ?? false;
                }
            }

            private static View CreateHolderPlatformView(Context context)
            {
                return new global::Android.Widget.FrameLayout(context);
            }

            public void SetContentView(View contentView)
            {
                if (!(PlatformView is ViewGroup holderView))
                    return;

                // Clearing first keeps at most one child; ViewGroup.AddView rejects a view that
                // already has a parent, so contentView must be detached before it is passed in.
                holderView.RemoveAllViews();

                if (contentView != null)
                {
                    _contentView = CreateCrossView(contentView);
                    _contentView.OnBeforeMeasure(_lastSizeSpec);
                    holderView.AddView(contentView);
                }
                else
                    _contentView = null;

                // IsFiller mirrors the content so the stretch rule in Layout treats the holder
                // like its content; null content resets it to false.
                IsFiller = _contentView?.IsFiller ?? false;
            }

            internal override void OnBeforeMeasure(CrossSizeSpec sizeSpec)
            {
                base.OnBeforeMeasure(sizeSpec);
                _lastSizeSpec = sizeSpec;
                _contentView?.OnBeforeMeasure(sizeSpec);
            }
        }

        private abstract class CrossViewBase : DorvaLin.Core.Framework.Common.View.CrossViewBase<View>
        {
            /// <summary>
            /// Only Gone counts as hidden; Invisible views still take space and report visible.
            /// </summary>
            public override bool IsVisible => PlatformView.Visibility != ViewStates.Gone;

            public override CrossSize Size => new Size(PlatformView.MeasuredWidth, PlatformView.MeasuredHeight).ToCrossSize(PlatformView.Context);

            protected CrossViewBase(View platformView, string name = null)
                : base(platformView, name)
            {
            }

            /// <summary>
            /// Measure and Size depend on each other: Size reads MeasuredWidth and MeasuredHeight,
            /// which are only current after the native Measure call here.
            /// </summary>
            public override CrossSize Measure(CrossSizeSpec sizeSpec)
            {
                OnBeforeMeasure(sizeSpec);

                PlatformView.Measure(sizeSpec.WidthSpec.ToNativeDimensionSpec(PlatformView.Context), sizeSpec.HeightSpec.ToNativeDimensionSpec(PlatformView.Context));
                return Size;
            }

            public override void Layout(CrossRect rect)
            {
                Rect nativeRect = rect.ToNativeRect(PlatformView.Context);

                // Android's Layout does not remeasure, so a filler view given more height than it
                // measured is remeasured exactly to the rect; for example a rect 300 px tall over
                // a view measured at 200 px gets Exactly 300 before layout.
                if (nativeRect.Height() > PlatformView.MeasuredHeight && (IsFiller || PlatformView is IFillerView))
                    PlatformView.Measure(View.MeasureSpec.MakeMeasureSpec(nativeRect.Width(), MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(nativeRect.Height(), MeasureSpecMode.Exactly));

                PlatformView.Layout(nativeRect.Left, nativeRect.Top, nativeRect.Right, nativeRect.Bottom);
            }

            internal virtual void OnBeforeMeasure(CrossSizeSpec sizeSpec)
            {
            }
        }
    }
}
