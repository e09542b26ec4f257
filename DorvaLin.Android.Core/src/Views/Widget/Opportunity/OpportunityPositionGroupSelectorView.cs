/*
 * Shows an opportunity position group choice as a dropdown that fills the width, with visibility,
 * enabled state and value bound one way from the view model. Tapping the dropdown runs the bound
 * ShowSelectorCommand, and the tap handler is attached only while the view is in a window.
 * SetBindings must be called to create the binding context before any of this is bound.
 */
using System.Windows.Input;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Standard;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Interop;
using DorvaLin.Core.DSL.Model.Form;
using EventArgs = System.EventArgs;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    [WidgetViewFor(typeof(OpportunityPositionGroupSelectorViewModel), FormState.Read, FormStyle.Default)]
    public sealed class OpportunityPositionGroupSelectorView : BindingOwnerFrameLayout, IBindingOwnerWidgetView
    {
        private readonly DropdownControl _dropdownView;

        public ICommand ShowSelectorCommand { get; set; }

        public OpportunityPositionGroupSelectorView(Context context) : base(context)
        {
            _dropdownView = new DropdownControl(context);
            AddView(_dropdownView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
        }
        
        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(viewModel);
            var set = this.CreateBindingSet<OpportunityPositionGroupSelectorView, OpportunityPositionGroupSelectorViewModel>();
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            set.Bind(this)
               .For(view => view.ShowSelectorCommand)
               .To(vm => vm.ShowSelectorCommand)
               .OneWay();
            
            // Enabled is the negation of the view model's Disabled flag, through the
            // BooleanNegation converter.
            set.Bind(_dropdownView)
               .For(view => view.Enabled)
               .To(vm => vm.Disabled)
               .WithConversion("BooleanNegation")
               .OneWay();

            set.Bind(_dropdownView)
               .For(view => view.Value)
               .To(vm => vm.Value)
               .OneWay();
            
            set.Apply();
        }
        
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (_dropdownView != null)
            {
                // Pairs with the removal in OnDetachedFromWindow, so the dropdown holds this
                // handler only while the view is attached.
                _dropdownView.Tapped += OnDropdownTapped;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            if (_dropdownView != null)
            {
                _dropdownView.Tapped -= OnDropdownTapped;
            }
            base.OnDetachedFromWindow();
        }
        
        private void OnDropdownTapped(object sender, EventArgs eventArgs)
        {
            // Passes no parameter; if no command is bound, a tap does nothing.
            ShowSelectorCommand?.Execute(null);
        }
        
    }
}
