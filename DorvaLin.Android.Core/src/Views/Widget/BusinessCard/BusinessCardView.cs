/*
 * Business card widget that shows a title, caption, company link and picture for a
 * BusinessCardViewModel, plus one row for each address action. SetBindings stores the view model,
 * creates the binding context and binds text, visibility, accessibility descriptions, commands and
 * the actions list. The link's color follows whether navigation to the company is possible. Each
 * new actions list empties the action container, then inflates and binds a BusinessCardActionView
 * for every entry.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions;
using DorvaLin.Core.DSL.ViewModel.Widget.BusinessCard;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Android.Core.Views.Widget.BusinessCard
{
    [WidgetViewForAttribute(typeof(BusinessCardViewModel))]
    public class BusinessCardView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IMvxLayoutInflater
    {
        private readonly TextView _companyLinkView;
        private readonly global::Android.Views.View _pictureView;
        /// <summary>
        /// Holds one BusinessCardActionView for each entry of _actions, in list order, rebuilt on
        /// each Actions assignment.
        /// </summary>
        private readonly LinearLayout _actionContainer;
        private bool _canNavigateToCompany;
        private IList<AddressActionViewModel> _actions; 

        /// <summary>
        /// The setter only switches the link's text color between the active and inactive colors.
        /// The click binding to OpenCompanyDetailsCommand stays in place either way.
        /// </summary>
        public bool CanNavigateToCompany
        {
            get
            {
                return _canNavigateToCompany;
            }
            set
            {
                _canNavigateToCompany = value;
                if (_canNavigateToCompany)
                {
                    _companyLinkView.SetTextColor(Colors.BusinessCardCompanyLinkColorActive.ToAndroidColor());
                }
                else
                {
                    _companyLinkView.SetTextColor(Colors.BusinessCardCompanyLinkColorInactive.ToAndroidColor());
                }
            }
        }

        public IList<AddressActionViewModel> Actions
        {
            get
            {
                return _actions;
            }
            set
            {
                // The list must not be null, because the rebuild enumerates it right away.
                // Assigning the same list again still rebuilds every row.
                _actions = value;
                RecreateActionViews();
            }
        }

        public BusinessCardView(Context context): base(context)
        {
            // Inflates the card layout into this view, so the FindViewById calls below search the
            // inflated children.
            Inflate(Context, Resource.Layout.Widget_BusinessCard, this);

            _companyLinkView = FindViewById<TextView>(Resource.Id.businessCardSubtitle);
            _actionContainer = FindViewById<LinearLayout>(Resource.Id.businessCardActionContainer);
            _pictureView = FindViewById<global::Android.Views.View>(Resource.Id.businessCardPicture);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the picture and every action child when the card itself is disposed,
                // so a card that is detached and attached again keeps live managed peers.
                _pictureView?.Dispose();

                // Disposes each action row that is still in the container at this point.
                for (var i = 0; i < _actionContainer.ChildCount; i++)
                {
                    _actionContainer.GetChildAt(i).Dispose();
                }
            }

            base.Dispose(disposing);
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            // The cast requires a BusinessCardViewModel and throws InvalidCastException for any
            // other widget view model.
            ViewModel = (BusinessCardViewModel)viewModel;
            
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var titleView = FindViewById<TextView>(Resource.Id.businessCardPrefix);
            var captionView = FindViewById<TextView>(Resource.Id.businessCardTitle);
            var pictureView = FindViewById<ImageView>(Resource.Id.businessCardPicture);

            var set = this.CreateBindingSet<BusinessCardView, BusinessCardViewModel>();

            // The card as a whole is shown or hidden from the view model's Visibility value
            // through the Visibility converter.
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            set.Bind(titleView)
                .For(view => view.Text)
                .To(vm => vm.Title)
                .OneWay();

            set.Bind(titleView)
                .For(view => view.Visibility)
                .To(vm => vm.Title)
                .WithConversion("VisibilityString")
                .OneWay();

            // The three ContentDescription bindings read the same AccessibilityId and differ only
            // in the StringSuffix parameter (_title, _caption, _company), so each view gets its
            // own description.
            set.Bind(titleView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_title")
                .OneWay();

            set.Bind(captionView)
                .For(view => view.Text)
                .To(vm => vm.Caption)
                .OneWay();
            
            set.Bind(captionView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_caption")
                .OneWay();

            set.Bind(_companyLinkView)
                .For(view => view.Text)
                .To(vm => vm.CompanyName)
                .OneWay();

            // No mode is given here, so this binding uses the default mode rather than OneWay.
            set.Bind(_companyLinkView)
                .For(view => view.Visibility)
                .To(vm => vm.CompanyName)
                .WithConversion("VisibilityString");

            set.Bind(this)
                .For(view => view.CanNavigateToCompany)
                .To(vm => vm.CanNavigateToCompany)
                .OneWay();

            set.Bind(_companyLinkView)
                .For("Click")
                .To(vm => vm.OpenCompanyDetailsCommand);
            
            set.Bind(_companyLinkView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_company")
                .OneWay();

            // The picture is looked up again as an ImageView. It is the same view held in
            // _pictureView.
            set.Bind(pictureView)
                .For("CrossImage")
                .To(vm => vm.AddressImage)
                .OneWay();

            set.Bind(pictureView)
                .For("RadialMenuOnLongTap")
                .To(vm => vm.OpenRadialMenuCommand)
                .OneWay();

            // Binding Actions sets the property when the set is applied, which rebuilds the action
            // rows from the view model's list.
            set.Bind(this)
                .For(view => view.Actions)
                .To(vm => vm.Actions)
                .OneWay();

            set.Apply();
        }

        public BusinessCardViewModel ViewModel { get; set; }

        private void RecreateActionViews()
        {
            // Existing rows are removed before the rebuild, so rows never pile up across
            // assignments.
            _actionContainer.RemoveAllViews();

            foreach (var action in _actions)
            {
                // The row is inflated without a parent, and the layout's root must be a
                // BusinessCardActionView for the cast to succeed. It is added to the container
                // only after its bindings are set.
                var actionView = (BusinessCardActionView)Inflate(Context, Resource.Layout.Widget_BusinessCard_Action, null);

                actionView.SetBindings(action);

                _actionContainer.AddView(actionView);
            }
        }
    }
}
