/*
 * Supplies plain single-value string widgets for both form states. The edit view serves string,
 * URL and phone field view models and forwards the maximum length to the input through a one-way
 * binding. The read view is mapped to eight view model types and adds nothing to the base read
 * view. Every display detail comes from the base classes.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    /// <summary>
    /// The registered Java name lets Android create this class, for example during layout
    /// inflation.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.field.StringFieldEditView")]
    [WidgetViewFor(typeof(StringFieldViewModel), FormState.Edit)]
    [WidgetViewFor(typeof(UrlFieldViewModel), FormState.Edit)]
    [WidgetViewFor(typeof(PhoneFieldViewModel), FormState.Edit)]
    public class StringFieldEditView : BaseDirectlyEditableFieldEditView<string, StringFieldViewModel>
    {
        private int _maximumLength;
        public int MaximumLength
        {
            get => _maximumLength;
            set
            {
                // Applied on every assignment, without an equality check.
                _maximumLength = value;
                ValueLabelContainerView.SetMaxLenght(_maximumLength);
            }
        }

        public StringFieldEditView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Used when Android inflates from XML; the attribute set is not passed to the base class.
        /// </summary>
        public StringFieldEditView(Context context, IAttributeSet attributeSet) : base(context)
        {
        }

        /// <summary>
        /// One-way, so the limit follows the view model only.
        /// </summary>
        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, StringFieldViewModel> set)
        {
            set.Bind<StringFieldEditView>(this)
                .For(v => v.MaximumLength)
                .To(vm => vm.MaximumLength)
                .OneWay();
        }
    }

    /// <summary>
    /// A single read view serves all these view model types, because each is displayed through the
    /// shared string path of the base class.
    /// </summary>
    [WidgetViewFor(typeof(StringFieldViewModel), FormState.Read)]
    [WidgetViewFor(typeof(SuggestedFieldViewModel), FormState.Read)]
    [WidgetViewFor(typeof(ForeignEditPermissionFieldViewModel), FormState.Read)]
    [WidgetViewFor(typeof(StringTreeSuggestFieldViewModel), FormState.Read)]
    [WidgetViewFor(typeof(ScriptedCurrencyFieldViewModel), FormState.Read)]
    [WidgetViewFor(typeof(ScriptedNumberFieldViewModel), FormState.Read)]
    [WidgetViewFor(typeof(ScriptedDateTimeFieldViewModel), FormState.Read)]
    [WidgetViewFor(typeof(ScriptedStringFieldViewModel), FormState.Read)]
    public sealed class StringFieldView : BaseFieldReadView<string, StringFieldViewModel>
    {
        public StringFieldView(Context context) : base(context)
        {
        }
    }
}
