/*
 * Builds the read-only display of a form field and binds it to a field view model. BaseFieldView
 * inflates a layout chosen by subclasses into a full-width linear layout. BaseFieldReadView
 * supplies the default layout and creates the binding context in SetBindings. It then fills a
 * single fluent binding set through a fixed sequence of virtual hooks covering value, caption,
 * visibility, focus commands, extras and accessibility, and applies them together. Subclasses
 * change behaviour by overriding individual hooks or the layout id.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    public abstract class BaseFieldView : BindingOwnerLinearLayout
    {
        /// <summary>
        /// The style attribute lets the theme supply default styling for every field widget.
        /// </summary>
        protected BaseFieldView(Context context) : base(context, null, Resource.Attribute.FieldWidgetLayoutStyleAttribute)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // LayoutResourceId is read here, inside the base constructor, so an override must
            // already have its value before the derived constructor body runs. The auto-property
            // initializer in BaseFieldReadView works because C# runs initializers before the base
            // constructor.
            Inflate(Context, LayoutResourceId, this);
        }

        /// <summary>
        /// Each concrete field view names the layout it inflates; the hooks below then look up the
        /// views by id in it.
        /// </summary>
        protected abstract int LayoutResourceId { get; }
    }

    public abstract class BaseFieldReadView<T, TViewModelType> : BaseFieldView, IBindingOwnerWidgetView 
        where TViewModelType : DorvaLin.Core.DSL.ViewModel.Widget.Field.IFieldViewModel<T>
    {
        protected BaseFieldReadView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Default layout for read views; edit views can override it with a layout that still has
        /// the label and value ids.
        /// </summary>
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_Common_Basic_Read;

        /// <summary>
        /// The binding context must exist before CreateBindingSet, because the set binds against
        /// it. Apply runs last, so the hooks only describe bindings and nothing is live until all
        /// are added.
        /// </summary>
        public virtual void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<BaseFieldView, TViewModelType>();
            FillBindingSet(set);
            set.Apply();
        }

        /// <summary>
        /// Hooks run in this order; AccessibilityBinding is last and, unlike the others, cannot be
        /// overridden as a whole.
        /// </summary>
        protected virtual void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            ValueBinding(set);
            CaptionBinding(set);
            CaptionIsVisibleBinding(set);
            VisibilityBinding(set);
            OnFocusChangeCommandBinding(set);
            AdditionalBindings(set);
            AccessibilityBinding(set);
        }

        protected virtual void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // Each hook looks up its own view by id, so a subclass whose layout lacks the value or
            // label id would pass null to the binding.
            var valueView = FindViewById<TextView>(Resource.Id.value);
            set.Bind(valueView).For(t => t.Text).To(vm => vm.StringValue).OneWay();
        }

        protected virtual void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            var labelView = FindViewById<TextView>(Resource.Id.label);
            set.Bind(labelView).For(t => t.Text).To(vm => vm.Title).OneWay();
        }

        protected virtual void CaptionIsVisibleBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            var labelView = FindViewById<View>(Resource.Id.label);
            // The label's visibility follows IsCaptionVisible through the Visibility converter,
            // separately from its text binding above.
            set.Bind(labelView).For(t => t.Visibility).To(vm => vm.IsCaptionVisible).WithConversion("Visibility").OneWay();
        }

        protected virtual void VisibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // Binds the whole field's visibility, not only its children, so a hidden field takes
            // its container with it.
            set.Bind(this).For(t => t.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
        }

        protected virtual void OnFocusChangeCommandBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // FocusLost and FocusGained are named binding targets, so losing focus runs
            // EditingFinishedCommand and gaining focus runs EditingStartedCommand.
            set.Bind(this).For("FocusLost").To(vm => vm.EditingFinishedCommand).OneWay();
            set.Bind(this).For("FocusGained").To(vm => vm.EditingStartedCommand).OneWay();
        }

        protected virtual void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
        }

        /// <summary>
        /// The label description with suffix "_label" is always bound here; only the value part
        /// goes through the virtual hook that subclasses replace.
        /// </summary>
        void AccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            var labelView = FindViewById<TextView>(Resource.Id.label);
            set.Bind(labelView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_label")
                .OneWay();

            ValueAccessibilityBinding(set);
        }

        protected virtual void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            var valueView = FindViewById<TextView>(Resource.Id.value);
            // The suffix "_value" keeps the value's description apart from the label's, though
            // both come from the same AccessibilityId.
            set.Bind(valueView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_value")
                .OneWay();
        }
    }
}
