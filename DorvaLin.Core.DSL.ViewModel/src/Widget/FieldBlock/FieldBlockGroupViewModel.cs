/*
 * Arranges a field block group's children in a vertical stack with no spacing between them, and
 * exposes the caption from the group's definition.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.FieldBlock;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.FieldBlock
{
    public class FieldBlockGroupViewModel : LayoutableContainerViewModel<IFieldBlockGroupDefinition>
    {
        public string Caption => Definition.Caption;

        public override ILayouter Layouter { get; } = new VerticalLayouter
        {
            Spacing = 0
        };
    }
}
