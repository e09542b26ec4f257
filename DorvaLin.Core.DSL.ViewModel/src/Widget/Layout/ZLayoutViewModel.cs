/*
 * Backs a Z layout container with a GridLayouter whose minimum column width and fixed column count
 * are copied from the definition during Initialize, after the base initialization has run.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout
{
	public class ZLayoutViewModel : LayoutableContainerViewModel<IZLayoutDefinition>
	{
		private readonly GridLayouter _layouter = new GridLayouter();

		public override ILayouter Layouter => _layouter;

		public override void Initialize()
		{
			base.Initialize();
			_layouter.MinimumColumnWidth = Definition.MinimumColumnWidth;
			_layouter.FixedColumns = Definition.FixedColumns;
		}
	}
}
