using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget.Container.Layouter {
    /// <summary>
    /// Measures and places a container's children; Measure comes before Layout in each pass.
    /// </summary>
    public interface ILayouter : IBaseViewModel {
        bool IsRootLayout { get; }

        /// <summary>
        /// NeedsScroller tells whether the content needs a scroller to be shown in full.
        /// </summary>
        bool NeedsScroller { get; }

        /// <summary>
        /// When true, the measured size depends on visibleSize, so a change in the visible area
        /// calls for a new measurement.
        /// </summary>
        bool LayoutDependsOnVisibleSize { get; }

        /// <summary>
        /// If true, this layout will strech non-filler children (e.g. paddings) views in order
        /// to fill up the available screen space. This means that children of this layout will be resized
        /// if the available screen space permits it.
        /// </summary>
        /// <remarks>
        /// This is introduced mostly for the linear layouter in order to make decisions whether
        /// "fillers" should be placed between child views in case there is left screen real estate
        /// (introduced by limitting the preferred space too a quota of the whole available screen
        /// space).
        /// </remarks>
        bool StretchesNonFillerViews { get; }

        /// <summary>
        /// The form is passed so that the root layout can relate itself to the whole screen.
        /// </summary>
        void MarkAsRootLayout(IFormViewModel formViewModel);

        void EnableConditionalScroller();

        /// <summary>
        /// Replaces all child views; use ResetContents to clear them.
        /// </summary>
        void SetContents<TViewType>(ILayoutableContainerView containerView, IEnumerable<ICrossView<TViewType>> children);

        void ResetContents(ILayoutableContainerView containerView);

        void OnChildVisibilityChanged();

        /// <summary>
        /// sizeSpec is the constraint from the parent, and visibleSize is the area actually visible
        /// on screen.
        /// </summary>
        CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize);

        /// <summary>
        /// The rect is the final bounds the parent assigns after measuring.
        /// </summary>
        void Layout(CrossRect rect);
    }
}
