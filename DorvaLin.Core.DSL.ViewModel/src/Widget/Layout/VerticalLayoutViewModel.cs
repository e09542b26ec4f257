/*
 * Sets up a vertical layout container whose VerticalLayouter receives per-child ratios from the
 * definition during Initialize.
 */
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout
{
	public class VerticalLayoutViewModel : LayoutableContainerViewModel<IVerticalLayoutDefinition>
	{
		private readonly VerticalLayouter _layouter = new VerticalLayouter();

		public override ILayouter Layouter => _layouter;

		public override void Initialize()
		{
			base.Initialize();
			// A null Ratio sets Ratios to null; otherwise the values are copied into a new array.
			_layouter.Ratios = Definition.Ratio?.ToArray();
		}
	}
}
