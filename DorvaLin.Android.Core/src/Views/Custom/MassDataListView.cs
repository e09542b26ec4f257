/*
 * A bindable list view of mass-data item view models, with only the constructor that takes a
 * context and attributes, the one used when inflating from layout XML.
 */
namespace DorvaLin.Android.Core.Views.Custom
{
	using global::Android.Content;
	using global::Android.Runtime;
	using global::Android.Util;

	using DorvaLin.Android.Core.Views.Bindable;
	using DorvaLin.Core.DSL.ViewModel.Widget.List;

	[Register("dorvaLin.android.core.views.custom.MassDataListView")]
	public class MassDataListView : BindableListView<MassDataListItemViewModel>
	{
		public MassDataListView(Context context, IAttributeSet attrs)
			: base(context, attrs) {}
	}
}
