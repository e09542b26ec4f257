/*
 * Shows permission selector pages as tabs. SetChildren pairs each child widget with a tab button
 * taken from the layout in order, adds the child's native view to one shared content frame,
 * records both in _tabs, and then activates the first tab. A click finds its tab by sender and
 * switches to it, activating that tab and deactivating every other. Click handlers are removed
 * when the view leaves the window and restored when it returns. SetBindings only binds the view's
 * visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Selector
{
    [WidgetViewFor(typeof(PermissionOwnerSelectorViewModel), FormState.Read, FormStyle.Content)]
    public class PermissionOwnerSelectorView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView,
        IScrollableWidgetView, IFillerView
    {
        /// <summary>
        /// AddOneTab fills this list in child order, so the first entry is the tab shown first.
        /// ChangeTab and the attach and detach handlers all walk this list.
        /// </summary>
        private readonly List<TabDescriptor> _tabs = new List<TabDescriptor>();

        public PermissionOwnerSelectorView(Context context) : base(context)
        {
            View.Inflate(this.Context, Resource.Layout.Widget_PermissionSelector, this);
        }

        public virtual void SetBindings(WidgetViewModel viewModel)
        {
            this.BindingContext = new MvxAndroidBindingContext(Context, (IMvxLayoutInflater) this, viewModel);

            var bindingSet = this.CreateBindingSet<PermissionOwnerSelectorView, PermissionOwnerSelectorViewModel>();
            bindingSet.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility", null)
                .OneWay();
            bindingSet.Apply();
        }

        public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            var tabContainer = this.FindViewById<LinearLayout>(Resource.Id.tabcontainer);
            var tabContentContainer = this.FindViewById<FrameLayout>(Resource.Id.tabcontent);

            // Counts the children so that the n-th child gets the n-th tab button.
            var iterator = 0;
            foreach (var child in children)
            {
                var tabButton = tabContainer.FindViewById<Button>(GetTabButtonId(iterator));
                AddOneTab(child, tabButton, tabContentContainer);
                iterator++;
            }
            // At least one child is required: with none, _tabs stays empty and indexing it throws
            // ArgumentOutOfRangeException.
            ChangeTab(_tabs[0]);
        }

        private void AddOneTab(ICrossWidgetView<View> child, Button button, FrameLayout tabContent)
        {
            // Every child must be driven by a PermissionSelectorPageViewModel, which supplies the
            // tab caption. Any other view model type makes this cast throw InvalidCastException.
            var vm = (PermissionSelectorPageViewModel) child.ViewModel;

            var nativeView = child.PlatformView;
            var tab = new TabDescriptor(nativeView, button, vm);

            button.Click += TabButtonClick;
            button.Text = vm.TabText;

            // Buttons are shown only when a child claims them, so an unused button keeps the
            // visibility set in the layout.
            button.Visibility = ViewStates.Visible;

            tabContent.AddView(nativeView);

            _tabs.Add(tab);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            foreach (var tab in _tabs)
            {
                // AddOneTab has already subscribed each button before the first attach. Removing
                // the handler before adding it leaves exactly one subscription, so a single click
                // cannot fire ChangeTab twice.
                tab.Button.Click -= TabButtonClick;
                tab.Button.Click += TabButtonClick;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            foreach (var tab in _tabs)
            {
                tab.Button.Click -= TabButtonClick;
            }

            base.OnDetachedFromWindow();
        }

        private void TabButtonClick(object sender, EventArgs e)
        {
            // Tabs are matched by button reference. A sender that belongs to no tab gives null,
            // and the click is ignored.
            var tabDescriptor = _tabs.FirstOrDefault(tab => tab.Button == sender);

            if (tabDescriptor != null)
            {
                ChangeTab(tabDescriptor);
            }
        }

        private void ChangeTab(TabDescriptor tabDescriptor)
        {
            foreach (var tab in _tabs)
            {
                if (tab == tabDescriptor)
                {
                    tab.ActivateTab();
                }
                else
                {
                    tab.DeactivateTab();
                }
            }
        }

        private static int GetTabButtonId(int i)
        {
            // Index 0 maps to tabbutton1 and 1 maps to tabbutton2. Index 2 and every higher index
            // map to tabbutton3.
            switch (i)
            {
                case 0:
                    return Resource.Id.tabbutton1;
                case 1:
                    return Resource.Id.tabbutton2;
                case 2:
                    return Resource.Id.tabbutton3;
                default:
                    return Resource.Id.tabbutton3;
            }
        }
    }
}
