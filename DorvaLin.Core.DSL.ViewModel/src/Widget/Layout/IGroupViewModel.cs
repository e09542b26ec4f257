/*
 * Declares a group container view model exposing a caption, a layouter and a command action
 * button.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout
{
    public interface IGroupViewModel : IContainerViewModel
    {
        string Caption { get; }

        ILayouter Layouter { get; }

        CommandActionButtonViewModel ActionButton { get; }
    }
}
