/*
 * A multiple-choice row whose label, icon, checkbox, click command and enabled state bind one way
 * to an item view model. SetBindings gives the row a fresh binding context each time it is called,
 * so a reused row follows its new item.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector;

namespace DorvaLin.Android.Core.Views.Widget.Internal.MultipleChoiceSelector
{
	[Register("dorvaLin.android.core.views.widget.internal.multipleChoiceSelector.MultipleChoiceSelectorListItemView")]
	public class MultipleChoiceSelectorListItemView : BindingOwnerListViewItem
	{
		/// <summary>
		/// The enabled state is kept as Clickable: true restores full opacity, false fades the row
		/// to 40% opacity.
		/// </summary>
		public bool ItemEnabled
		{
			get => Clickable;
			set
			{
				Clickable = value;
				Alpha = value ? 1f : 0.4f;
			}
		}

        public MultipleChoiceSelectorListItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void SetBindings(object itemDataContext)
		{
			// A new context per call replaces the previous item's data context when the adapter
			// reuses this row.
			BindingContext = new MvxBindingContext(itemDataContext);

			var label = FindViewById<TextView>(Resource.Id.multipleChoiceSelectorItemLabel);
			var icon = FindViewById<ImageView>(Resource.Id.listObjectTypeIconView);
			var checkbox = FindViewById<CheckBox>(Resource.Id.multipleChoiceSelectorItemCheckBox);
			
			// The typed expressions become property paths resolved by name on the object passed
			// in, so any data context with the same property names binds.
			var set = this.CreateBindingSet<BindingOwnerListViewItem, ObjectTypeSelectorItemViewModel>();

			set.Bind(label)
			   .For(l => l.Text)
			   .To(vm => vm.Caption)
			   .OneWay();

            set.Bind(icon)
               .For("CrossImage")
               .To(vm => vm.Icon)
               .OneWay();

			// The icon's visibility comes from IsIconVisible through the "Visibility" converter,
			// separately from its image.
			set.Bind(icon)
			   .For(view => view.Visibility)
			   .To(vm => vm.IsIconVisible)
			   .WithConversion("Visibility")
			   .OneWay();

			set.Bind(checkbox)
			   .For(nameof(CheckBox.Checked))
			   .To(vm => vm.Selected)
			   .OneWay();

			// Tapping the row runs SelectedCommand; the checkbox itself is only a display of
			// Selected.
			set.Bind(this)
			   .For(nameof(Click))
			   .To(vm => vm.SelectedCommand)
			   .OneWay();

			// Bound after the click, whose listener makes the row clickable, so a disabled row
			// stays unclickable.
			set.Bind(this)
			   .For(view => view.ItemEnabled)
			   .To(vm => vm.Enabled)
			   .OneWay();

			set.Apply();
		}
	}
}
