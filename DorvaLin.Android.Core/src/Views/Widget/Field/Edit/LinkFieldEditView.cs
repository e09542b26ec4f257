/*
 * Edit view for link fields. It puts a custom presenter into the label-and-value container in
 * place of the plain value text. The presenter shows the linked item's caption, its description,
 * and its icon when a value is set. Caption and description are struck through when the item is
 * deactivated. Tapping the container runs the target selector command. Whenever the input state
 * changes, the texts switch to the disabled colour and the icon is faded when the field is not
 * editable.
 */
using Android.Content;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
	/// <summary>
	/// An edit view for link fields that shows the linked item with its icon and
	/// opens the target selector when tapped.
	/// </summary>
	[WidgetViewFor(typeof(LinkFieldViewModel), FormState.Edit)]
	public sealed class LinkFieldEditView : BaseLabelAndValueFieldEditView<LinkFieldViewModel>
	{
		private readonly LinkFieldEditValueView _valuePresenterView;

		public LinkFieldEditView(Context context)
			: base(context)
		{
			// Created and added in the constructor, so the presenter's child views exist before
			// the binding overrides look them up.
			_valuePresenterView = new LinkFieldEditValueView(context);
			ValueLabelContainerView.AddCustomValuePresenter(_valuePresenterView);
		}

		protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, LinkFieldViewModel> set)
		{
			// Replaces the base value binding completely; the field's value is shown only through
			// the presenter's views.
			ValuePresenterViewBindings(set);
		}

		private void ValuePresenterViewBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, LinkFieldViewModel> set)
		{
			TextView itemMainText = _valuePresenterView.FindViewById<TextView>(Resource.Id.itemMainText);
			TextView itemSecondaryText = _valuePresenterView.FindViewById<TextView>(Resource.Id.itemSecondaryText);
			ImageView itemIcon = _valuePresenterView.FindViewById<ImageView>(Resource.Id.itemIcon);

			set.Bind(itemMainText).For(v => v.Text).To(vm => vm.Caption).OneWay();
			// The Strikethrough binding is applied to both texts, so a deactivated target is
			// crossed out in both lines.
			set.Bind(itemMainText).For("Strikethrough").To(vm => vm.Deactivated).OneWay();
			set.Bind(itemSecondaryText).For(v => v.Text).To(vm => vm.Description).OneWay();
			set.Bind(itemSecondaryText).For(v => v.Visibility).To(d => d.Description).WithConversion("VisibilityString");
			set.Bind(itemSecondaryText).For("Strikethrough").To(vm => vm.Deactivated).OneWay();

			set.Bind(itemIcon).For("CrossImage").To(vm => vm.LinkIcon).OneWay();
			// The icon is hidden when the field has no value.
			set.Bind(itemIcon).For(t => t.Visibility).To(vm => vm.HasValue).WithConversion("Visibility").OneWay();
		}

		protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, LinkFieldViewModel> set)
		{
			base.AdditionalBindings(set);

			set.Bind(ValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.OpenTargetSelectorCommand).OneWay();
		}

		protected override void UpdateInputState()
		{
			// Runs the base update first, then recolours the presenter, which the base class does
			// not know about.
			base.UpdateInputState();

			bool editable = InputState == FieldInputState.Editable;

			void UpdateTextColor(int id, Color editableColor)
			{
				// The null-conditional skips a child that is missing from the presenter layout.
				// Each text keeps its own editable colour but shares one disabled colour.
				_valuePresenterView.FindViewById<TextView>(id)?.SetTextColor(editable ? editableColor.ToAndroidColor() : Colors.FieldWidgetDisabledText.ToAndroidColor());
			}

			UpdateTextColor(Resource.Id.itemMainText, Colors.FieldWidgetValueText);
			UpdateTextColor(Resource.Id.itemSecondaryText, Colors.ListWidgetItemSecondaryText);

			// Fade out the icons.
			if (_valuePresenterView.FindViewById<ImageView>(Resource.Id.itemIcon) is ImageView link)
			{
				// Icons are shown at half opacity when the field is not editable.
				link.Alpha = editable ? 1f : 0.5f;
			}
		}
	}
}
