/*
 * Parameterless factory delegate that creates a new layouter.
 */
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.Framework.Widget.Container {
    public delegate ILayouter LayouterFactory();
}
