/*
 * Wraps an Android View through CrossView.Create so the shared widget base can pair it with its
 * view model.
 */
using Android.Views;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget
{
	public class CrossWidget : CrossWidgetBase<View>
	{
		public CrossWidget(IBaseViewModel viewModel, View platformView) : base(viewModel,
			CrossView.Create(platformView))
		{
		}
	}
}
