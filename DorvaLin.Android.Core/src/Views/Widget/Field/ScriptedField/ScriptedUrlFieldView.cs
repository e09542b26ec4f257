/*
 * Read-only URL field view that builds its own binding context and binding set from a
 * WidgetViewModel. SetBindings creates the context, lets FillBindingSet add value, caption,
 * caption visibility, view visibility and accessibility bindings in turn, then applies them
 * together. The value text is underlined at construction, and clicking it runs the view model's
 * open URL command. Subclasses change behaviour by overriding the virtual steps;
 * AccessibilityBinding itself is not virtual but hands the value part to an overridable method.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField;
using DorvaLin.Core.Framework.Widget.View;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using DorvaLin.Android.Core.Converters;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Field.ScriptedField
{
    [WidgetViewFor(typeof(ScriptedUrlFieldViewModel))]
    public class ScriptedUrlFieldView : BaseFieldView, IBindingOwnerWidgetView
    {
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_Common_Basic_Read;
        private readonly TextView _valueView;

        public ScriptedUrlFieldView(Context context) : base(context)
        {
            _valueView = FindViewById<TextView>(Resource.Id.value);
            // This assignment replaces every other paint flag on the value text, leaving underline
            // as the only flag.
            _valueView.PaintFlags = PaintFlags.UnderlineText;
        }

        public virtual void SetBindings(WidgetViewModel viewModel)
        {
            // The context must exist before CreateBindingSet, which binds against it; no binding
            // is live until Apply.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<BaseFieldView, ScriptedUrlFieldViewModel>();
            FillBindingSet(set);

            set.Apply();
        }

        protected virtual void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldView, ScriptedUrlFieldViewModel> set)
        {
            ValueBinding(set);
            CaptionBinding(set);
            CaptionIsVisibleBinding(set);
            VisibilityBinding(set);
            AccessibilityBinding(set);
        }

        protected virtual void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, ScriptedUrlFieldViewModel> set)
        {
            // Shows StringValue one way; the field has no path for edits back to the model.
            set.Bind(_valueView)
               .For(t => t.Text)
               .To(vm => vm.StringValue)
               .OneWay();
            set.Bind(_valueView).For("Click").To(vm => vm.OpenUrlCommand).OneWay();
        }

        protected virtual void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldView, ScriptedUrlFieldViewModel> set)
        {
            var label = FindViewById<TextView>(Resource.Id.label);
            set.Bind(label)
                .For(t => t.Text)
                .To(vm => vm.Title)
                .OneWay();
        }

        protected virtual void CaptionIsVisibleBinding(MvxFluentBindingDescriptionSet<BaseFieldView, ScriptedUrlFieldViewModel> set)
        {
            var label = FindViewById<View>(Resource.Id.label);
            // VisibilityConverter turns IsCaptionVisible into an Android visibility value.
            set.Bind(label)
               .For(t => t.Visibility)
               .To(vm => vm.IsCaptionVisible)
               .WithConversion<VisibilityConverter>()
               .OneWay();
        }

        protected virtual void VisibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, ScriptedUrlFieldViewModel> set)
        {
            // The whole view's visibility follows the model's Visibility through the same
            // converter.
            set.Bind(this)
               .For(t => t.Visibility)
               .To(vm => vm.Visibility)
               .WithConversion<VisibilityConverter>()
               .OneWay();
        }

        void AccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, ScriptedUrlFieldViewModel> set)
        {
            var label = FindViewById<TextView>(Resource.Id.label);
            // The label and value descriptions both come from AccessibilityId and are told apart
            // by the converter parameters _label and _value.
            set.Bind(label)
              .For("ContentDescription")
              .To(vm => vm.AccessibilityId).WithConversion<StringSuffixConverter>("_label").OneWay();

            ValueAccessibilityBinding(set);
        }

        protected virtual void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, ScriptedUrlFieldViewModel> set)
        {
            var valueView = FindViewById<TextView>(Resource.Id.value);
            set.Bind(valueView)
               .For("ContentDescription")
               .To(vm => vm.AccessibilityId).WithConversion<StringSuffixConverter>("_value").OneWay();
        }
    }
}
