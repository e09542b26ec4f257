/*
 * Holds a cockpit group container that stacks its children vertically with no spacing and forces
 * them to inline block style. Initialize keeps a caption that is already set, and otherwise takes
 * it from the definition, falling back to an empty string.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Cockpit;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
	public sealed class CockpitGroupViewModel : LayoutableContainerViewModel<ICockpitGroupDefinition>
	{
		public string Caption { get; set; }

		protected override BlockStyle? ChildrenBlockStyleOverride => BlockStyle.Inline;

		public override void Initialize()
		{
			if (!string.IsNullOrEmpty(Caption))
				return;

			Caption = ((ICaptionedItemDefinition)Definition)?.Caption ?? string.Empty;
		}

		public override ILayouter Layouter { get; } = new VerticalLayouter {Spacing = 0};
	}
}
