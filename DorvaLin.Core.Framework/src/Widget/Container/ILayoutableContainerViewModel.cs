/*
 * The view model side of a layoutable container: its visibility and its layouter.
 */
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.Framework.Widget.Container {
    public interface ILayoutableContainerViewModel {

        bool Visibility { get; }

        ILayouter Layouter { get; }

    }
}
