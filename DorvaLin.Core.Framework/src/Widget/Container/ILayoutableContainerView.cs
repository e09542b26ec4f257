/*
 * A container view that owns a layouter and can be asked to lay itself out again.
 */
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.Framework.Widget.Container {
    public interface ILayoutableContainerView : IAutoWidthCapableView {
        ILayouter Layouter { get; }

        void TriggerLayout();
    }
}
