/*
 * A widget that may need a scroller, with a callback for being attached under a scrolling-capable
 * parent.
 */
namespace DorvaLin.Core.Framework.Widget {
    public interface IConditionalScrollingWidgetViewModel : IWidgetViewModel {
        bool NeedsScroller { get; }

        void OnAttachedToScrollingCapableParent();
    }
}
