/*
 * Shows an edit form row for a boolean field as a checkbox with a sublabel underneath. The
 * constructor looks up the sublabel view once, and the three binding overrides then wire the
 * checkbox, the sublabel's icon, text and visibility, and the sublabel colour to the view model.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using CheckBox = Android.Widget.CheckBox;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
	[WidgetViewFor(typeof(BooleanFieldViewModel), FormState.Edit)]
	public sealed class BooleanFieldEditView : BaseFieldEditView<BooleanFieldViewModel>
	{
		/// <summary>
		/// Looked up once in the constructor, so the inflated layout must already contain
		/// sublabelView by the time the base constructor returns.
		/// </summary>
		private readonly SublabelView _sublabelView;
		private Color _sublabelColor;

		protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_BooleanField_Edit;

		public Color SublabelColor
		{
			get => _sublabelColor;

			// Stores the colour and pushes it to the sublabel straight away, so each new bound
			// colour shows without another layout pass.
			set
			{
				_sublabelColor = value;
				_sublabelView.SetTextColor(value);
			}
		}

		public BooleanFieldEditView(Context context)
			: base(context)
		{
			Orientation = Orientation.Vertical;

			_sublabelView = FindViewById<SublabelView>(Resource.Id.sublabelView);
		}

		protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, BooleanFieldViewModel> set)
		{
			var checkboxView = FindViewById<CheckBox>(Resource.Id.value);

			// TwoWay makes toggling the checkbox write Value back to the view model, as well as
			// showing the model's value.
			set.Bind(checkboxView).For(t => t.Checked).To(vm => vm.Value).TwoWay();
			set.Bind(checkboxView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
		}

		protected override void SublabelBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, BooleanFieldViewModel> set)
		{
			set.Bind(_sublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneWay();
			set.Bind(_sublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();
			set.Bind(_sublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility").OneWay();
		}

		protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, BooleanFieldViewModel> set)
		{
			// The model's colour goes through the AndroidColor converter before it reaches
			// SublabelColor, whose setter applies it to the sublabel text.
			set.Bind(this).For(view => view.SublabelColor).To(viewModel => viewModel.SublabelTextColor).WithConversion("AndroidColor").OneWay();
		}
	}
}
