/*
 * Connects a field edit view to its view model with MvvmCross fluent bindings, all of them one-way
 * from view model to view. SetBindings creates a binding context over the given view model and a
 * binding set, and hands the set to FillBindingSet. FillBindingSet calls a series of virtual hooks
 * that subclasses can override, empty or extend, and the set is applied only once they have all
 * run. The bound InputState property sets Enabled, and Enabled pushes the same value down to every
 * descendant view.
 */
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    public abstract class BaseFieldEditView <TViewModelType> : BaseFieldEditView,
        IBindingOwnerWidgetView, IMvxLayoutInflater
        where TViewModelType : IFieldViewModel
    {
        protected BaseFieldEditView(Context context) : base(context) { }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The context is set before the binding set is created, so the expressions added below
            // are evaluated against this view model.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<BaseFieldEditView, TViewModelType>();

            FillBindingSet(set);

            // The hooks only describe bindings; nothing is attached to the views until Apply.
            set.Apply();
        }

        protected virtual void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            // AccessibilityBinding is private, so subclasses can only change its value half
            // through ValueAccessibilityBinding; it still runs in any override that calls this
            // base method.
            ValueBinding(set);
            CaptionBinding(set);
            CaptionIsVisibleBinding(set);
            VisibilityBinding(set);
            InputStateBinding(set);
            FieldStateBinding(set);
            SublabelBindings(set);
            AdditionalBindings(set);
            AccessibilityBinding(set);
        }

        protected virtual void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            var view = FindViewById<TextView>(Resource.Id.value);
            set.Bind(view)
                .For(t => t.Text)
                .To(vm => vm.StringValue)
                .OneWay();
        }

        protected virtual void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            var view = FindViewById<TextView>(Resource.Id.label);
            set.Bind(view)
                .For(t => t.Text)
                .To(vm => vm.Title)
                .OneWay();
        }

        protected virtual void CaptionIsVisibleBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            // Uses the same label view as CaptionBinding; the "Visibility" converter turns the
            // view model's flag into a view visibility.
            var view = FindViewById<View>(Resource.Id.label);
            set.Bind(view)
                .For(t => t.Visibility)
                .To(vm => (vm as ICaptionedWidgetViewModel).IsCaptionVisible)
                .WithConversion("Visibility", null)
                .OneWay();
        }

        protected virtual void VisibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(this)
                .For(t => t.Visibility)
                .To(vm => (vm as IViewModelWithVisibility).Visibility)
                .WithConversion("Visibility", null)
                .OneWay();
        }

        /// <summary>
        /// Empty hook, left for subclasses that show field state.
        /// </summary>
        protected virtual void FieldStateBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
        }

        protected virtual void InputStateBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(this)
                .For(t => t.InputState)
                .To(vm => (vm as IFieldViewModel).InputState)
                .OneWay();
        }

        protected virtual void SublabelBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
        }

        protected virtual void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
        }

        /// <summary>
        /// Gives the caption label a ContentDescription built from AccessibilityId, with "_label"
        /// passed as the StringSuffix converter's parameter. The value view gets the "_value"
        /// counterpart through the overridable hook below.
        /// </summary>
        void AccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            var view = FindViewById<TextView>(Resource.Id.label);
            set.Bind(view)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_label")
                .OneWay();

            ValueAccessibilityBinding(set);
        }

        protected virtual void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            var view = FindViewById<TextView>(Resource.Id.value);
            set.Bind(view)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_value")
                .OneWay();
        }

        private FieldInputState _inputState;
        /// <summary>
        /// The setter always recomputes Enabled and redraws, even when the new state equals the old
        /// one.
        /// </summary>
        public FieldInputState InputState
        {
            get => _inputState;
            set
            {
                _inputState = value;
                UpdateInputState();
                this.Invalidate();
            }
        }

        protected virtual void UpdateInputState()
        {
            // Only Editable enables the view; every other input state disables it and its
            // children.
            this.Enabled = InputState == FieldInputState.Editable;
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                // When the value is unchanged the children are left alone, so a child enabled or
                // disabled on its own keeps that state until this view's own Enabled flips.
                if (base.Enabled == value)
                {
                    return;
                }

                // Children are updated before this view's base flag is set.
                SetEnabledForChildren(this, value);
                base.Enabled = value;
            }
        }

        /// <summary>
        /// Walks the whole subtree depth-first and skips null children. Nested groups are set
        /// themselves and then recursed into.
        /// </summary>
        private void SetEnabledForChildren(ViewGroup viewGroup, bool value)
        {
            for (var i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = viewGroup.GetChildAt(i);

                if (child == null)
                {
                    continue;
                }

                child.Enabled = value;

                if (child is ViewGroup childGroup)
                {
                    SetEnabledForChildren(childGroup, value);
                }
            }
        }
    }
}
