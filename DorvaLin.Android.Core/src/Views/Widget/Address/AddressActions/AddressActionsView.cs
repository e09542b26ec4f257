/*
 * Displays an address's list of actions as a container of AddressActionView children, driven by an
 * AddressActionsViewModel. SetBindings ties visibility, layouter and the actions collection to the
 * view model. Each time Actions is assigned, the setter rebuilds the children through
 * CreateAndSetChildren, and CreateAddressActionView creates and binds one AddressActionView per
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Address.AddressActions
{
    [WidgetViewFor(typeof(AddressActionsViewModel))]
    public class AddressActionsView : LayoutableContainerView, IBindingOwnerWidgetView
    {
        private IReadOnlyCollection<AddressActionViewModel> _actions;

        /// <summary>
        /// Throws InvalidCastException if the view was created with a context that is not an
        /// Activity.
        /// </summary>
        public LayoutInflater LayoutInflater => ((Activity)Context).LayoutInflater;

        public IReadOnlyCollection<AddressActionViewModel> Actions
        {
            get => _actions;
            // Every assignment triggers a rebuild, including a null or the same collection
            // assigned again.
            set
            {
                _actions = value;
                OnActionsChanged();
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        public AddressActionsView(Context context) : base(context)
        {
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(viewModel);

            var set = this.CreateBindingSet<AddressActionsView, AddressActionsViewModel>();
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();
            set.Bind(this)
                .For(view => view.Layouter)
                .To(vm => vm.Layouter)
                .OneWay();
            set.Bind(this)
                .For(view => view.Actions)
                .To(vm => vm.Actions)
                .OneWay();
            set.Apply();
        }

        private void OnActionsChanged()
        {
            // A null collection is replaced by an empty array, so CreateAndSetChildren always
            // receives a non-null sequence.
            CreateAndSetChildren(Actions ?? Array.Empty<AddressActionViewModel>(), CreateAddressActionView);
        }

        private View CreateAddressActionView(IBaseViewModel viewModel)
        {
            var addressActionView = new AddressActionView(Context, null);
            // The as cast yields null for any view model that is not an AddressActionViewModel,
            // and that null is passed on to SetBindings.
            addressActionView.SetBindings(viewModel as AddressActionViewModel);
            return addressActionView;
        }
    }
}
