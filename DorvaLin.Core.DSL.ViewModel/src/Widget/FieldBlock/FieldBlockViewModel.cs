/*
 * A captioned container that stacks its children vertically with no spacing and forces each child
 * into the Box block style; it provides no action button.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.FieldBlock;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.FieldBlock
{
  public class FieldBlockViewModel : LayoutableContainerViewModel<IFieldBlockDefinition>,
    IGroupViewModel
  {
    public CommandActionButtonViewModel ActionButton => null;

    public string Caption => Definition.Caption;

    protected override BlockStyle? ChildrenBlockStyleOverride => BlockStyle.Box;

    public override ILayouter Layouter { get; } = new VerticalLayouter {Spacing = 0d};
  }
}
