/*
 * Holds the child widgets of a summary headline and passes the title and subtitle widgets to its
 * own HeadlineLayouter, which it exposes as the container's layouter. SetChildren replaces all
 * three together, and OnUnload unloads the layouter before the base unload.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Headline
{
    public class HeadlineViewModel : ChildOwnerWidgetViewModel<Model.Widget.Definition.Summary.IHeadlineDefinition>, ILayoutableContainerViewModel
    {
        private IReadOnlyList<WidgetViewModel> _children = System.Array.Empty<WidgetViewModel>();

        public override IEnumerable<WidgetViewModel> Children => _children;

        private readonly HeadlineLayouter _layouter = new HeadlineLayouter();

        public ILayouter Layouter => _layouter;

        public void SetChildren(IEnumerable<WidgetViewModel> childWidgetViewModels, WidgetViewModel titleWidgetViewModel, WidgetViewModel subtitleWidgetViewModel)
        {
            // The children are copied into an array, so later changes to the passed sequence do
            // not show in Children. A null sequence gives no children.
            _children = childWidgetViewModels?.ToArray() ?? System.Array.Empty<WidgetViewModel>();
            _layouter.TitleWidgetViewModel = titleWidgetViewModel;
            _layouter.SubtitleWidgetViewModel = subtitleWidgetViewModel;
        }

        public override void OnUnload()
        {
            Layouter.OnUnload();
            base.OnUnload();
        }
    }
}
