/*
 * A read-mode widget view that lays out one action button per response action of an
 * invitation-response view model. SetBindings binds visibility, layouter and the Actions
 * collection one-way. Each time Actions is assigned, the setter calls OnActionsChanged, which
 * gives the collection and a factory method to the container's CreateAndSetChildren. The factory
 * inflates a response-action layout, casts the result to
 * InternalPermissionInvitationResponseActionView, and binds it to its own action view model.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Invitation;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using System.Collections.Generic;
using System;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Internal.Invitation
{
    /// <summary>
    /// This registers the view for InternalPermissionInvitationResponseViewModel when the form is
    /// in Read state with the Default style.
    /// </summary>
    [WidgetViewFor(typeof(InternalPermissionInvitationResponseViewModel), FormState.Read, FormStyle.Default)]
    public class InternalPermissionInvitationResponseView :
        LayoutableContainerView,
        IBindingOwnerWidgetView
    {
        private IReadOnlyCollection<InternalPermissionInvitationResponseActionViewModel> _actions;

        public LayoutInflater LayoutInflater
        {
            // Casts Context to Activity, so the view must be created with an Activity context or
            // this getter throws InvalidCastException.
            get => ((Activity)Context).LayoutInflater;
        }

        public IReadOnlyCollection<InternalPermissionInvitationResponseActionViewModel> Actions
        {
            get => _actions;
            // Assigning the property, whether from the binding or directly, immediately hands the
            // new collection on to build the child views.
            set
            {
                _actions = value;
                OnActionsChanged();
            }
        }

        public Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

        public InternalPermissionInvitationResponseView(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The context takes any WidgetViewModel, but the binding set is typed to
        /// InternalPermissionInvitationResponseViewModel, so the property paths assume that type.
        /// All three bindings are OneWay, so later view-model changes flow into the view.
        /// </summary>
        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(viewModel);
            var set = this.CreateBindingSet<InternalPermissionInvitationResponseView, InternalPermissionInvitationResponseViewModel>();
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
            // A null Actions becomes an empty array, so the child-building call always receives a
            // collection.
            CreateAndSetChildren(Actions ?? Array.Empty<InternalPermissionInvitationResponseActionViewModel>(), CreateAddressActionView);
        }

        private View CreateAddressActionView(IBaseViewModel viewModel)
        {
            // The layout is inflated without a parent, so layout params from its root element are
            // not applied here. Its root must be InternalPermissionInvitationResponseActionView or
            // the cast throws.
            var view = (InternalPermissionInvitationResponseActionView) LayoutInflater.Inflate(
                Resource.Layout.Widget_Permissions_Internal_ResponseAction, null);
            // The cast assumes every item in Actions is an
            // InternalPermissionInvitationResponseActionViewModel.
            view.SetBindings((InternalPermissionInvitationResponseActionViewModel) viewModel);
            return view;
        }
    }
}
