/*
 * Base for cross-platform views that wrap one platform view with an optional name, leaving
 * visibility, size, measuring and layout to subclasses.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Common.View
{
    public abstract class CrossViewBase<TPlatformView> : ICrossView<TPlatformView>
    {
        public abstract bool IsVisible { get; }
        public abstract CrossSize Size { get; }

        public abstract CrossSize Measure(CrossSizeSpec sizeSpec);
        public abstract void Layout(CrossRect rect);

        public string Name { get; }

        public TPlatformView PlatformView { get; }

        public bool AllowsHorizontalResizing => true;

        /// <summary>
        /// Width is always resizable; height only for fillers, which the constructor detects from
        /// the platform view implementing IFillerView and subclasses may change.
        /// </summary>
        public bool AllowsVerticalResizing => IsFiller;

        public bool IsFiller { get; protected set; }

        protected CrossViewBase(TPlatformView platformView, string name = null)
        {
            PlatformView = platformView;
            Name = name;
            IsFiller = platformView is IFillerView;
        }

        public TView GetPlatformView<TView>()
        {
            // Matches the exact type argument only, so asking for a base type or interface returns
            // default even when PlatformViewIs<TView> is true.
            if (typeof(TView) != typeof(TPlatformView))
            {
                return default(TView);
            }
            return (TView)(object)PlatformView;
        }

        public bool PlatformViewIs<TView>() => PlatformView is TView;
    }
}
