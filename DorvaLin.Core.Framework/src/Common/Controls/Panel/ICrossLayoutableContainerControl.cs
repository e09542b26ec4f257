/*
 * Container control that is also a layoutable container view with auto-width support, arranged
 * through a settable ILayouter. BackgroundColor is nullable, so it can be left unset.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.Framework.Common.Controls.Panel
{
    public interface ICrossLayoutableContainerControl : ICrossContainerControl, ILayoutableContainerView, IAutoWidthCapableView
    {
        ILayouter Layouter { get; set; }

        Color? BackgroundColor { get; set; }
    }
}
