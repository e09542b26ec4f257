/*
 * Pairs a tab button with the page view it reveals and that page's view model. Activating a tab
 * colours its button with the app background, shows the page and clears its search. Deactivating
 * makes the button transparent and hides the page.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    internal class TabDescriptor
    {
        // Data

        private readonly View _view;
        private readonly PermissionSelectorPageViewModel _viewModel;


        public Button Button { get; }


        public TabDescriptor(View view, Button button, PermissionSelectorPageViewModel viewModel)
        {
            _view = view;
            Button = button;
            _viewModel = viewModel;
        }


        public void ActivateTab()
        {
            Button.SetBackgroundColor(Colors.AppBackground.ToAndroidColor());
            _view.Visibility = ViewStates.Visible;
            // Clearing the search here means a tab always opens with no search term.
            _viewModel.ClearSearch();
        }

        public void DeactivateTab()
        {
            Button.SetBackgroundResource(global::Android.Resource.Color.Transparent);
            // Gone, rather than Invisible, means the hidden page takes no space in the layout.
            _view.Visibility = ViewStates.Gone;
        }

        protected virtual void OnDetachedFromWindow()
        {
        }
    }
}
