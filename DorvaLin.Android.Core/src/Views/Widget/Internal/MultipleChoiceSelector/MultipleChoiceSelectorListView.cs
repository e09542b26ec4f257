/*
 * A registered BindableListView subclass that adds no behaviour, giving the multiple-choice layout
 * a named view type to inflate. Its three constructors only forward to the base.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Internal.MultipleChoiceSelector
{
	[Register("dorvaLin.android.core.views.widget.internal.multipleChoiceSelector.MultipleChoiceSelectorListView")]
	public class MultipleChoiceSelectorListView : BindableListView
	{
		public MultipleChoiceSelectorListView(Context context) : base(context)
		{
		}

		public MultipleChoiceSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public MultipleChoiceSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
			attrs, defStyleAttr)
		{
		}
	}
}
