/*
 * Gives a horizontal layout container view model its own HorizontalLayouter, created once per
 * instance and returned by every read of Layouter.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout
{
	public class HorizontalLayoutViewModel : LayoutableContainerViewModel<IHorizontalLayoutDefinition>
	{
		public override ILayouter Layouter { get; } = new HorizontalLayouter();
	}
}
