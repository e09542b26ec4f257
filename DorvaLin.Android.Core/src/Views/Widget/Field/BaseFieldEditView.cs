/*
 * Extends the read-only field view with edit behaviour by tying the view's enabled state to the
 * view model's input state. FillBindingSet first runs the read bindings, then adds input-state,
 * field-state and sublabel bindings through hooks that subclasses override. The InputState setter
 * does the work: when a view model update reaches it, it enables the view and its direct children
 * only when the state is Editable, then requests a redraw.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    public abstract class BaseFieldEditView<T, TViewModelType> : BaseFieldReadView<T, TViewModelType> where TViewModelType : DorvaLin.Core.DSL.ViewModel.Widget.Field.IFieldViewModel<T>
    {
        /// <summary>
        /// Backing store for InputState; it is written only through the property setter, so the
        /// enabled state stays in step with it.
        /// </summary>
        private FieldInputState _inputState;

        protected BaseFieldEditView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The base bindings go into the same set first; all of these are applied together when
        /// SetBindings calls Apply.
        /// </summary>
        protected override void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            base.FillBindingSet(set);

            InputStateBinding(set);
            FieldStateBinding(set);
            SublabelBindings(set);
        }

        protected virtual void FieldStateBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
        }

        protected virtual void InputStateBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // OneWay means view model changes reach the InputState setter, but the view never
            // writes back.
            set.Bind(this).For(t => t.InputState).To(vm => vm.InputState).OneWay();
        }

        /// <summary>
        /// Private and fixed in order: icon, text, then visibility; subclasses change behaviour
        /// only by overriding the three virtual hooks.
        /// </summary>
        void SublabelBindings(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            SublabelIconBinding(set);
            SublabelTextBinding(set);
            SublabelVisibilityBinding(set);
        }

        protected virtual void SublabelIconBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
        }

        protected virtual void SublabelTextBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
        }

        protected virtual void SublabelVisibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
        }

        /// <summary>
        /// Setting this property has side effects: it reruns the enabled logic and calls
        /// Invalidate, so assigning the same value again still redraws.
        /// </summary>
        public FieldInputState InputState
        {
            get
            {
                return _inputState;
            }
            set
            {
                _inputState = value;
                UpdateInputState();
                Invalidate();
            }
        }

        void UpdateInputState()
        {
            // Only Editable enables the view; every other FieldInputState value disables it and
            // its children.
            Enabled = InputState == FieldInputState.Editable;
        }

        /// <summary>
        /// Overridden so enabling or disabling the field also reaches its child views, which
        /// Android's Enabled does not do by itself.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Children are updated before the view itself, so the view's own enabled state
                // changes last.
                SetEnabledForChildren(value);
                base.Enabled = value;
            }
        }

        void SetEnabledForChildren(bool value)
        {
            // Only direct children are visited; deeper descendants change only if a child's own
            // Enabled setter passes the value on.
            for (int i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Enabled = value;
            }
        }
    }
}
