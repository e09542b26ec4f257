/*
 * Renders each node of a string tree suggestion as a list row whose indent, open/close icon,
 * caption and selection control follow its item view model. A row is indented by its level and
 * shows either the open/close icon or a placeholder. It shows a checkbox in multi-select mode and
 * a radio button otherwise. The checkbox, the radio button and the caption all send
 * OnSelectedCommand, and only the icon sends OnOpenCommand. A row disappears when its item's
 * Visibility says so.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;

namespace DorvaLin.Android.Core.Views.Widget.StringTreeSuggest
{
	/// <summary>
	/// The registered Java name lets layout XML refer to this view class.
	/// </summary>
	[Register("dorvaLin.android.core.views.widget.selectionTree.StringTreeSuggestAdaptiveListView")]
	public class StringTreeSuggestAdaptiveListView : AdaptiveListView<StringTreeSuggestItemViewModel>
	{
		/// <summary>
		/// Layout inflated for each row; CreateBindingsForItem expects it to contain the Checkbox,
		/// RadioButton, Caption, OpenCloseIcon and OpenCloseIconPlaceholder ids.
		/// </summary>
		public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_StringTreeSuggest_Item;

		public StringTreeSuggestAdaptiveListView(Context context) : base(context)
		{
		}

		public StringTreeSuggestAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public StringTreeSuggestAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) :
			base(context, attrs, defStyleAttr)
		{
		}

		protected override void CreateBindingsForItem(BindingOwnerListViewItem itemView,
			StringTreeSuggestItemViewModel itemViewModel)
		{
			CheckBox checkbox = itemView.FindViewById<CheckBox>(Resource.Id.Checkbox);
			RadioButton radioButton = itemView.FindViewById<RadioButton>(Resource.Id.RadioButton);
			TextView captionLabel = itemView.FindViewById<TextView>(Resource.Id.Caption);
			ImageView openCloseIcon = itemView.FindViewById<ImageView>(Resource.Id.OpenCloseIcon);
			View openCloseIconPlaceholder = itemView.FindViewById<View>(Resource.Id.OpenCloseIconPlaceholder);

			var levelPadding = Context.Resources.GetDimensionPixelSize(Resource.Dimension
				.StringTreeSuggestPerLevelIndent);
			// The left padding grows with depth: level 2 with a 24 px per-level indent gives 48
			// px, and level 0 gets none.
			itemView.SetPadding(itemViewModel.Level * levelPadding, 0, 0, 0);

			// A focusable child in a list row keeps the row from getting item clicks, so both
			// controls are made unfocusable; their own Click bindings still fire.
			checkbox.Focusable = false;
			checkbox.FocusableInTouchMode = false;
			radioButton.Focusable = false;
			radioButton.FocusableInTouchMode = false;
			
			var bindingSet = itemView.CreateBindingSet<BindingOwnerListViewItem, StringTreeSuggestItemViewModel>();

			bindingSet.Bind(openCloseIcon)
				.For("DrawableName")
				.To(vm => vm.OpenCloseIcon)
				.OneWay();

			bindingSet.Bind(openCloseIcon)
				.For(iv => iv.Visibility)
				.To(vm => vm.IsOpenable)
				.WithConversion("Visibility")
				.OneWay();

			// With the inverted converter, the placeholder is shown exactly when the icon is
			// hidden, that is, for items that cannot be opened.
			bindingSet.Bind(openCloseIconPlaceholder)
				.For(iv => iv.Visibility)
				.To(vm => vm.IsOpenable)
				.WithConversion("InvertedVisibility")
				.OneWay();

			//openClose wird nur über openCloseIcon gesteuert
			bindingSet.Bind(openCloseIcon)
				.For("Click")
				.To(vm => vm.OnOpenCommand)
				.OneWay();

			//Caption wird nicht zum Öffnen/Schließen verwendet

			bindingSet.Bind(captionLabel)
				.For(t => t.Text)
				.To(vm => vm.Caption)
				.OneWay();

			bindingSet.Bind(captionLabel)
				.For("Click")
				.To(vm => vm.OnSelectedCommand);
			
			

			//Multiselect
			bindingSet.Bind(checkbox)
				.For(v => v.Visibility)
				.To(vm => vm.IsMultiSelect)
				.WithConversion("Visibility")
				.OneWay();

			// Checked is one-way, so IsSelected in the view model decides the state; a tap reaches
			// the view model only through OnSelectedCommand.
			bindingSet.Bind(checkbox)
				.For(v => v.Checked)
				.To(vm => vm.IsSelected)
				.OneWay();

			bindingSet.Bind(checkbox)
				.For("Click")
				.To(vm => vm.OnSelectedCommand);

			//SingleSelect
			bindingSet.Bind(radioButton)
				.For(v => v.Visibility)
				.To(vm => vm.IsMultiSelect)
				.WithConversion("InvertedVisibility")
				.OneWay();

			bindingSet.Bind(radioButton)
				.For(v => v.Checked)
				.To(vm => vm.IsSelected)
				.OneWay();

			bindingSet.Bind(radioButton)
				.For("Click")
				.To(vm => vm.OnSelectedCommand);

			bindingSet.Bind(captionLabel)
				.For(v => v.Text)
				.To(vm => vm.Caption)
				.OneWay();

			// IsSelectable enables or disables the caption, the checkbox and the radio button
			// together.
			bindingSet.Bind(captionLabel)
				.For(v => v.Enabled)
				.To(vm => vm.IsSelectable)
				.OneWay();

			bindingSet.Bind(checkbox)
				.For(v => v.Enabled)
				.To(vm => vm.IsSelectable)
				.OneWay();

			bindingSet.Bind(radioButton)
				.For(v => v.Enabled)
				.To(vm => vm.IsSelectable)
				.OneWay();
			
			// The whole row follows the item's own Visibility value through the converter.
			bindingSet.Bind(itemView)
				.For(v => v.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			bindingSet.Apply();
		}
	}
}
