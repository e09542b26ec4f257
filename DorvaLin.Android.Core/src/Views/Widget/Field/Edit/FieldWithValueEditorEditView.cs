/*
 * Edit view for numeric, text, mail, phone and URL fields. It binds the value view's editor and
 * its editing-started and editing-finished commands. It also keeps an optional dropdown under the
 * value in step with the view model. The dropdown view is created lazily the first time a non-null
 * dropdown model arrives, and after that it is rebound on each change.
 */
using System;
using Android.Content;
using Android.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
	/// <summary>
	/// An edit view for the following fields:
	///
	/// Integer, Long, Decimal, String, Mail, Phone, URL
	///
	/// Binds the value editor of the field and shows an optional dropdown below the value.
	/// </summary>
	[WidgetViewFor(typeof(IntegerFieldViewModel), FormState.Edit)]
	[WidgetViewFor(typeof(LongFieldViewModel), FormState.Edit)]
	[WidgetViewFor(typeof(DecimalFieldViewModel), FormState.Edit)]
	[WidgetViewFor(typeof(StringFieldViewModel), FormState.Edit)]
	[WidgetViewFor(typeof(MailFieldViewModel), FormState.Edit)]
	[WidgetViewFor(typeof(PhoneFieldViewModel), FormState.Edit)]
	[WidgetViewFor(typeof(UrlFieldViewModel), FormState.Edit)]
	public class FieldWithValueEditorEditView : BaseDirectlyEditableFieldEditView<IFieldWithValueEditorViewModel>
	{
		private FieldDropdownView _dropdownView;

		private IFieldDropdownViewModel _dropdown;

		/// <summary>
		/// The setter keeps the previous model so that UpdateDropdown can tell whether a dropdown
		/// is appearing, changing or being removed.
		/// </summary>
		public IFieldDropdownViewModel Dropdown
		{
			get => _dropdown;

			set
			{
				var oldDropdown = _dropdown;
				_dropdown = value;
				UpdateDropdown(oldDropdown);
			}
		}

		public FieldWithValueEditorEditView(Context context)
			: base(context)
		{
		}

		public FieldWithValueEditorEditView(Context context, IAttributeSet attributeSet)
			: base(context)
		{
		}

		protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, IFieldWithValueEditorViewModel> set)
		{
			set.Bind(ValueLabelContainerView.ValueView).For(view => view.ValueEditor).To(vm => vm.ValueEditor).OneWay();
			set.Bind(ValueLabelContainerView.ValueView).For(view => view.EditingFinishedCommand).To(vm => vm.EditingFinishedCommand).OneWay();
			set.Bind(ValueLabelContainerView.ValueView).For(view => view.EditingStartedCommand).To(vm => vm.EditingStartedCommand).OneWay();

			set.Bind(this).For(view => view.Dropdown).To(vm => vm.Dropdown).OneWay();
		}

		private void UpdateDropdown(IFieldDropdownViewModel previousDropdown)
		{
			// Skips the case where no dropdown was or is present. Another example: previous set
			// and new null with an existing view means the view is rebound to null. New non-null
			// with no view means the view is created first.
			if ((previousDropdown != null || Dropdown != null) && (_dropdownView != null || Dropdown != null))
			{
				if (_dropdownView == null)
				{
					_dropdownView = new FieldDropdownView(Context);
					// The dropdown is added to the container only once; later changes reuse this
					// instance.
					ValueLabelContainerView.SetViewBelowValue(_dropdownView);
				}

				_dropdownView.SetBindings(Dropdown);
			}
		}
	}
}
