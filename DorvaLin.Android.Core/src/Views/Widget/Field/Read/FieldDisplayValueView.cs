/*
 * Shows the value of many field view model types as a single read-only line of text. Each
 * WidgetViewFor attribute registers this view for one more view model type, and all of them reach
 * it through the common FieldViewModel base. The value view gets the view model's StringValue, so
 * each type's own formatting decides what is displayed. Value colouring goes to the background,
 * and the foreground colour is applied only to the text.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    /// <summary>
    /// View that presents value of field <see cref="IFieldViewModel"/>
    /// as simple <see cref="TextView"/>.
    /// </summary>
    /// <seealso cref="BaseFieldReadView{TViewModel}"/>
    [WidgetViewFor(typeof(StringFieldViewModel))]
    [WidgetViewFor(typeof(DateTimeFieldViewModel))]
    [WidgetViewFor(typeof(DecimalFieldViewModel))]
    [WidgetViewFor(typeof(DurationFieldViewModel))]
    [WidgetViewFor(typeof(ForeignEditPermissionFieldViewModel))]
    [WidgetViewFor(typeof(IntegerFieldViewModel))]
    [WidgetViewFor(typeof(LongFieldViewModel))]
    [WidgetViewFor(typeof(ScriptedCurrencyFieldViewModel))]
    [WidgetViewFor(typeof(ScriptedNumberFieldViewModel))]
    [WidgetViewFor(typeof(ScriptedDateTimeFieldViewModel))]
    [WidgetViewFor(typeof(ScriptedStringFieldViewModel))]
    [WidgetViewFor(typeof(StringTreeSuggestFieldViewModel))]
    [WidgetViewFor(typeof(UserFieldViewModel))]
    [WidgetViewFor(typeof(UserWithCustomValuesFieldViewModel))]
    public class FieldDisplayValueView : BaseFieldReadView<FieldViewModel>
    {
        /// <summary>
        /// The only child view this class uses; it is found in the constructor and serves the
        /// value, accessibility and colour code alike.
        /// </summary>
        private readonly TextView _valueView;

        protected override int ValuePresenterLayoutId
        {
            // The same presenter layout is used by FieldWithHyperlinkValueView, which also expects
            // the fieldWidgetValue text view in it.
            get { return Resource.Layout.Widget_Field_Read_Presenter_DisplayValue; }
        }

        protected override FieldValueColoring ValueColoring => FieldValueColoring.Background;

        public FieldDisplayValueView(Context context)
            : base(context)
        {
            // The lookup runs after the base constructor, so the presenter layout's text view is
            // expected to be there already.
            _valueView = FindViewById<TextView>(Resource.Id.fieldWidgetValue);
        }
        
        protected override void ValueBinding(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, FieldViewModel> set)
        {
            // The binding is one-way, so the text only mirrors StringValue, and the text view
            // never writes back to the view model.
            set.Bind(_valueView).For(t => t.Text).To(vm => vm.StringValue).OneWay();
        }

        protected override void ValueAccessibilityBinding(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, FieldViewModel> set)
        {
            // The "_value" suffix matches the naming used by the other read views for their value
            // child.
            set.Bind(_valueView).For("ContentDescription")
                .To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
        }
        
        /// <summary>
        /// Only the text colour changes here; the background colour follows ValueColoring.
        /// </summary>
        protected override void SetValueForegroundColor(Color foregroundColor)
        {
            _valueView.SetTextColor(foregroundColor);
        }
    }
}
